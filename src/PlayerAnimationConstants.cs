/// <summary>
/// Animator parameter names, each constant's value equal to its name. The example host lists every
/// one except CurrentWeapon as a bool in its state and lets 'set' write any of them by name, so a
/// new constant is both printed and settable. CurrentWeapon is read as a float, and Open on the
/// shield's Animator.
/// </summary>
public static class PlayerAnimationConstants
{
    public const string IsAttacking = "IsAttacking";
    public const string IsGuarding = "IsGuarding";
    public const string IsSwitching = "IsSwitching";
    public const string IsBlocked = "IsBlocked";
    public const string IsAimming = "IsAimming";
    public const string IsPulling = "IsPulling";
    public const string SwitchToBlade = "SwitchToBlade";
    public const string SwitchToAxe = "SwitchToAxe";
    public const string CurrentWeapon = "CurrentWeapon";
    public const string LeviathanSwitch = "LeviathanSwitch";
    public const string BladeSwitch = "BladeSwitch";
    public const string WeaponAimAttack = "WeaponAimAttack";
    public const string NormalCombo1 = "NormalCombo1";
    public const string NormalCombo2 = "NormalCombo2";
    public const string NormalCombo3 = "NormalCombo3";
    public const string NormalCombo4 = "NormalCombo4";
    public const string HeavyCombo1 = "HeavyCombo1";
    public const string HeavyCombo2 = "HeavyCombo2";
    public const string Open = "Open";
}
