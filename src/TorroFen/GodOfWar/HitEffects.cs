/*
 * Serializable hit data: an effect prefab plus its sounds for the layers in SoundLayer, grouped in
 * a list for a weapon or the player's hands.
 */
using System;
using UnityEngine;

namespace TorroFen.GodOfWar
{
    [Serializable]
    public class HitEffects
    {
        public GameObject HitEffect;
        public HitSounds HitSounds;
    }

    [Serializable]
    public class HitSounds
    {
        public LayerMask SoundLayer;
        public AudioClip[] AudioClips;
    }

    [Serializable]
    public class HitEffectData
    {
        public HitEffects[] HitEffectes;
    }
}
