/*
 * Names player-related audio source slots as a plain enum with no logic.
 */
using UnityEngine;

namespace TorroFen.GodOfWar
{
    public enum AudioSourceObject
    {
        Player,
        PlayerFoot,
        PlayerWeapon,
        LeftHandWeapon,
        RightHandWeapon
    }
}
