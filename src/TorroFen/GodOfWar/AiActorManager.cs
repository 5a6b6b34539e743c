/*
 * Defines AI states and attack kinds; default(AIState) is Idel, not None.
 */
using UnityEngine;
using System;

namespace TorroFen.GodOfWar
{
    public enum AIState
    {
        Idel,
        Attacking,
        Retreating,
        Circulating,
        None
    }

    public enum AIType
    {
        Melee,
        Range
    }
}
