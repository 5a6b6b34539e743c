// The engine's part, as Unity would do it: builds the player's scene in code as the scene holds it, then runs one
// frame a command read from standard input and prints the state (README: "Run").
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Cinemachine;
using TorroFen;
using TorroFen.GodOfWar;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

// Any argument equal to --mobile turns on mobile control, and the first state is printed at
// t=0.00, before any frame has run.
var scene = new GameScene(args.Contains("--mobile"));
Console.WriteLine(scene.State());
// Reads until standard input ends. Blank lines are skipped without running a frame, and every
// other line prints exactly one answer: a state or an error.
for (string line; (line = Console.ReadLine()) != null;)
{
    if (line.Trim().Length > 0)
        Console.WriteLine(scene.Run(line));
}

/// <summary>
/// Keeps every object that State reports in a field, so State reads weapons, holders, UI and
/// enemies directly instead of searching Engine.Objects.
/// </summary>
public class GameScene
{
    /// <summary>
    /// Enemies sit on layer 9, so the player's enemy mask becomes 1 &lt;&lt; 9 = 512, and each hit
    /// sound group is keyed by the same bit.
    /// </summary>
    public const int EnemyLayer = 9, WallLayer = 10;
    /// <summary>
    /// Names that Press sends to CrossPlatformInputManager; any other name that is not a KeyCode is
    /// rejected.
    /// </summary>
    public static readonly string[] VirtualButtons = { "Attack", "HeavyAttack", "Shield", "LevitanSwitch", "BladeSwitch", "Aim", "AimAttack" };
    public readonly PlayerController Player;
    public readonly Transform LeftHolder, RightHolder, LeviathanSlot, LeftBladeSlot, RightBladeSlot, Shield;
    public readonly Transform[] Chains;
    public readonly Leviathan Axe;
    public readonly BladeOfChaos LeftBlade, RightBlade;
    public readonly StateController[] Enemies;
    public readonly GameObject Crosshair, CallBackPrompt;
    public readonly GameObject[] Icons;
    /// <summary>
    /// Keyed by each attack's name, so ToDictionary throws if two attacks share a name; Argument
    /// looks event arguments up here.
    /// </summary>
    public readonly Dictionary<string, PlayerMeleeAttack> Attacks;

    public GameScene(bool mobile)
    {
        // Clears objects, jobs, time and input first, because each new GameObject registers itself
        // in Engine.Objects and would otherwise join an earlier scene.
        Engine.Reset();
        // AddComponent runs Awake before this assignment, so any Awake on GameManager still sees
        // mobileControl at its default.
        new GameObject("GameManager").AddComponent<GameManager>().mobileControl = mobile;
        Node("Main Camera", null, new Vector3(0, 2, -4)).gameObject.AddComponent<Camera>();
        Crosshair = Ui("Crosshair");
        // Index 0 is bare hands, and the weapons' icon numbers 1 and 2 point at the other two,
        // matching the index SetWeaponUI takes.
        Icons = new[] { Ui("BareHandsIcon"), Ui("LeviathanIcon"), Ui("BladesIcon") };
        // The prompt sits on the bare-hands icon: the axe can be called back only with an empty hand.
        CallBackPrompt = Ui("CallTheAxeBackPrompt");
        CallBackPrompt.transform.SetParent(Icons[0].transform);

        var player = new GameObject("Kratos");
        // The Animator is added before PlayerController because AddComponent calls Awake at once,
        // and PlayerController's Awake fetches the Animator; in the reverse order Animator would
        // stay null.
        player.AddComponent<Animator>().runtimeAnimatorController = Controller("BareHandsController");
        Player = player.AddComponent<PlayerController>();
        var attack = player.AddComponent<PlayerAttack>();
        var root = player.transform;
        var leftHand = Node("LeftHand", root, new Vector3(-0.4f, 1.2f, 0.3f));
        var rightHand = Node("RightHand", root, new Vector3(0.4f, 1.2f, 0.3f));
        LeftHolder = Node("LeftWeaponHolder", leftHand, new Vector3(0, 0, 0.1f));
        RightHolder = Node("RightWeaponHolder", rightHand, new Vector3(0, 0, 0.1f));
        LeviathanSlot = Node("LeviathanSlot", root, new Vector3(0, 1.4f, -0.3f));
        LeftBladeSlot = Node("LeftBladeSlot", root, new Vector3(-0.2f, 1f, -0.3f));
        RightBladeSlot = Node("RightBladeSlot", root, new Vector3(0.2f, 1f, -0.3f));
        Shield = Node("Shield", leftHand, new Vector3(-0.1f, 0, 0));
        // State reads the shield's Open bool from this Animator.
        Shield.gameObject.AddComponent<Animator>();
        Shield.localScale = Vector3.one * 0.4f;

        var axeData = new WeaponData
        {
            name = "LeviathanData", WeaponIndex = 1, WeawponAnimator = Controller("LeviathanController"),
            WeaponType = WeaponType.Levithan, WeaponAttackType = WeaponAttackType.Both,
            WeaponSlotTransform = Pose(new Vector3(0, 0, -0.1f), new Vector3(0, 0, 45)),
            WeaponHolderTransform = Pose(new Vector3(0, 0, 0.05f), new Vector3(0, 0, 90)),
            WeaponHitEffects = Hits(Hit("AxeHitSpark", EnemyLayer, "AxeHit1", "AxeHit2"))
        };
        var bladeData = new WeaponData
        {
            name = "BladesOfChaosData", WeaponIndex = 2, WeawponAnimator = Controller("BladesController"),
            WeaponType = WeaponType.BladeOfChaos, WeaponAttackType = WeaponAttackType.Melee,
            WeaponSlotTransform = Pose(new Vector3(0, 0, -0.1f), new Vector3(0, 0, -45)),
            WeaponHolderTransform = Pose(new Vector3(0, 0, 0.05f), new Vector3(0, 0, 90)),
            WeaponHitEffects = Hits(Hit("BladeHitFire", EnemyLayer, "BladeHit1", "BladeHit2"))
        };
        // The fields below are set after AddComponent, so any Awake on Leviathan has already run
        // without them.
        Axe = MakeWeapon<Leviathan>("Leviathan", LeviathanSlot, axeData, 1);
        Axe.GlowParticle = Particles("LeviathanGlow", Axe.transform);
        Axe.TrailParticle = Particles("LeviathanTrailParticle", Axe.transform);
        Axe.CatchParticle = Particles("LeviathanCatchParticle", Axe.transform);
        Axe.ThrowPower = 20;
        Axe.SwingClip = Clip("AxeSpin");
        Axe.CatchClip = Clip("AxeCatch");
        // Kinematic, so the frame loop leaves the axe where its transform puts it until
        // isKinematic is cleared.
        Axe.gameObject.AddComponent<Rigidbody>().isKinematic = true;
        var axeBox = Axe.gameObject.AddComponent<BoxCollider>();
        axeBox.isTrigger = true;
        axeBox.size = new Vector3(0.1f, 0.8f, 0.3f);
        // Both blades share one data asset and icon 2; only their slots and fire particles differ.
        LeftBlade = MakeWeapon<BladeOfChaos>("LeftBlade", LeftBladeSlot, bladeData, 2);
        RightBlade = MakeWeapon<BladeOfChaos>("RightBlade", RightBladeSlot, bladeData, 2);
        LeftBlade.FireParticle = Particles("LeftBladeFire", LeftBlade.transform);
        RightBlade.FireParticle = Particles("RightBladeFire", RightBlade.transform);
        // The chain nodes sit at each blade's origin, and State prints their local x.
        Chains = new[] { Node("LeftBladeChain", LeftBlade.transform, Vector3.zero), Node("RightBladeChain", RightBlade.transform, Vector3.zero) };

        // Draugr's box spans x -0.5..0.5, y 0..2 and z 0.8..1.8 in world space, just in front of
        // the player at the origin; FarDraugr's spans x 3.5..4.5 and z 5.5..6.5.
        Enemies = new[] { Enemy("Draugr", new Vector3(0, 1, 1.3f)), Enemy("FarDraugr", new Vector3(4, 1, 6)) };
        Attacks = new[]
        {
            new PlayerMeleeAttack { name = "Punch", AttackPart = BodyPart.RightHand, AttackRadius = 0.5f, SoundSource = AudioSourceObject.Player, Force = new Vector3(0, 0, 2) },
            new PlayerMeleeAttack { name = "Kick", AttackPart = BodyPart.RighFoot, AttackRadius = 0.8f, SoundSource = AudioSourceObject.Player, Force = new Vector3(0, 1, 4), IsHeavyAttack = true },
            new PlayerMeleeAttack { name = "AxeSwing", AttackRadius = 0.6f, SoundSource = AudioSourceObject.RightHandWeapon, AttackClip = Clip("AxeWhoosh"), Force = new Vector3(0, 0, 3) },
            new PlayerMeleeAttack { name = "LeftBladeSwing", LeftWeaponAttack = true, AttackRadius = 0.6f, SoundSource = AudioSourceObject.LeftHandWeapon, AttackClip = Clip("BladeWhoosh"), Force = new Vector3(0, 0, 2) }
        }.ToDictionary(a => a.name);

        var playerData = new PlayerData
        {
            name = "KratosData", StartAnimTime = 0.1f,
            MeleeHitEffect = Hits(Hit("StoneDust", WallLayer, "StoneHit"), Hit("BloodSplash", EnemyLayer, "PunchHit1", "PunchHit2"))
        };
        // Fills PlayerController's private Inspector fields; _defaultAnimator receives the
        // BareHandsController set on the player's Animator above.
        Serialize(Player, new { _data = playerData, _defaultAnimator = player.GetComponent<Animator>().runtimeAnimatorController, _aimUI = Crosshair, _weaponUI = Icons, _axeCallBackUI = CallBackPrompt });
        // _enemyLayer is 1 << 9 = 512, and the feet and curve point nodes are created here only to
        // fill these fields.
        Serialize(attack, new
        {
            _enemyLayer = (LayerMask)(1 << EnemyLayer), _impulse = player.AddComponent<CinemachineImpulseSource>(),
            _leftWeaponHolder = LeftHolder, _rightWeaponHolder = RightHolder,
            _leftFoot = Node("LeftFoot", root, new Vector3(-0.2f, 0.1f, 0.2f)), _rightFoot = Node("RightFoot", root, new Vector3(0.2f, 0.1f, 0.2f)),
            _levithanSlot = LeviathanSlot, _rightBladeSlot = RightBladeSlot, _leftBladeSlot = LeftBladeSlot,
            _curvePoint = Node("CurvePoint", root, new Vector3(1.5f, 2f, 2f)), _shieldAnimator = Shield.GetComponent<Animator>(), _blades = Chains
        });
    }

    // What Unity's serializer does with the fields that the scene sets in the Inspector.
    private static void Serialize(object target, object values)
    {
        // Each property of the anonymous object names an instance field on the target's runtime
        // type. A name with no such field makes GetField return null and SetValue throw, and
        // private fields declared in a base class are not found.
        foreach (var value in values.GetType().GetProperties())
            target.GetType().GetField(value.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value.GetValue(values));
    }

    private static Transform Node(string name, Transform parent, Vector3 localPosition)
    {
        var node = new GameObject(name).transform;
        // Parenting has to come before the offset: SetParent keeps the world position, so an
        // offset set first would be rewritten. For example, LeftWeaponHolder's (0,0,0.1) would
        // become (0.4,-1.2,-0.2) under LeftHand at (-0.4,1.2,0.3).
        node.SetParent(parent);
        node.localPosition = localPosition;
        return node;
    }

    private static ParticleSystem Particles(string name, Transform parent) => Node(name, parent, Vector3.zero).gameObject.AddComponent<ParticleSystem>();

    private static GameObject Ui(string name)
    {
        var ui = new GameObject(name);
        // UI starts hidden, and PlayerController's setters switch it on.
        ui.SetActive(false);
        return ui;
    }

    /// <summary>
    /// T must declare an instance field named TrailRenderer, which Serialize fills; the Weapon
    /// component beside it carries the data, icon index and attack point.
    /// </summary>
    private static T MakeWeapon<T>(string name, Transform slot, WeaponData data, int icon) where T : MonoBehaviour, new()
    {
        var node = Node(name, slot, data.WeaponSlotTransform.Position);
        // The slot pose's rotation is in Euler degrees, local to the slot.
        node.localEulerAngles = data.WeaponSlotTransform.Rotation;
        var weapon = node.gameObject.AddComponent<Weapon>();
        weapon.Data = data;
        weapon.WeaponUIIndex = icon;
        // The attack point lies 0.6 units along the weapon's local z.
        weapon.AttackPoint = Node(name + "AttackPoint", node, new Vector3(0, 0, 0.6f));
        node.gameObject.AddComponent<AudioSource>();
        var effect = node.gameObject.AddComponent<T>();
        Serialize(effect, new { TrailRenderer = node.gameObject.AddComponent<TrailRenderer>() });
        return effect;
    }

    private static StateController Enemy(string name, Vector3 position)
    {
        var enemy = Node(name, null, position).gameObject;
        // Layer 9 puts the enemy inside the enemy mask 512, so OverlapSphere can return its 1×2×1
        // box.
        enemy.layer = EnemyLayer;
        enemy.AddComponent<BoxCollider>().size = new Vector3(1, 2, 1);
        return enemy.AddComponent<StateController>();
    }

    private static WeaponTransform Pose(Vector3 position, Vector3 rotation) => new WeaponTransform { Position = position, Rotation = rotation };
    private static HitEffectData Hits(params HitEffects[] hitEffects) => new HitEffectData { HitEffectes = hitEffects };
    private static AudioClip Clip(string name) => new AudioClip { name = name };
    private static RuntimeAnimatorController Controller(string name) => new RuntimeAnimatorController { name = name };

    // A hit effect prefab (an asset, kept out of the scene) with its AudioSource, and the sounds of one layer.
    private static HitEffects Hit(string effect, int layer, params string[] clips)
    {
        var prefab = new GameObject(effect);
        prefab.AddComponent<AudioSource>();
        // Removed from Engine.Objects, so the prefab gets no Update, is never found by
        // OverlapSphere and is not listed; Instantiate copies named with (Clone) are registered
        // and listed by State.
        Engine.Objects.Remove(prefab);
        // SoundLayer holds one bit, e.g. 1 << 9 = 512 for enemies, and each clip name becomes a
        // new AudioClip.
        return new HitEffects { HitEffect = prefab, HitSounds = new HitSounds { SoundLayer = 1 << layer, AudioClips = clips.Select(Clip).ToArray() } };
    }

    public string Run(string line)
    {
        // A missing word throws IndexOutOfRangeException, which is reported below without running
        // a frame.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (words[0])
            {
                case "press":
                case "release":
                    Press(words[1], words[0] == "press");
                    break;
                case "event":
                    // Delivers an animation event to every MonoBehaviour on the player; the third
                    // word becomes an int, an attack asset or null.
                    Player.gameObject.SendMessage(words[1], Argument(words.ElementAtOrDefault(2)));
                    break;
                case "set":
                    // bool.Parse takes true or false in any letter case.
                    Set(words[1], bool.Parse(words[2]));
                    break;
                case "wait":
                    // Steps whole frames of 1/60 s. The 1e-4 slack stops float drift from adding a
                    // frame: 'wait 0.5' from t=0 runs 30 frames, and 'wait 0' runs none.
                    for (var end = Time.time + float.Parse(words[1], CultureInfo.InvariantCulture) - 1e-4f; Time.time < end;)
                        Engine.Step();
                    return State();
                default:
                    throw new ArgumentException($"unknown command {words[0]}: press, release, event, set or wait");
            }
        }
        catch (Exception e)
        {
            // Reflection wraps exceptions thrown by invoked methods, so the inner message is
            // shown. A failed command runs no frame, but any effect made before the throw stays.
            return $"can't take '{line}': {(e.InnerException ?? e).Message}";
        }
        // Every other command runs exactly one frame, so a key pressed here reads as Down during
        // that frame only.
        Engine.Step();
        return State();
    }

    private void Press(string name, bool down)
    {
        // Enum.TryParse is case-sensitive here and also accepts numbers, so '9' means Tab and an
        // undefined number still yields a KeyCode.
        if (Enum.TryParse(name, out KeyCode key))
        {
            if (down) Input.Keys.Press(key); else Input.Keys.Release(key);
        }
        else if (VirtualButtons.Contains(name))
        {
            if (down) CrossPlatformInputManager.SetButtonDown(name); else CrossPlatformInputManager.SetButtonUp(name);
        }
        else
            throw new ArgumentException($"unknown key or button {name}");
    }

    private object Argument(string word)
    {
        if (word == null)
            return null;
        // Numbers are tried first, so an attack whose name is a number can never be reached.
        if (int.TryParse(word, out var number))
            return number;
        return Attacks.TryGetValue(word, out var attack) ? attack : throw new ArgumentException($"{word} is no number and no attack of {string.Join(", ", Attacks.Keys)}");
    }

    // What the player's animator states would do; IsGrounded, IsTakingDamage and BlockMovement are the controller's.
    private void Set(string name, bool value)
    {
        // A public bool property of PlayerController is set directly, as in 'set IsGrounded
        // false'. Otherwise a PlayerAnimationConstants field name is written as an Animator bool,
        // which works because each constant's value equals its name.
        var property = typeof(PlayerController).GetProperty(name);
        if (property?.PropertyType == typeof(bool))
            property.SetValue(Player, value);
        else if (typeof(PlayerAnimationConstants).GetField(name) != null)
            Player.Animator.SetBool(name, value);
        else
            throw new ArgumentException($"unknown parameter {name}");
    }

    /// <summary>
    /// Checks the object's own flag and its direct parent only, which is enough for the one nested
    /// prompt.
    /// </summary>
    public static bool Shown(GameObject ui) => ui.activeSelf && (!ui.transform.parent || ui.transform.parent.gameObject.activeSelf);

    /// <summary>
    /// The name of the first active child, or '-' when the holder has no children or none is
    /// active.
    /// </summary>
    private static string Held(Transform holder) => CommonFunctions.GetActiveChildTransform(holder)?.gameObject.name ?? "-";

    public string State()
    {
        var animator = Player.Animator;
        // Every constant except the float CurrentWeapon is read as a bool and listed when true.
        var on = typeof(PlayerAnimationConstants).GetFields().Select(f => (string)f.GetValue(null))
            .Where(p => p != PlayerAnimationConstants.CurrentWeapon && animator.GetBool(p));
        var icons = Icons.Concat(new[] { Crosshair, CallBackPrompt }).Where(Shown).Select(ui => ui.name);
        return string.Join(" | ", new[]
        {
            $"t={Time.time:0.00}",
            "on: " + string.Join(" ", on),
            $"CurrentWeapon={animator.GetFloat(PlayerAnimationConstants.CurrentWeapon):0.00} {animator.runtimeAnimatorController.name}",
            $"hands: {Held(RightHolder)}, {Held(LeftHolder)}; slots: {Held(LeviathanSlot)}, {Held(RightBladeSlot)}, {Held(LeftBladeSlot)}",
            Axe.transform.parent ? null : $"axe free at {Axe.transform.position}",
            $"shield {(Shield.GetComponent<Animator>().GetBool(PlayerAnimationConstants.Open) ? "open" : "closed")} {Shield.localScale.x:0.00}",
            $"chains {Chains[0].localPosition.x:0.00}, {Chains[1].localPosition.x:0.00}",
            "ui: " + string.Join(", ", icons),
            "enemies: " + string.Join(", ", Enemies.Select(e => $"{e.gameObject.name} {e.Health}{(e.IsTakingDamage ? " hit" : "")}"))
        }.Concat(Engine.Objects.Where(o => o.name.EndsWith("(Clone)")).Select(o => $"{o.name} at {o.transform.position}")).Where(s => s != null));
    }
}
