/*
 * Lists body regions as an enum whose default zero value is None.
 */
using UnityEngine;

namespace TorroFen.GodOfWar
{
    public enum BodyPart
    {
        None,
        Head,
        Chest,
        LeftHand,
        RightHand,
        LeftFoot,
        RighFoot
    }
}
