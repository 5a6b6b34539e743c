/*
 * Runs the player's combat each frame through HandleAction. It reads mouse and keyboard or
 * on-screen buttons, checks animator flags before acting, and turns input into animator bools and
 * triggers for light and heavy combos, drawing and sheathing weapons, shield guarding, aiming and
 * the axe throw. HandleAction does not call a second group of private methods (OnAxeThrow,
 * OnMeleeHit, OnWeaponAttack, the On...Switch methods and the blade moves); they do the physical
 * work of reparenting weapons, launching the axe and sphere-checking for enemies to damage. Shared
 * state holds the two combo counters with their click times, _currentWeapon (refreshed from the
 * right-hand holder's active child) and the throw cycle _hasLeviathan, _leviathan, _isPulling and
 * _returnTime. A recall can only begin after OnAxeThrow has cleared _hasLeviathan and stored
 * _leviathan.
 */
using System.Collections;
using UnityEngine;
using TorroFen;
using TorroFen.GodOfWar;
using DG.Tweening;
using UnityStandardAssets.CrossPlatformInput;
using Cinemachine;

/// <summary>
/// Reads and writes the animator owned by the PlayerController passed into each call. The one
/// exception is the shield, which has its own animator.
/// </summary>
public class PlayerAttack : PlayerAction
{
    #region SerializeField
    [Space]
    [Header("Attack Data")]

    [SerializeField] private LayerMask _enemyLayer; 

    /// <summary>
    /// Shaken once per enemy hit and once when the thrown axe is caught.
    /// </summary>
    [SerializeField] private CinemachineImpulseSource _impulse;

    [Space]
    [Header("Player Data")]

    [SerializeField] private Transform _leftWeaponHolder;

    /// <summary>
    /// The right hand holds the current weapon: whichever child is active counts as equipped, and
    /// an empty hand means no weapon.
    /// </summary>
    [SerializeField] private Transform _rightWeaponHolder;

    /// <summary>
    /// Sphere centres for kicks, chosen in OnMeleeHit by the attack's body part.
    /// </summary>
    [SerializeField] private Transform _leftFoot;

    [SerializeField] private Transform _rightFoot;

    [Header("Weapon Slots")]

    [SerializeField] private Transform _levithanSlot;

    /// <summary>
    /// Sheath positions that the blade switch methods move the blades to and from.
    /// </summary>
    [SerializeField] private Transform _rightBladeSlot;

    [SerializeField] private Transform _leftBladeSlot;

    /// <summary>
    /// Middle control point of the recall curve. The axe bends toward it but does not pass through
    /// it unless the three points line up.
    /// </summary>
    [SerializeField] private Transform _curvePoint;

    [Space]
    [Header("Weapon Data")]

    [SerializeField] private Animator _shieldAnimator;

    /// <summary>
    /// BladeToMove and BladeToMoveBack index entries 0 and 1, so this array needs at least two
    /// blades.
    /// </summary>
    [Space]
    [Header("Player Weapons")]

    [SerializeField] private Transform[] _blades;
    #endregion

    /// <summary>
    /// Time.time of the last light attack. A gap of more than _maxComboDelay since then resets the
    /// light combo.
    /// </summary>
    private float _lastClickedTimeNormalCombo;
    /// <summary>
    /// Light combo step, kept between 0 and 4.
    /// </summary>
    private int _noOfNormalCombo;
    private float _lastClickedTimeHeavyCombo;
    /// <summary>
    /// Heavy combo step, kept between 0 and 2.
    /// </summary>
    private int _noOfHeavyCombo;
    /// <summary>
    /// In seconds. With a last click at 10.0, the reset fires on the first frame after 13.0.
    /// </summary>
    private float _maxComboDelay = 3f;
    /// <summary>
    /// Starts true. Only OnAxeThrow sets it false and only WeaponCatch sets it back.
    /// </summary>
    private bool _hasLeviathan = true;
    private Weapon _currentWeapon;
    /// <summary>
    /// The thrown axe, stored by OnAxeThrow and used by the recall methods.
    /// </summary>
    private Transform _leviathan;
    /// <summary>
    /// World position where the recall began, the curve's start point.
    /// </summary>
    private Vector3 _pullPosition;
    private bool _isPulling;
    /// <summary>
    /// Curve parameter from 0 to 1 during a recall, reset to 0 on catch.
    /// </summary>
    private float _returnTime;
    /// <summary>
    /// Allows only one pending animator swap coroutine at a time.
    /// </summary>
    private bool _isChangingAnimator;

    /// <summary>
    /// Combo timeouts are checked before any gate, so combos expire even while the player is
    /// airborne, hurt or mid-attack.
    /// </summary>
    public override void HandleAction(PlayerController controller)
    {
        #region Reset Features

        if (Time.time - _lastClickedTimeNormalCombo > _maxComboDelay)
        {
            ResetNormalCombo(controller);
        }

        if (Time.time - _lastClickedTimeHeavyCombo > _maxComboDelay)
        {
            ResetHeavyCombo(controller);
        }
        #endregion

        // Each gate below stops all combat input for the frame. Because the IsAttacking gate comes
        // before WeaponAttackHandler, presses during an attack are not read, and the combo step
        // only advances after IsAttacking is cleared outside this class.
        if (!controller.IsGrounded)
            return;

        if (controller.IsTakingDamage)
            return;

        if (controller.Animator.GetBool(PlayerAnimationConstants.IsSwitching))
            return;

        if (controller.Animator.GetBool(PlayerAnimationConstants.IsBlocked))
            return;

        if (controller.Animator.GetBool(PlayerAnimationConstants.IsAttacking))
            return;

        // Shield input is read before the guard check below, so holding guard blocks attacks,
        // switches and aiming on the same frame it is pressed.
        ShieldInput(controller);

        // The recall advances only on frames that pass the gates above.
        WeaponPull();

        if (controller.Animator.GetBool(PlayerAnimationConstants.IsGuarding))
            return;

        // Mirrors the recall state to the animator every unblocked frame.
        controller.Animator.SetBool(PlayerAnimationConstants.IsPulling, _isPulling);

        WeaponAttackHandler(controller);

        WeaponSwitchHandler(controller);

        WeaponAim(controller);

        WeaponAimAttack(controller);

        // Runs last, so a switch trigger set earlier this frame is seen here on the same frame.
        UpdateCurrentWeapon(controller);

    }

    /// <summary>
    /// Refreshes _currentWeapon, the weapon UI and the animator from whatever is active in the
    /// right hand. The refresh is skipped while a two-step switch (blades to axe or axe to blades)
    /// is pending, so the hand's temporary state during the exchange is not published.
    /// </summary>
    private void UpdateCurrentWeapon(PlayerController controller)
    {
        if (controller.Animator.GetBool(PlayerAnimationConstants.SwitchToBlade))
        {
            return;
        }
        if (controller.Animator.GetBool(PlayerAnimationConstants.SwitchToAxe))
        {
            return;
        }
        var transform = CommonFunctions.GetActiveChildTransform(_rightWeaponHolder);
        if (transform != null)
        {
            var tempWeapon = transform.GetComponent<Weapon>();
            if (tempWeapon != null)
            {
                // Damped toward the weapon's index over StartAnimTime, so the blend moves across
                // several frames rather than jumping.
                controller.Animator.SetFloat(PlayerAnimationConstants.CurrentWeapon, tempWeapon.Data.WeaponIndex, controller.Data.StartAnimTime, Time.deltaTime);

                // Runs every frame the guard is clear, so the controller assignment is repeated
                // roughly every 0.1 s while the weapon stays the same.
                if (!_isChangingAnimator)
                    StartCoroutine(ChangeAnimator(controller, tempWeapon.Data.WeawponAnimator));

                _currentWeapon = tempWeapon;
                controller.SetWeaponUI(tempWeapon.WeaponUIIndex);
            }
        }
        else
        {
            // An empty hand blends back to index 0 and the default controller. The axe callback UI
            // is shown when the axe is away, such as after a throw.
            controller.Animator.SetFloat(PlayerAnimationConstants.CurrentWeapon, 0f, controller.Data.StartAnimTime, Time.deltaTime);

            if (!_isChangingAnimator)
                StartCoroutine(ChangeAnimator(controller, controller.DefaultAnimator));

            _currentWeapon = null;
            controller.SetWeaponUI(0);

            controller.AxeCallBackUI(!_hasLeviathan);
        }
    }
    /// <summary>
    /// Assigns the controller 0.1 s later rather than at once. The flag is held for that whole wait
    /// so that UpdateCurrentWeapon starts no other swap meanwhile.
    /// </summary>
    IEnumerator ChangeAnimator(PlayerController controller, RuntimeAnimatorController animatorController)
    {
        _isChangingAnimator = true;
        yield return new WaitForSeconds(0.1f);
        controller.Animator.runtimeAnimatorController = animatorController;
        _isChangingAnimator = false;
    }

    /// <summary>
    /// Quadratic Bezier: (1-t)²·p0 + 2(1-t)t·p1 + t²·p2. At t = 0.5 the weights are 0.25, 0.5 and
    /// 0.25, so the midpoint is pulled halfway toward the control point p1.
    /// </summary>
    private Vector3 GetQuadraticCurvePoint(float t, Vector3 p0, Vector3 p1, Vector3 p2)
    {
        float u = 1 - t;
        float tt = t * t;
        return u * u * p0 + 2 * u * t * p1 + tt * p2;
    }

    #region Weapon Switch Functions

    /// <summary>
    /// Key 1 or the LevitanSwitch button selects the axe, and key 2 or BladeSwitch selects the
    /// blades. At most one switch happens per frame, and the axe wins if both are pressed.
    /// </summary>
    private void WeaponSwitchHandler(PlayerController controller)  // Leviathan and Blade Switch
    {
        if (GameManager.Instance.mobileControl)
        {
            if (CrossPlatformInputManager.GetButtonDown("LevitanSwitch"))
            {
                LevithanSwitch(controller);
                return;
            }
            if (CrossPlatformInputManager.GetButtonDown("BladeSwitch"))
            {
                BladeOfChaosSwitch(controller);
                return;
            }
        }
        else
        {
            if (Input.GetKeyDown(KeyCode.Alpha1))
            {
                LevithanSwitch(controller);
                return;
            }
            if (Input.GetKeyDown(KeyCode.Alpha2))
            {
                BladeOfChaosSwitch(controller);
                return;
            }
        }
    }

    /// <summary>
    /// Parents first, then sets local position and rotation, so the stored offsets are relative to
    /// the new slot and not to the world.
    /// </summary>
    private void EquipWeapon(Transform equipWeapon, Transform weaponSlotTransform, Vector3 position, Vector3 rotation)
    {
        equipWeapon.SetParent(weaponSlotTransform);
        equipWeapon.localPosition = position;
        equipWeapon.localRotation = Quaternion.Euler(rotation);
    }

    /// <summary>
    /// Decides which switch animation to start for the axe. Held blades with a sheathed axe trigger
    /// the blade sheathe and set SwitchToAxe, which defers the axe draw. An empty hand with the axe
    /// sheathed, or the axe already in hand, triggers the axe draw or sheathe. Any other weapon in
    /// hand, or nothing to switch, does nothing.
    /// </summary>
    private void LevithanSwitch(PlayerController controller)
    {
        // A switch cancels aim first. OnAim toggles, so calling it while aiming turns aim off.
        if (controller.Animator.GetBool(PlayerAnimationConstants.IsAimming))
        {
            OnAim(controller);
        }
        // Nothing in the hand and nothing in the axe slot leaves nothing to draw or sheathe.
        if (CommonFunctions.GetActiveChildTransform(_levithanSlot) == null && CommonFunctions.GetActiveChildTransform(_rightWeaponHolder) == null)
        {
            return;
        }
        var transform = CommonFunctions.GetActiveChildTransform(_rightWeaponHolder);
        if (transform != null)
        {
            var weapon = transform.GetComponent<Weapon>();
            if (weapon.Data.WeaponType == WeaponType.BladeOfChaos && CommonFunctions.GetActiveChildTransform(_levithanSlot) != null)
            {
                controller.Animator.SetTrigger(PlayerAnimationConstants.BladeSwitch);
                controller.Animator.SetBool(PlayerAnimationConstants.SwitchToAxe, true);
                return;
            }
            else if (weapon.Data.WeaponType != WeaponType.Levithan)
            {
                return;
            }
        }
        controller.Animator.SetTrigger(PlayerAnimationConstants.LeviathanSwitch);

        // The combos are reset only when the axe animation is actually triggered, not in the
        // deferred case.
        ResetNormalCombo(controller);
        ResetHeavyCombo(controller);
    }

    /// <summary>
    /// Mirror of LevithanSwitch with the roles swapped. Held axe with blades sheathed triggers the
    /// axe sheathe and sets SwitchToBlade. An empty hand or blades in hand triggers the blade
    /// animation.
    /// </summary>
    private void BladeOfChaosSwitch(PlayerController controller)
    {
        if (controller.Animator.GetBool(PlayerAnimationConstants.IsAimming))
        {
            OnAim(controller);
        }
        // Only the right blade slot is checked. The left blade follows through its own holder and
        // slot in OnLeftBladeSwtich.
        if (CommonFunctions.GetActiveChildTransform(_rightBladeSlot) == null && CommonFunctions.GetActiveChildTransform(_rightWeaponHolder) == null)
        {
            return;
        }

        var transform = CommonFunctions.GetActiveChildTransform(_rightWeaponHolder);
        if (transform != null)
        {
            var weapon = transform.GetComponent<Weapon>();
            if (weapon.Data.WeaponType == WeaponType.Levithan && CommonFunctions.GetActiveChildTransform(_rightBladeSlot) != null)
            {
                controller.Animator.SetTrigger(PlayerAnimationConstants.LeviathanSwitch);
                controller.Animator.SetBool(PlayerAnimationConstants.SwitchToBlade, true);
                return;
            }
            else if (weapon.Data.WeaponType != WeaponType.BladeOfChaos)
            {
                return;
            }
        }
        controller.Animator.SetTrigger(PlayerAnimationConstants.BladeSwitch);

        ResetNormalCombo(controller);
        ResetHeavyCombo(controller);
    }

    /// <summary>
    /// Toggles the axe between right hand and back slot. A held weapon is moved to the slot using
    /// its slot offsets. Otherwise the slot's active child is moved to the hand using its holder
    /// offsets. This expects one of the two to hold an active weapon.
    /// </summary>
    private void OnLevithanSwitch()
    {
        if (CommonFunctions.GetActiveChildTransform(_rightWeaponHolder) != null)
        {
            var weapon = CommonFunctions.GetActiveChildTransform(_rightWeaponHolder).GetComponent<Weapon>();
            EquipWeapon(weapon.transform, _levithanSlot, weapon.Data.WeaponSlotTransform.Position, weapon.Data.WeaponSlotTransform.Rotation);
            return;
        }
        else
        {
            var sheathWeapon = CommonFunctions.GetActiveChildTransform(_levithanSlot).GetComponent<Weapon>();
            EquipWeapon(sheathWeapon.transform, _rightWeaponHolder, sheathWeapon.Data.WeaponHolderTransform.Position, sheathWeapon.Data.WeaponHolderTransform.Rotation);
        }
    }

    /// <summary>
    /// Same toggle for the right blade, also turning the blade effect off on sheathe and on on
    /// draw. It expects the weapon to carry a BladeOfChaos component.
    /// </summary>
    private void OnRightBladeSwtich()
    {
        if (CommonFunctions.GetActiveChildTransform(_rightWeaponHolder) != null)
        {
            var weapon = CommonFunctions.GetActiveChildTransform(_rightWeaponHolder).GetComponent<Weapon>();
            EquipWeapon(weapon.transform, _rightBladeSlot, weapon.Data.WeaponSlotTransform.Position, weapon.Data.WeaponSlotTransform.Rotation);
            weapon.GetComponent<BladeOfChaos>().BladeEffect(false);
            return;
        }
        else
        {
            var sheathWeapon = CommonFunctions.GetActiveChildTransform(_rightBladeSlot).GetComponent<Weapon>();
            EquipWeapon(sheathWeapon.transform, _rightWeaponHolder, sheathWeapon.Data.WeaponHolderTransform.Position, sheathWeapon.Data.WeaponHolderTransform.Rotation);
            sheathWeapon.GetComponent<BladeOfChaos>().BladeEffect(true);
        }
    }

    /// <summary>
    /// Left-hand counterpart of OnRightBladeSwtich, using the left holder and left blade slot.
    /// </summary>
    private void OnLeftBladeSwtich()
    {
        if (CommonFunctions.GetActiveChildTransform(_leftWeaponHolder) != null)
        {
            var weapon = CommonFunctions.GetActiveChildTransform(_leftWeaponHolder).GetComponent<Weapon>();
            EquipWeapon(weapon.transform, _leftBladeSlot, weapon.Data.WeaponSlotTransform.Position, weapon.Data.WeaponSlotTransform.Rotation);
            weapon.GetComponent<BladeOfChaos>().BladeEffect(false);
            return;
        }
        else
        {
            var sheathWeapon = CommonFunctions.GetActiveChildTransform(_leftBladeSlot).GetComponent<Weapon>();
            EquipWeapon(sheathWeapon.transform, _leftWeaponHolder, sheathWeapon.Data.WeaponHolderTransform.Position, sheathWeapon.Data.WeaponHolderTransform.Rotation);
            sheathWeapon.GetComponent<BladeOfChaos>().BladeEffect(true);
        }

    }

    #endregion

    /// <summary>
    /// Left Control or the AimAttack button does two jobs. While aiming it throws the axe. When the
    /// axe is away and the right hand is empty it starts the recall, unless a recall is already
    /// running.
    /// </summary>
    private void WeaponAimAttack(PlayerController controller)
    {
        if (GameManager.Instance.mobileControl)
        {
            if (CrossPlatformInputManager.GetButtonDown("AimAttack"))
            {
                if (controller.Animator.GetBool(PlayerAnimationConstants.IsAimming))
                {
                    AxeThrow(controller);
                    return;
                }
                else if (!_hasLeviathan && CommonFunctions.GetActiveChildTransform(_rightWeaponHolder) == null)
                {
                    if (_isPulling)
                    {
                        return;
                    }
                    WeaponStartPull();
                }
            }
        }
        else
        {
            if (Input.GetKeyDown(KeyCode.LeftControl))
            {
                if (controller.Animator.GetBool(PlayerAnimationConstants.IsAimming))
                {
                    AxeThrow(controller);
                    return;
                }
                else if (!_hasLeviathan && CommonFunctions.GetActiveChildTransform(_rightWeaponHolder) == null)
                {
                    if (_isPulling)
                    {
                        return;
                    }
                    WeaponStartPull();
                }
            }

        }
    }

    /// <summary>
    /// Tab or the Aim button toggles aim through OnAim, which decides whether aiming is allowed.
    /// </summary>
    private void WeaponAim(PlayerController controller)
    {
        if (GameManager.Instance.mobileControl)
        {
            if (CrossPlatformInputManager.GetButtonDown("Aim"))
            {
                OnAim(controller);
            }
        }
        else
        {
            if (Input.GetKeyDown(KeyCode.Tab))
            {
                OnAim(controller);
            }
        }
    }

    /// <summary>
    /// Toggles aim on or off, but only with a weapon equipped, the axe not thrown, and an attack
    /// type of Aim or Both. Otherwise the call does nothing, including when other methods call it
    /// to cancel aim. The glow particle follows the aim state only if the weapon has a Leviathan
    /// component.
    /// </summary>
    public void OnAim(PlayerController controller)
    {
        if (_currentWeapon == null)
            return;

        if (!_hasLeviathan)
            return;

        if (_currentWeapon.Data.WeaponAttackType == WeaponAttackType.Aim || _currentWeapon.Data.WeaponAttackType == WeaponAttackType.Both)
        {
            var currentLevi = _currentWeapon.GetComponent<Leviathan>();

            if (controller.Animator.GetBool(PlayerAnimationConstants.IsAimming))
            {
                if (currentLevi)
                    currentLevi.GlowParticle.Stop();

                controller.Aim(false);
                controller.AimUI.SetActive(false);
            }
            else
            {
                if (currentLevi)
                    currentLevi.GlowParticle.Play();

                controller.Aim(true);
                controller.AimUI.SetActive(true);
            }
        }
    }

    /// <summary>
    /// On mobile a light and a heavy press on the same frame give only the light attack. The
    /// keyboard branch gives the same priority through its early return.
    /// </summary>
    private void WeaponAttackHandler(PlayerController controller)
    {
        if (GameManager.Instance.mobileControl)
        {
            if (CrossPlatformInputManager.GetButtonDown("Attack"))
            {
                DoAttack(controller);
                return;
            }
            else if (CrossPlatformInputManager.GetButtonDown("HeavyAttack"))
            {
                DoHeavyAttack(controller);
                return;
            }
        }
        else
        {
            if (Input.GetMouseButtonDown(0))
            {
                DoAttack(controller);
                return;
            }
            if (Input.GetKeyDown(KeyCode.RightControl))
            {
                DoHeavyAttack(controller);
                return;
            }
        }

    }

    /// <summary>
    /// Starts or continues the light combo. It is ignored during a recall, cancels aim, and turns
    /// on root motion so the attack clips move the player.
    /// </summary>
    private void DoAttack(PlayerController controller)
    {
        if (_isPulling)
        {
            return;
        }
        if (controller.Animator.GetBool(PlayerAnimationConstants.IsAimming))
        {
            OnAim(controller);
        }
        if (!controller.Animator.applyRootMotion)
        {
            controller.Animator.applyRootMotion = true;
        }

        _lastClickedTimeNormalCombo = Time.time;
        _noOfNormalCombo++;
        // The step is clamped at 4, so a fifth or later press within the window sets NormalCombo4
        // again. Example: presses 1, 2, 3, 4, 5 set the combo 1, 2, 3, 4 and 4 bools.
        _noOfNormalCombo = Mathf.Clamp(_noOfNormalCombo, 0, 4);

        if (_noOfNormalCombo == 1)
        {
            controller.Animator.SetBool(PlayerAnimationConstants.NormalCombo1, true);
        }
        else if (_noOfNormalCombo == 2)
        {
            controller.Animator.SetBool(PlayerAnimationConstants.NormalCombo2, true);
        }
        else if (_noOfNormalCombo == 3)
        {
            controller.Animator.SetBool(PlayerAnimationConstants.NormalCombo3, true);
        }
        else
        {
            controller.Animator.SetBool(PlayerAnimationConstants.NormalCombo4, true);
        }

        // Locks movement and raises IsAttacking. From then on HandleAction returns early each
        // frame until that flag is cleared elsewhere.
        controller.BlockMovement = true;
        controller.Animator.SetBool(PlayerAnimationConstants.IsAttacking, true);
    }

    /// <summary>
    /// Heavy version of DoAttack with a two-step chain. The second and any later press within the
    /// window sets HeavyCombo2.
    /// </summary>
    private void DoHeavyAttack(PlayerController controller)
    {
        if (_isPulling)
        {
            return;
        }
        if (controller.Animator.GetBool(PlayerAnimationConstants.IsAimming))
        {
            OnAim(controller);
        }
        if (!controller.Animator.applyRootMotion)
        {
            controller.Animator.applyRootMotion = true;
        }

        _lastClickedTimeHeavyCombo = Time.time;
        _noOfHeavyCombo++;
        _noOfHeavyCombo = Mathf.Clamp(_noOfHeavyCombo, 0, 2);

        if (_noOfHeavyCombo == 1)
        {
            controller.Animator.SetBool(PlayerAnimationConstants.HeavyCombo1, true);
        }
        else
        {
            controller.Animator.SetBool(PlayerAnimationConstants.HeavyCombo2, true);
        }

        controller.BlockMovement = true;
        controller.Animator.SetBool(PlayerAnimationConstants.IsAttacking, true);
    }

    /// <summary>
    /// Zeroes the step and clears the animator bools. It is public and is also called from the
    /// switch methods and the timeout check in HandleAction.
    /// </summary>
    public void ResetNormalCombo(PlayerController controller)
    {
        _noOfNormalCombo = 0;

        ResetNormalComboAnimator(controller);
    }
    public void ResetHeavyCombo(PlayerController controller)
    {
        _noOfHeavyCombo = 0;

        ResetHeavyComboAnimator(controller);
    }
    /// <summary>
    /// Writes only bools that are set, leaving already false ones untouched.
    /// </summary>
    private void ResetHeavyComboAnimator(PlayerController controller)
    {
        if (controller.Animator.GetBool(PlayerAnimationConstants.HeavyCombo1))
        {
            controller.Animator.SetBool(PlayerAnimationConstants.HeavyCombo1, false);
        }
        if (controller.Animator.GetBool(PlayerAnimationConstants.HeavyCombo2))
        {
            controller.Animator.SetBool(PlayerAnimationConstants.HeavyCombo2, false);
        }

    }

    private void ResetNormalComboAnimator(PlayerController controller)
    {
        if (controller.Animator.GetBool(PlayerAnimationConstants.NormalCombo1))
        {
            controller.Animator.SetBool(PlayerAnimationConstants.NormalCombo1, false);
        }
        if (controller.Animator.GetBool(PlayerAnimationConstants.NormalCombo2))
        {
            controller.Animator.SetBool(PlayerAnimationConstants.NormalCombo2, false);
        }
        if (controller.Animator.GetBool(PlayerAnimationConstants.NormalCombo3))
        {
            controller.Animator.SetBool(PlayerAnimationConstants.NormalCombo3, false);
        }
        if (controller.Animator.GetBool(PlayerAnimationConstants.NormalCombo4))
        {
            controller.Animator.SetBool(PlayerAnimationConstants.NormalCombo4, false);
        }
    }

    /// <summary>
    /// Chooses the kick or punch origin by body part. A part outside these four causes no hit
    /// check.
    /// </summary>
    private void OnMeleeHit(PlayerMeleeAttack playerMeleeAttack)
    {
        if (playerMeleeAttack.AttackPart == BodyPart.LeftHand)
        {
            CheckForEnemies(_leftWeaponHolder, playerMeleeAttack);
        }
        else if (playerMeleeAttack.AttackPart == BodyPart.RightHand)
        {
            CheckForEnemies(_rightWeaponHolder, playerMeleeAttack);
        }
        else if (playerMeleeAttack.AttackPart == BodyPart.LeftFoot)
        {
            CheckForEnemies(_leftFoot, playerMeleeAttack);
        }
        else if (playerMeleeAttack.AttackPart == BodyPart.RighFoot)
        {
            CheckForEnemies(_rightFoot, playerMeleeAttack);
        }
    }

    /// <summary>
    /// A left-weapon attack uses the attack point of the left holder's active weapon. Any other
    /// attack uses _currentWeapon's point. With no matching weapon, no check runs.
    /// </summary>
    private void OnWeaponAttack(PlayerMeleeAttack playerWeaponAttack)
    {
        if (playerWeaponAttack.LeftWeaponAttack)
        {
            var transform = CommonFunctions.GetActiveChildTransform(_leftWeaponHolder);
            if (transform != null)
            {
                var weapon = transform.GetComponent<Weapon>();
                CheckForEnemies(weapon.AttackPoint, playerWeaponAttack);
            }
        }
        else if (_currentWeapon != null)
        {
            CheckForEnemies(_currentWeapon.AttackPoint, playerWeaponAttack);
        }
    }

    /// <summary>
    /// Finds enemy colliders inside the attack radius around obj. It plays the swing sound once,
    /// before any hits are counted, so it sounds even on a miss. It then damages each collider.
    /// </summary>
    private void CheckForEnemies(Transform obj, PlayerMeleeAttack meleeAttack)
    {
        // No attack lands while the player is being hit.
        if (GetComponent<PlayerController>().IsTakingDamage)
        {
            return;
        }
        Collider[] hits = Physics.OverlapSphere(obj.position, meleeAttack.AttackRadius, _enemyLayer);

        if (meleeAttack.SoundSource == AudioSourceObject.RightHandWeapon)
        {
            var transform = CommonFunctions.GetActiveChildTransform(_rightWeaponHolder);
            if (transform != null)
            {
                PlayWeaponAudio(transform, meleeAttack);
            }
        }
        else if (meleeAttack.SoundSource == AudioSourceObject.LeftHandWeapon)
        {
            var transform = CommonFunctions.GetActiveChildTransform(_leftWeaponHolder);
            if (transform != null)
            {
                PlayWeaponAudio(transform, meleeAttack);
            }
        }

        foreach (var hit in hits)
        {
            var state = hit.GetComponentInParent<StateController>();
            // Colliders without a StateController in their parents are always damaged. Those whose
            // owner is already taking damage are skipped.
            if (!state || !state.IsTakingDamage)
            {
                // Damage is a fixed 30 for every attack. Knockback comes from the player's
                // position, using the attack's force and heavy flag.
                CommonFunctions.ApplyDamage(hit.gameObject, 30f, this.transform.position, meleeAttack.Force, meleeAttack.IsHeavyAttack);
                // One impulse per damaged collider, so three enemies in range give three shakes on
                // the same frame.
                _impulse.GenerateImpulse();

                // The hit effect table comes from the player data for unarmed attacks and from the
                // held weapon's data for weapon attacks. A weapon source whose hand is empty plays
                // no effect.
                if (meleeAttack.SoundSource == AudioSourceObject.Player)
                {
                    var player = GetComponent<PlayerController>();
                    PlayHitEffect(player.Data.MeleeHitEffect.HitEffectes, hit, obj.position);
                }
                else if (meleeAttack.SoundSource == AudioSourceObject.RightHandWeapon)
                {
                    var objRight = CommonFunctions.GetActiveChildTransform(_rightWeaponHolder);
                    if (objRight != null)
                    {
                        var weapon = objRight.GetComponent<Weapon>();
                        PlayHitEffect(weapon.Data.WeaponHitEffects.HitEffectes, hit, objRight.position);
                    }
                }
                else if (meleeAttack.SoundSource == AudioSourceObject.LeftHandWeapon)
                {
                    var objLeft = CommonFunctions.GetActiveChildTransform(_leftWeaponHolder);
                    if (objLeft != null)
                    {
                        var weapon = objLeft.GetComponent<Weapon>();
                        PlayHitEffect(weapon.Data.WeaponHitEffects.HitEffectes, hit, objLeft.position);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Uses an AudioSource on the weapon itself or, failing that, the first one found in its
    /// children. A weapon with neither stays silent.
    /// </summary>
    private void PlayWeaponAudio(Transform transform, PlayerMeleeAttack meleeAttack)
    {
        var audio = transform.GetComponent<AudioSource>();
        if (audio)
        {
            CommonFunctions.PlayOneShotAudioClip(audio, meleeAttack.AttackClip);
        }
        else
        {
            audio = transform.GetComponentInChildren<AudioSource>();
            if (audio)
            {
                CommonFunctions.PlayOneShotAudioClip(audio, meleeAttack.AttackClip);
            }
        }
    }

    /// <summary>
    /// Picks the first entry whose layer mask contains the hit object's layer. It spawns that
    /// effect at the collider point nearest the attack origin, plays a random clip from it, and
    /// destroys it after 2 s. The loop breaks after the first match, so at most one effect is
    /// spawned. No match spawns nothing.
    /// </summary>
    private void PlayHitEffect(HitEffects[] hitEffects, Collider col, Vector3 point)
    {
        for (int i = 0; i < hitEffects.Length; i++)
        {
            if (CommonFunctions.IsInLayerMask(col.gameObject, hitEffects[i].HitSounds.SoundLayer))
            {
                var hitEffect = Instantiate(hitEffects[i].HitEffect, col.ClosestPoint(point), Quaternion.identity);
                CommonFunctions.PlayOneShotAudioClip(hitEffect.GetComponent<AudioSource>(), GodOfWarClass.GetRandomClip(hitEffects[i].HitSounds));
                Destroy(hitEffect, 2f);
                break;
            }
        }
    }


    /// <summary>
    /// Shows the effect on the held right-hand weapon, if any. Hide and left-hand versions follow
    /// below.
    /// </summary>
    private void ShowWeaponEffect()
    {
        if (_currentWeapon != null)
        {
            GodOfWarClass.ShowWeaponEffect(_currentWeapon.gameObject, true);
        }
    }

    private void ShowLeftWeaponEffect()
    {
        var transform = CommonFunctions.GetActiveChildTransform(_leftWeaponHolder);
        if (transform != null)
        {
            GodOfWarClass.ShowWeaponEffect(transform.gameObject, true);
        }
    }

    private void HideLeftWeaponEffect()
    {
        var transform = CommonFunctions.GetActiveChildTransform(_leftWeaponHolder);
        if (transform != null)
        {
            GodOfWarClass.ShowWeaponEffect(transform.gameObject, false);
        }
    }

    private void HideWeaponEffect()
    {
        if (_currentWeapon != null)
        {
            GodOfWarClass.ShowWeaponEffect(_currentWeapon.gameObject, false);
        }
    }

    #region Shield Functions

    /// <summary>
    /// Sets the shield animator's Open bool and tweens its scale to 1 over 0.5 s. CloseShield
    /// reverses this to 0.4.
    /// </summary>
    private void OpenShield()
    {
        _shieldAnimator.SetBool(PlayerAnimationConstants.Open, true);
        _shieldAnimator.transform.DOScale(1f, 0.5f);
    }

    private void CloseShield()
    {
        _shieldAnimator.SetBool(PlayerAnimationConstants.Open, false);
        _shieldAnimator.transform.DOScale(0.4f, 0.5f);
    }

    /// <summary>
    /// The shield is open only while the guard input is held (GetButton/GetMouseButton, not the
    /// Down variants), so it closes on the first frame after release. During a recall the shield is
    /// forced closed and guarding off.
    /// </summary>
    private void ShieldInput(PlayerController controller)
    {
        if (_isPulling)
        {
            CloseShield();
            controller.Animator.SetBool(PlayerAnimationConstants.IsGuarding, false);
            return;
        }
        if (GameManager.Instance.mobileControl)
        {
            if (CrossPlatformInputManager.GetButton("Shield"))
            {
                OpenShield();

                // Raising the shield cancels aim.
                if (controller.Animator.GetBool(PlayerAnimationConstants.IsAimming))
                {
                    OnAim(controller);
                }

                controller.Animator.SetBool(PlayerAnimationConstants.IsGuarding, true);
                return;
            }
        }
        else
        {
            if (Input.GetMouseButton(1))
            {
                OpenShield();

                if (controller.Animator.GetBool(PlayerAnimationConstants.IsAimming))
                {
                    OnAim(controller);
                }

                controller.Animator.SetBool(PlayerAnimationConstants.IsGuarding, true);
                return;
            }
        }

        CloseShield();
        controller.Animator.SetBool(PlayerAnimationConstants.IsGuarding, false);
    }

    #endregion

    #region Weapon Aim Attack Functions

    /// <summary>
    /// Moves the axe along the curve from where the recall started, through the control point, to
    /// the hand's current position, so the curve follows a moving player. t grows by 1.5 ×
    /// deltaTime: at 60 fps that is about 0.025 per frame, about 40 frames or 0.67 s in total. The
    /// frame that reaches 1 calls WeaponCatch, which snaps the axe into the hand.
    /// </summary>
    private void WeaponPull()
    {
        if (_isPulling)
        {
            if (_returnTime < 1)
            {
                _leviathan.position = GetQuadraticCurvePoint(_returnTime, _pullPosition, _curvePoint.position, _rightWeaponHolder.position);
                _returnTime += Time.deltaTime * 1.5f;
            }
            else
            {
                WeaponCatch();
            }
        }
    }

    /// <summary>
    /// Only starts the throw animation and leaves aim. The physical launch happens in OnAxeThrow.
    /// </summary>
    private void AxeThrow(PlayerController controller)
    {
        controller.Animator.SetTrigger(PlayerAnimationConstants.WeaponAimAttack);
        controller.WaitAndAim(false);
        controller.AimUI.SetActive(false);
    }

    /// <summary>
    /// Launches the held weapon, which must carry a Leviathan component. It detaches the weapon
    /// from the hand, makes the body dynamic with continuous collision, and turns it to the
    /// player's yaw minus 90 degrees. It shifts the weapon a fifth of a unit to the player's right
    /// and applies an impulse along the camera's view plus 2 units upward scaled by ThrowPower. The
    /// collider stops being a trigger so the axe can hit and stick.
    /// </summary>
    private void OnAxeThrow()
    {
        var leviathan = _currentWeapon.GetComponent<Leviathan>();
        leviathan.Activated = true;
        var rb = _currentWeapon.GetComponent<Rigidbody>();
        rb.isKinematic = false;
        rb.collisionDetectionMode = CollisionDetectionMode.Continuous;
        leviathan.transform.parent = null;
        leviathan.transform.eulerAngles = new Vector3(0, -90 + transform.eulerAngles.y, 0);
        leviathan.transform.position += transform.right / 5;
        rb.AddForce(Camera.main.transform.forward * leviathan.ThrowPower + transform.up * 2f, ForceMode.Impulse);
        leviathan.GetComponent<BoxCollider>().isTrigger = false;
        leviathan.TrailRenderer.emitting = true;
        leviathan.TrailParticle.Play();
        leviathan.PlaySwingAudio();
        // Marks the axe as away and remembers it for the recall. _currentWeapon is cleared later
        // by UpdateCurrentWeapon once it sees the empty hand.
        _hasLeviathan = false;
        _leviathan = leviathan.transform;
        leviathan.IsAttacking = true;
    }

    /// <summary>
    /// Freezes the axe where it landed and records that spot as the curve start. It then makes the
    /// body kinematic so physics does not fight the per-frame position writes in WeaponPull, and
    /// starts two rotation tweens for the spin on the way back.
    /// </summary>
    private void WeaponStartPull()
    {
        _pullPosition = _leviathan.position;
        Rigidbody leviRb = _leviathan.GetComponent<Rigidbody>();
        leviRb.Sleep();
        leviRb.collisionDetectionMode = CollisionDetectionMode.ContinuousSpeculative;
        leviRb.isKinematic = true;


        _leviathan.DORotate(new Vector3(-90, -90, 0), 0.2f).SetEase(Ease.InOutSine);
        _leviathan.DOBlendableLocalRotateBy(Vector3.right * 90, 0.5f);
        var levi = _leviathan.GetComponent<Leviathan>();
        levi.Activated = true;
        GodOfWarClass.ShowWeaponEffect(levi.gameObject, true);
        _isPulling = true;
    }

    /// <summary>
    /// Ends the recall. It resets the curve parameter, parents the axe to the right hand with its
    /// holder offsets, and makes the collider a trigger again. It restores _hasLeviathan, stops the
    /// looping flight audio before playing the catch sound, and shakes the camera.
    /// </summary>
    private void WeaponCatch()
    {
        var leviathan = _leviathan.GetComponent<Leviathan>();
        _returnTime = 0;
        _isPulling = false;
        _leviathan.parent = _rightWeaponHolder;
        leviathan.Activated = false;
        _leviathan.GetComponent<BoxCollider>().isTrigger = true;
        var levi = _leviathan.GetComponent<Weapon>();
        _leviathan.localEulerAngles = levi.Data.WeaponHolderTransform.Rotation;
        _leviathan.localPosition = levi.Data.WeaponHolderTransform.Position;
        _hasLeviathan = true;
        leviathan.IsAttacking = false;
        leviathan.CatchParticle.Play();
        GodOfWarClass.ShowWeaponEffect(_leviathan.gameObject, false);

        var leviAudio = leviathan.GetComponent<AudioSource>();
        leviAudio.loop = false;
        leviAudio.Stop();
        leviathan.PlayCatchAudio();
        _impulse.GenerateImpulse();

    }

    #endregion

    #region BladeOfChaos
    /// <summary>
    /// Slides blade 0 to local X -10 for 1 and blade 1 to +10 for 2. Any other number slides both,
    /// each over 0.5 s.
    /// </summary>
    private void BladeToMove(int no)
    {
        if (no == 1)
        {
            _blades[0].DOLocalMoveX(-10f, 0.5f, false);
            return;
        }
        else if (no == 2)
        {
            _blades[1].DOLocalMoveX(10f, 0.5f, false);
            return;
        }
        _blades[0].DOLocalMoveX(-10f, 0.5f, false);
        _blades[1].DOLocalMoveX(10f, 0.5f, false);
    }

    /// <summary>
    /// Returns the blades to local X 0, using the same numbering as BladeToMove.
    /// </summary>
    private void BladeToMoveBack(int no)
    {
        if (no == 1)
        {
            _blades[0].DOLocalMoveX(0f, 0.5f, false);
            return;
        }
        else if (no == 2)
        {
            _blades[1].DOLocalMoveX(0f, 0.5f, false);
            return;
        }
        _blades[0].DOLocalMoveX(0f, 0.5f, false);
        _blades[1].DOLocalMoveX(0f, 0.5f, false);
    }
    #endregion

    /// <summary>
    /// Public entry point that waits 0.5 s, then hides the effects on both held weapons and pulls
    /// both blades back to 0.
    /// </summary>
    public void ResetWeaponEffect()
    {
        StartCoroutine(ResetWeaponEffects());
    }
    IEnumerator ResetWeaponEffects()
    {
        yield return new WaitForSeconds(0.5f);
        if (_currentWeapon != null)
            GodOfWarClass.ShowWeaponEffect(_currentWeapon.gameObject, false);

        var leftTransform = CommonFunctions.GetActiveChildTransform(_leftWeaponHolder);
        if (leftTransform != null)
            GodOfWarClass.ShowWeaponEffect(leftTransform.gameObject, false);

        // 3 matches neither single-blade case, so both blades move back.
        BladeToMoveBack(3);
    }
}
