/*
 * Static helpers shared by the game scripts: finding a transform's first active child, passing
 * damage to an IDamageable on a target or its ancestors, one-shot audio, and layer-mask tests.
 */
using UnityEngine;

namespace TorroFen
{
    public static class CommonFunctions
    {
        public static Transform GetActiveChildTransform(Transform parent)
        {
            // Children are tested in order, so the first active one wins; null comes back when
            // none is active.
            for (int i = 0; i < parent.childCount; i++)
            {
                if (parent.GetChild(i).gameObject.activeSelf)
                    return parent.GetChild(i);
            }
            return null;
        }

        public static void ApplyDamage(GameObject target, float damage, Vector3 attackerPosition, Vector3 force, bool isHeavyAttack)
        {
            var damageable = target.transform.GetComponentInParent<IDamageable>();
            if (damageable != null)
            {
                // The direction runs from the attacker to the target and is normalized; it is zero
                // when the two positions coincide.
                damageable.ApplyDamage(damage, (target.transform.position - attackerPosition).normalized, force, isHeavyAttack);
            }
        }

        public static void PlayOneShotAudioClip(AudioSource source, AudioClip clip)
        {
            source.PlayOneShot(clip);
        }

        public static bool IsInLayerMask(GameObject gameObject, LayerMask mask)
        {
            // For example, layer 9 against mask 512 tests bit 9, which is set, so the result is
            // true.
            return (mask.value & (1 << gameObject.layer)) != 0;
        }
    }
}
