/*
 * Drives a GameScene with text commands (key presses and releases, animator parameter sets,
 * animation events and waits), then checks animator flags, weapon parents, particles, icons and
 * the console output. Each test starts from a fresh desktop scene in _scene. A test reassigns it
 * when a second run needs a clean start or mobile controls. Commands run strictly in order, so an
 * event only acts after the press that raised its animation, and waits advance the frame-driven
 * tweens and timers.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static PlayerAnimationConstants;

// One test a job of shared/JOBS.md, played through the example's scene and commands, then the rules they rest on.
public class JobTests
{
    /// <summary>
    /// Draws the axe and leaves the player free again: the event parents the axe to the right hand,
    /// and clearing LeviathanSwitch plus a 0.3 s wait lets later presses be accepted.
    /// </summary>
    private const string DrawAxe = "press Alpha1; event OnLevithanSwitch; release Alpha1; set LeviathanSwitch false; wait 0.3";
    /// <summary>
    /// Both hand events are needed, one per blade; the names must match the scene's events exactly
    /// as spelled.
    /// </summary>
    private const string DrawBlades = "press Alpha2; event OnRightBladeSwtich; event OnLeftBladeSwtich; release Alpha2; set BladeSwitch false; wait 0.3";
    /// <summary>
    /// Tab enters aim, LeftControl starts the aimed attack, and OnAxeThrow releases the axe; the
    /// final 0.5 s lets it fly clear.
    /// </summary>
    private const string ThrowAxe = DrawAxe + "; press Tab; release Tab; press LeftControl; release LeftControl; wait 0.3; event OnAxeThrow; wait 0.5";
    /// <summary>
    /// false selects keyboard and mouse input; true makes the scene read only the virtual buttons.
    /// </summary>
    private GameScene _scene = new GameScene(false);

    // Runs the commands, separated by ';', and returns what the stand-ins printed.
    private string Play(string commands)
    {
        // Console output is captured so the printed sounds, impulses and clones can be asserted
        // on, then the previous writer is restored.
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        foreach (var command in commands.Split(';'))
            Assert.DoesNotContain("can't take", _scene.Run(command));
        Console.SetOut(console);
        return output.ToString();
    }

    private bool On(string parameter) => _scene.Player.Animator.GetBool(parameter);

    [Fact]
    public void LightComboRaisesEachStepAndSetsTheAttack()
    {
        Play("press Mouse0");
        // A light attack also blocks movement and hands motion to the animation through root
        // motion.
        Assert.True(On(NormalCombo1) && On(IsAttacking) && _scene.Player.BlockMovement && _scene.Player.Animator.applyRootMotion);
        // The next step needs IsAttacking cleared and a fresh press; a held button would not
        // register as a new press.
        Play("set IsAttacking false; release Mouse0; press Mouse0");
        Assert.True(On(NormalCombo2));
    }

    [Fact]
    public void LightComboStaysAtFourAndResetsAfterThreeSeconds()
    {
        // Five presses leave the combo at step four, with earlier step flags still raised.
        Play(string.Join(";", Enumerable.Repeat("press Mouse0; release Mouse0; set IsAttacking false", 5)));
        Play("wait 2.5");
        Assert.True(On(NormalCombo4) && On(NormalCombo3));
        // The combo clears between 3 s and 3.1 s after the last press: it survives 2.5 s but not
        // 2.5 + 0.6.
        Play("wait 0.6");
        Assert.False(On(NormalCombo1) || On(NormalCombo4));
        Play("press Mouse0");
        // After the reset, a press starts over at step one.
        Assert.True(On(NormalCombo1) && !On(NormalCombo2));
    }

    [Fact]
    public void HeavyComboRaisesItsTwoSteps()
    {
        Play("press RightControl");
        Assert.True(On(HeavyCombo1) && On(IsAttacking));
        Play("set IsAttacking false; release RightControl; press RightControl");
        Assert.True(On(HeavyCombo2));
        // The heavy combo resets on the same three-second timer.
        Play("wait 3.1");
        Assert.False(On(HeavyCombo1) || On(HeavyCombo2));
    }

    [Fact]
    public void GuardOpensTheShieldAndBlocksAttacks()
    {
        // The attack press is refused while guarding, and the 1 s wait lets the shield scale tween
        // finish.
        Play("press Mouse1; wait 1; press Mouse0");
        var shield = _scene.Shield.GetComponent<Animator>();
        Assert.True(shield.GetBool(Open) && On(IsGuarding) && !On(NormalCombo1));
        Assert.Equal(1f, _scene.Shield.localScale.x, 0.01f);
        Play("release Mouse1; wait 1");
        Assert.False(shield.GetBool(Open) || On(IsGuarding));
        // Releasing the guard tweens the shield back to 0.4 scale.
        Assert.Equal(0.4f, _scene.Shield.localScale.x, 0.01f);
    }

    [Fact]
    public void LeviathanIsDrawnToTheHandAndSheathed()
    {
        Play("press Alpha1");
        Assert.True(On(LeviathanSwitch));
        Play("event OnLevithanSwitch");
        Assert.Same(_scene.RightHolder, _scene.Axe.transform.parent);
        // The axe sits 0.05 forward of the right holder.
        Assert.Equal("(0.00, 0.00, 0.05)", _scene.Axe.transform.localPosition.ToString());
        // The same press with the axe already in hand sheathes it back to its slot; the 0.2 s wait
        // is needed before the press is taken.
        Play("release Alpha1; set LeviathanSwitch false; wait 0.2; press Alpha1; event OnLevithanSwitch");
        Assert.True(On(LeviathanSwitch));
        Assert.Same(_scene.LeviathanSlot, _scene.Axe.transform.parent);
    }

    [Fact]
    public void BladesAreDrawnWithFireAndSheathed()
    {
        Play(DrawBlades);
        Assert.Same(_scene.RightHolder, _scene.RightBlade.transform.parent);
        Assert.Same(_scene.LeftHolder, _scene.LeftBlade.transform.parent);
        Assert.True(_scene.RightBlade.FireParticle.isPlaying && _scene.LeftBlade.FireParticle.isPlaying);
        Play("press Alpha2");
        Assert.True(On(BladeSwitch));
        Play("event OnRightBladeSwtich; event OnLeftBladeSwtich");
        Assert.Same(_scene.RightBladeSlot, _scene.RightBlade.transform.parent);
        // Sheathing puts out the blades' fire.
        Assert.False(_scene.LeftBlade.FireParticle.isPlaying);
    }

    [Fact]
    public void AxeSwitchesToBladesAndBackWithoutUpdatingTheWeaponMidSwitch()
    {
        Play(DrawAxe + "; press Alpha2");
        // With the axe drawn, Alpha2 raises both LeviathanSwitch and SwitchToBlade, so one
        // animation sheathes the axe and draws the blades.
        Assert.True(On(LeviathanSwitch) && On(SwitchToBlade));
        Play("event OnLevithanSwitch; event OnRightBladeSwtich; event OnLeftBladeSwtich; release Alpha2; wait 0.5");
        // While SwitchToBlade stays raised, the weapon state and icon are not updated, so the axe
        // icon stays active.
        Assert.True(_scene.Icons[1].activeSelf);
        Play("set SwitchToBlade false; wait 0.3; press Alpha1");
        Assert.True(_scene.Icons[2].activeSelf && On(BladeSwitch) && On(SwitchToAxe));
    }

    [Fact]
    public void CurrentWeaponFollowsTheRightHand()
    {
        Play("wait 0.2");
        // Icons 0, 1 and 2 stand for bare hands, axe and blades; CurrentWeapon 1 selects the
        // Leviathan controller.
        Assert.Equal("BareHandsController", _scene.Player.Animator.runtimeAnimatorController.name);
        Assert.True(_scene.Icons[0].activeSelf);
        Play(DrawAxe + "; wait 0.7");
        Assert.Equal(1f, _scene.Player.Animator.GetFloat(CurrentWeapon), 0.01f);
        Assert.Equal("LeviathanController", _scene.Player.Animator.runtimeAnimatorController.name);
        Assert.True(_scene.Icons[1].activeSelf && !_scene.Icons[0].activeSelf);
    }

    [Fact]
    public void AimTogglesWithTheLeviathan()
    {
        Play(DrawAxe + "; press Tab");
        Assert.True(On(IsAimming) && _scene.Axe.GlowParticle.isPlaying && _scene.Crosshair.activeSelf);
        // A second Tab press turns aim off, stopping the glow and hiding the crosshair.
        Play("release Tab; press Tab");
        Assert.False(On(IsAimming) || _scene.Axe.GlowParticle.isPlaying || _scene.Crosshair.activeSelf);
    }

    [Fact]
    public void AimIsRefusedWithBareHandsBladesOrTheAxeAway()
    {
        Play("press Tab; release Tab;" + DrawBlades + "; press Tab; release Tab");
        Assert.False(On(IsAimming));
        _scene = new GameScene(false);
        // A fresh scene is needed so the throw starts from the axe in its slot; once thrown, the
        // axe is away and aim is refused.
        Play(ThrowAxe + "; press Tab");
        Assert.False(On(IsAimming));
    }

    [Fact]
    public void AxeThrowFreesTheAxeAlongTheCamera()
    {
        Play(DrawAxe + "; press Tab; release Tab; press LeftControl");
        // The aimed attack hides the crosshair at once and clears IsAimming within 0.3 s.
        Assert.True(On(WeaponAimAttack) && !_scene.Crosshair.activeSelf);
        Play("wait 0.3");
        Assert.False(On(IsAimming));
        var output = Play("event OnAxeThrow; wait 0.5");
        Assert.Null(_scene.Axe.transform.parent);
        // Freed of its parent, the axe travels forward along the camera, past z = 9 after 0.5 s,
        // with a spinning trail and looped audio.
        Assert.True(_scene.Axe.transform.position.z > 9);
        Assert.True(_scene.Axe.TrailRenderer.emitting && _scene.Axe.TrailParticle.isPlaying && _scene.Axe.GetComponent<AudioSource>().loop);
        Assert.Contains("plays AxeSpin in a loop", output);
        Assert.True(GameScene.Shown(_scene.CallBackPrompt));
    }

    [Fact]
    public void AxeRecallCatchesItInTheHand()
    {
        // Pressing LeftControl again recalls the axe; after 0.1 s it is still beyond z = 5.
        Play(ThrowAxe + "; press LeftControl; wait 0.1");
        Assert.True(On(IsPulling) && _scene.Axe.transform.position.z > 5);
        var output = Play("wait 0.6");
        var axe = _scene.Axe.transform;
        Assert.Same(_scene.RightHolder, axe.parent);
        // Within 0.6 s more it is caught at the hand pose (0.05 forward, 90° roll), and the looped
        // spin audio has stopped.
        Assert.Equal("(0.00, 0.00, 0.05) (0.00, 0.00, 90.00)", $"{axe.localPosition} {axe.localEulerAngles}");
        Assert.True(_scene.Axe.CatchParticle.isPlaying && !_scene.Axe.GetComponent<AudioSource>().isPlaying);
        Assert.Contains("plays AxeCatch once", output);
        Assert.Contains("camera impulse", output);
    }

    [Fact]
    public void MeleeHitDamagesTheEnemyInReachWithTheLayersEffect()
    {
        var output = Play("event OnMeleeHit Punch");
        // A punch removes 30 health from the enemy in reach (100 to 70) and leaves the other
        // untouched.
        Assert.Equal(new[] { 70f, 100f }, _scene.Enemies.Select(e => e.Health));
        Assert.Contains("camera impulse", output);
        Assert.Contains("BloodSplash(Clone): plays PunchHit", output);
        Play("wait 2");
        // Spawned hit effects are destroyed within 2 s.
        Assert.DoesNotContain(Engine.Objects, o => o.name.EndsWith("(Clone)"));
    }

    [Fact]
    public void MeleeHitIsSkippedWhileEitherSideTakesDamage()
    {
        // The punch right after the kick is skipped while that enemy is still taking damage.
        Play("event OnMeleeHit Kick; event OnMeleeHit Punch");
        Assert.Equal(70f, _scene.Enemies[0].Health);
        // After 0.6 s the enemy is free, but the player's own IsTakingDamage still blocks the hit.
        Play("wait 0.6; set IsTakingDamage true; event OnMeleeHit Punch");
        Assert.Equal(70f, _scene.Enemies[0].Health);
    }

    [Fact]
    public void WeaponAttackHitsWithTheWeaponInHand()
    {
        var output = Play(DrawAxe + "; event OnWeaponAttack AxeSwing");
        Assert.Contains("Leviathan: plays AxeWhoosh once", output);
        Assert.Contains("AxeHitSpark(Clone): plays AxeHit", output);
        // A new scene is needed so the blades are drawn from bare hands.
        _scene = new GameScene(false);
        output = Play(DrawBlades + "; event OnWeaponAttack LeftBladeSwing");
        Assert.Contains("LeftBlade: plays BladeWhoosh once", output);
        Assert.Equal(70f, _scene.Enemies[0].Health);
    }

    [Fact]
    public void WeaponEffectsTurnOnAndOff()
    {
        Play(DrawAxe + "; event ShowWeaponEffect");
        Assert.True(_scene.Axe.TrailRenderer.emitting);
        Play("event HideWeaponEffect");
        Assert.False(_scene.Axe.TrailRenderer.emitting);
        _scene = new GameScene(false);
        // ResetWeaponEffect turns the trail off after a delay between 0.4 s and 1.1 s, and the
        // chain returns to 0.
        Play(DrawBlades + "; event ShowLeftWeaponEffect; event BladeToMove 3; event ResetWeaponEffect; wait 0.4");
        Assert.True(_scene.LeftBlade.TrailRenderer.emitting);
        Play("wait 0.7");
        Assert.False(_scene.LeftBlade.TrailRenderer.emitting);
        Assert.Equal(0f, _scene.Chains[0].localPosition.x, 0.01f);
    }

    [Fact]
    public void BladeChainsSlideOutAndBack()
    {
        Play("event BladeToMove 1; wait 0.5");
        // BladeToMove 1 slides chain 0 out to -10 and leaves chain 1 in place.
        Assert.Equal("-10.00 0.00", $"{_scene.Chains[0].localPosition.x:0.00} {_scene.Chains[1].localPosition.x:0.00}");
        // BladeToMove 3 with BladeToMoveBack 1 brings chain 0 home and moves chain 1 to 10.
        Play("event BladeToMove 3; event BladeToMoveBack 1; wait 0.5");
        Assert.Equal("0.00 10.00", $"{_scene.Chains[0].localPosition.x:0.00} {_scene.Chains[1].localPosition.x:0.00}");
    }

    [Theory]
    [InlineData("set IsGrounded false")]
    [InlineData("set IsTakingDamage true")]
    [InlineData("set IsSwitching true")]
    [InlineData("set IsBlocked true")]
    [InlineData("set IsAttacking true")]
    public void NothingStartsWhileRefused(string refusal)
    {
        // Each flag alone must refuse the combo, the axe draw and the guard.
        Play(refusal + "; press Mouse0; press Alpha1; press Mouse1");
        Assert.False(On(NormalCombo1) || On(LeviathanSwitch) || On(IsGuarding));
    }

    [Fact]
    public void MobileControlsRunFromVirtualButtonsOnly()
    {
        _scene = new GameScene(true);
        // Keyboard and mouse presses are ignored on mobile; only the virtual Attack button starts
        // the combo.
        Play("press Mouse0; press Alpha1; press Attack");
        Assert.True(On(NormalCombo1) && !On(LeviathanSwitch));
        Play("set IsAttacking false; press HeavyAttack; set IsAttacking false; press Shield");
        Assert.True(On(HeavyCombo1) && On(IsGuarding));
        // Each virtual button mirrors one desktop key, with names such as LevitanSwitch taken
        // exactly as the scene uses them.
        Play("release Shield; press LevitanSwitch; event OnLevithanSwitch; wait 0.3; press Aim");
        Assert.True(On(LeviathanSwitch) && On(IsAimming) && !On(WeaponAimAttack));
        Play("press AimAttack");
        Assert.True(On(WeaponAimAttack));
        // After the throw, the virtual BladeSwitch button still raises the blade switch.
        Play("event OnAxeThrow; wait 0.3; press BladeSwitch");
        Assert.True(On(BladeSwitch));
    }
}
