/*
 * Enemy that takes damage: each hit lowers Health and raises IsTakingDamage for half a second,
 * ignoring direction, force and heaviness.
 */
using System.Collections;
using UnityEngine;

namespace TorroFen.GodOfWar
{
    public class StateController : MonoBehaviour, IDamageable
    {
        public float Health = 100f;
        public bool IsTakingDamage { get; private set; }

        public void ApplyDamage(float damage, Vector3 damageDir, Vector3 force, bool isHeavyAttack = false)
        {
            Health -= damage;
            // Overlapping hits each start their own reaction, and the first to end clears the
            // flag; hits at 0 s and 0.3 s leave it false from 0.5 s.
            StartCoroutine(HitReaction());
        }

        IEnumerator HitReaction()
        {
            IsTakingDamage = true;
            yield return new WaitForSeconds(0.5f);
            IsTakingDamage = false;
        }
    }
}
