/*
 * Declares joystick axis limits and placement modes as plain enums.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public enum AxisOptions
{
    Both,
    Horizontal,
    Vertical
}
public enum JoystickType { Fixed, Floating, Dynamic }
