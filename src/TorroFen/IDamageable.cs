/*
 * Defines a single contract for taking damage with direction, force and heavy-hit flag.
 */
using UnityEngine;

namespace TorroFen
{
    public interface IDamageable
    {
        void ApplyDamage(float damage, Vector3 damageDir, Vector3 force, bool isHeavyAttack = false);
    }

}
