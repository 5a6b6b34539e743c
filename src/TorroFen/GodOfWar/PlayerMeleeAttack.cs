/*
 * One melee attack as an asset: the striking body part or left weapon, its radius, sound, force
 * and heaviness.
 */
using UnityEngine;

namespace TorroFen.GodOfWar
{
    public class PlayerMeleeAttack : ScriptableObject
    {
        public BodyPart AttackPart;
        public bool LeftWeaponAttack;
        public float AttackRadius;
        public AudioSourceObject SoundSource;
        public AudioClip AttackClip;
        public Vector3 Force;
        public bool IsHeavyAttack;
    }
}
