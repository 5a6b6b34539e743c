// Stand-in for Unity Standard Assets' CrossPlatformInput: the virtual buttons that the mobile UI presses and releases.
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        internal static readonly Buttons<string> Buttons = new Buttons<string>();

        public static bool GetButtonDown(string name) => Buttons.Down(name);
        public static bool GetButton(string name) => Buttons.Held(name);
        public static void SetButtonDown(string name) => Buttons.Press(name);
        public static void SetButtonUp(string name) => Buttons.Release(name);
    }
}
