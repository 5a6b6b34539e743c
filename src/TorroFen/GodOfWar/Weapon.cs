/*
 * Per-weapon component holding its data asset, icon index and attack point.
 */
using UnityEngine;

namespace TorroFen.GodOfWar
{
    public class Weapon : MonoBehaviour
    {
        public WeaponData Data;
        public int WeaponUIIndex;
        public Transform AttackPoint;
    }
}
