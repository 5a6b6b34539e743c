/*
 * Player settings asset holding StartAnimTime and the melee hit effects.
 */
using UnityEngine;

namespace TorroFen.GodOfWar
{
    public class PlayerData : ScriptableObject
    {
        public float StartAnimTime;
        public HitEffectData MeleeHitEffect;
    }
}
