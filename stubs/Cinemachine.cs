// Stand-in for Cinemachine's impulse source: it prints the camera shake that it would send.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineImpulseSource : MonoBehaviour
    {
        public void GenerateImpulse() => Engine.Log(this, "camera impulse");
    }
}
