/*
 * Two shared helpers. One picks a clip uniformly from a HitSounds set, since Random.Range's
 * integer upper bound is exclusive. The other switches a weapon's effect through its IWeaponEffect
 * component and does nothing when the object has none.
 */
using UnityEngine;

namespace TorroFen.GodOfWar
{
    public static class GodOfWarClass
    {
        public static AudioClip GetRandomClip(HitSounds hitSounds)
        {
            return hitSounds.AudioClips[Random.Range(0, hitSounds.AudioClips.Length)];
        }

        public static void ShowWeaponEffect(GameObject weaponObject, bool state)
        {
            var weaponEffect = weaponObject.GetComponent<IWeaponEffect>();
            if (weaponEffect != null)
            {
                weaponEffect.ShowEffect(state);
            }
        }
    }
}
