/*
 * Weapon asset: index, animator controller, type, attack kind, hit effects, and local poses for
 * the back slot and the hand holder; WeaponTransform holds a position and an Euler rotation in
 * degrees.
 */
using System;
using UnityEngine;

namespace TorroFen.GodOfWar
{
    public class WeaponData : ScriptableObject
    {
        public int WeaponIndex;
        public RuntimeAnimatorController WeawponAnimator;
        public WeaponType WeaponType;
        public WeaponAttackType WeaponAttackType;

        [Header("Local pose on the back and in the hand")]
        public WeaponTransform WeaponSlotTransform;
        public WeaponTransform WeaponHolderTransform;

        public HitEffectData WeaponHitEffects;
    }

    [Serializable]
    public class WeaponTransform
    {
        public Vector3 Position;
        public Vector3 Rotation;
    }
}
