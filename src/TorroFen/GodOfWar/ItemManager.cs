/*
 * Declares weapon kinds, their attack styles and a contract for toggling a weapon effect.
 */
using UnityEngine;

namespace TorroFen.GodOfWar
{
    public enum WeaponType
    {
        BladeOfChaos,
        Levithan,
        /// <summary>
        /// None comes last here, so default(WeaponType) is BladeOfChaos rather than None.
        /// </summary>
        None
    }

    public enum WeaponAttackType
    {
        Melee,
        Aim,
        Both
    }

    public interface IWeaponEffect
    {
        void ShowEffect(bool state);
    }
}
