// Stand-in for the parts of the Unity engine (UnityEngine) that the game's scripts call; Unity itself does not run here.
// Engine is the host's side: it holds the scene's objects and runs one frame a call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public static class Engine
{
    public static readonly List<GameObject> Objects = new List<GameObject>();
    internal static readonly List<Func<bool>> Jobs = new List<Func<bool>>();

    public static void Reset()
    {
        Objects.Clear();
        Jobs.Clear();
        Time.time = 0;
        Input.Keys.Clear();
        UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.Buttons.Clear();
    }

    // One frame: time, Update of each active MonoBehaviour, coroutines, tweens and rigidbodies, then that frame's presses end.
    public static void Step()
    {
        Time.time += Time.deltaTime;
        foreach (var go in Objects.ToArray())
            if (go.activeSelf)
                foreach (var behaviour in go.GetComponents<MonoBehaviour>())
                    GameObject.Call(behaviour, "Update", null);
        foreach (var job in Jobs.ToArray())
            if (job())
                Jobs.Remove(job);
        Input.Keys.EndFrame();
        UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.Buttons.EndFrame();
    }

    internal static void Run(IEnumerator routine)
    {
        float wake = 0;
        Func<bool> step = () =>
        {
            if (Time.time < wake)
                return false;
            if (!routine.MoveNext())
                return true;
            wake = routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
            return false;
        };
        if (!step())
            Jobs.Add(step);
    }

    internal static void Log(Component component, string text) => Console.WriteLine($"  {component.gameObject.name}: {text}");
}

public class Buttons<T>
{
    private readonly HashSet<T> _held = new HashSet<T>(), _down = new HashSet<T>();

    public void Press(T button) { if (_held.Add(button)) _down.Add(button); }
    public void Release(T button) => _held.Remove(button);
    public bool Down(T button) => _down.Contains(button);
    public bool Held(T button) => _held.Contains(button);
    internal void EndFrame() => _down.Clear();
    internal void Clear() { _held.Clear(); _down.Clear(); }
}

public static class Time
{
    public static float time { get; internal set; }
    /// <summary>
    /// A fixed 1/60 s each frame, unlike Unity, whose deltaTime is the measured length of the last
    /// frame.
    /// </summary>
    public static float deltaTime => 1f / 60;
}

public enum KeyCode { Tab = 9, Alpha1 = 49, Alpha2 = 50, RightControl = 305, LeftControl = 306, Mouse0 = 323, Mouse1 = 324 }

public static class Input
{
    public static readonly Buttons<KeyCode> Keys = new Buttons<KeyCode>();

    public static bool GetKeyDown(KeyCode key) => Keys.Down(key);
    public static bool GetMouseButtonDown(int button) => Keys.Down(KeyCode.Mouse0 + button);
    public static bool GetMouseButton(int button) => Keys.Held(KeyCode.Mouse0 + button);
}

public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

    public static Vector3 zero => new Vector3(0, 0, 0);
    public static Vector3 one => new Vector3(1, 1, 1);
    public static Vector3 right => new Vector3(1, 0, 0);
    public static Vector3 up => new Vector3(0, 1, 0);
    public static Vector3 forward => new Vector3(0, 0, 1);
    public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
    public Vector3 normalized => magnitude > 0 ? this / magnitude : zero;

    public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * t;
    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator *(float d, Vector3 a) => a * d;
    public static Vector3 operator /(Vector3 a, float d) => a * (1 / d);
    public override string ToString() => $"({x:0.00}, {y:0.00}, {z:0.00})";
}

public struct Quaternion
{
    public float x, y, z, w;

    public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

    public static Quaternion identity => new Quaternion(0, 0, 0, 1);

    // Unity's order: z first, then x, then y.
    public static Quaternion Euler(Vector3 euler) => Axis(euler.y, Vector3.up) * Axis(euler.x, Vector3.right) * Axis(euler.z, Vector3.forward);

    private static Quaternion Axis(float degrees, Vector3 axis)
    {
        var half = degrees * MathF.PI / 360;
        var v = axis * MathF.Sin(half);
        return new Quaternion(v.x, v.y, v.z, MathF.Cos(half));
    }

    public Vector3 eulerAngles
    {
        get
        {
            static float Degrees(float radians) => (radians * 180 / MathF.PI + 360) % 360;
            return new Vector3(Degrees(MathF.Asin(Math.Clamp(2 * (w * x - y * z), -1, 1))),
                Degrees(MathF.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y))),
                Degrees(MathF.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z))));
        }
    }

    public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

    public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
        a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
        a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
        a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
        a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

    public static Vector3 operator *(Quaternion q, Vector3 v)
    {
        var r = q * new Quaternion(v.x, v.y, v.z, 0) * Inverse(q);
        return new Vector3(r.x, r.y, r.z);
    }
}

public static class Mathf
{
    public static int Clamp(int value, int min, int max) => Math.Clamp(value, min, max);
}

public static class Random
{
    private static readonly System.Random _random = new System.Random();

    public static int Range(int min, int max) => _random.Next(min, max);
}

public struct LayerMask
{
    public int value;

    public static implicit operator int(LayerMask mask) => mask.value;
    public static implicit operator LayerMask(int value) => new LayerMask { value = value };
}

public class Object
{
    public string name;
    internal bool destroyed;

    public static implicit operator bool(Object obj) => obj is not null && !obj.destroyed;

    // A copy of the GameObject with copies of its components (children are not copied).
    public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
    {
        // The copy's components get no Awake call here, unlike Unity, which runs Awake on an
        // instantiated active object.
        var copy = new GameObject(original.name + "(Clone)") { layer = original.layer };
        foreach (var component in original.GetComponents<Component>().Where(c => c is not Transform))
        {
            var clone = (Component)component.MemberwiseClone();
            clone.gameObject = copy;
            copy.Components.Add(clone);
        }
        copy.transform.position = position;
        copy.transform.rotation = rotation;
        return copy;
    }

    public static void Destroy(GameObject obj, float t) => Engine.Run(DestroyAfter(obj, t));

    private static IEnumerator DestroyAfter(GameObject obj, float t)
    {
        yield return new WaitForSeconds(t);
        obj.destroyed = true;
        // Only this object is marked and removed, and its children stay, unlike Unity, which
        // destroys the whole hierarchy.
        Engine.Objects.Remove(obj);
    }
}

public class ScriptableObject : Object { }

public sealed class GameObject : Object
{
    internal readonly List<Component> Components = new List<Component>();
    public int layer;
    public bool activeSelf { get; private set; } = true;
    public Transform transform { get; }

    public GameObject(string name)
    {
        this.name = name;
        transform = AddComponent<Transform>();
        Engine.Objects.Add(this);
    }

    public void SetActive(bool value) => activeSelf = value;

    public T AddComponent<T>() where T : Component, new()
    {
        var component = new T { gameObject = this };
        Components.Add(component);
        Call(component, "Awake", null);
        return component;
    }

    public T GetComponent<T>() => Components.OfType<T>().FirstOrDefault();
    public T[] GetComponents<T>() => Components.OfType<T>().ToArray();

    // How Unity delivers animation events: the method, private ones too, on each MonoBehaviour of the object.
    public void SendMessage(string methodName, object value = null)
    {
        var received = false;
        foreach (var behaviour in GetComponents<MonoBehaviour>())
            received |= Call(behaviour, methodName, value);
        if (!received)
            throw new MissingMethodException($"SendMessage {methodName} has no receiver!");
    }

    internal static bool Call(object target, string methodName, object value)
    {
        var method = target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        if (method == null)
            return false;
        method.Invoke(target, method.GetParameters().Length == 0 ? null : new[] { value });
        return true;
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;

    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public T[] GetComponents<T>() => gameObject.GetComponents<T>();

    public T GetComponentInParent<T>()
    {
        for (var t = transform; t; t = t.parent)
            if (t.GetComponent<T>() is T found)
                return found;
        return default;
    }

    public T GetComponentInChildren<T>()
    {
        if (GetComponent<T>() is T found)
            return found;
        for (int i = 0; i < transform.childCount; i++)
            if (transform.GetChild(i).GetComponentInChildren<T>() is T child)
                return child;
        return default;
    }
}

public class MonoBehaviour : Component
{
    /// <summary>
    /// The routine keeps running whatever becomes of this behaviour, unlike Unity, which stops its
    /// coroutines when the object is deactivated or destroyed.
    /// </summary>
    public void StartCoroutine(IEnumerator routine) => Engine.Run(routine);
}

public class WaitForSeconds
{
    public readonly float seconds;

    public WaitForSeconds(float seconds) => this.seconds = seconds;
}

public class Transform : Component
{
    private Transform _parent;
    private readonly List<Transform> _children = new List<Transform>();
    public Vector3 localPosition;
    public Quaternion localRotation = Quaternion.identity;
    public Vector3 localScale = Vector3.one;

    public Transform parent { get => _parent; set => SetParent(value); }
    public int childCount => _children.Count;
    public Transform GetChild(int index) => _children[index];

    // Keeps the world position and rotation, as Unity does by default.
    public void SetParent(Transform parent)
    {
        var worldPosition = position;
        var worldRotation = rotation;
        _parent?._children.Remove(this);
        _parent = parent;
        parent?._children.Add(this);
        position = worldPosition;
        rotation = worldRotation;
    }

    public Quaternion rotation
    {
        get => _parent ? _parent.rotation * localRotation : localRotation;
        set => localRotation = _parent ? Quaternion.Inverse(_parent.rotation) * value : value;
    }

    public Vector3 position
    {
        // The parents' scale is ignored here, unlike Unity, where a parent's scale also scales its
        // children's offsets.
        get => _parent ? _parent.position + _parent.rotation * localPosition : localPosition;
        set => localPosition = _parent ? Quaternion.Inverse(_parent.rotation) * (value - _parent.position) : value;
    }

    public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
    public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
    public Vector3 right => rotation * Vector3.right;
    public Vector3 up => rotation * Vector3.up;
    public Vector3 forward => rotation * Vector3.forward;
}

public class RuntimeAnimatorController : Object { }

public class Animator : Component
{
    private readonly Dictionary<string, float> _parameters = new Dictionary<string, float>();
    public bool applyRootMotion;
    public RuntimeAnimatorController runtimeAnimatorController;

    public bool GetBool(string name) => GetFloat(name) != 0;
    public void SetBool(string name, bool value) => _parameters[name] = value ? 1 : 0;
    /// <summary>
    /// The trigger stays set until cleared, unlike Unity, where the transition that consumes a
    /// trigger resets it.
    /// </summary>
    public void SetTrigger(string name) => SetBool(name, true);
    public float GetFloat(string name) => _parameters.GetValueOrDefault(name);

    public void SetFloat(string name, float value, float dampTime, float deltaTime)
    {
        var current = GetFloat(name);
        _parameters[name] = current + (value - current) * Math.Min(1, deltaTime / dampTime);
    }
}

public static class Physics
{
    // The colliders on the mask whose closest point lies within the radius.
    public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) => Engine.Objects
        .Where(go => go.activeSelf && (layerMask & 1 << go.layer) != 0)
        .SelectMany(go => go.GetComponents<Collider>())
        .Where(c => Vector3.Distance(c.ClosestPoint(position), position) <= radius)
        .ToArray();
}

public abstract class Collider : Component
{
    public bool isTrigger;

    public abstract Vector3 ClosestPoint(Vector3 position);
}

public class BoxCollider : Collider
{
    public Vector3 size = Vector3.one;

    public override Vector3 ClosestPoint(Vector3 position)
    {
        var p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
        var inside = new Vector3(Math.Clamp(p.x, -size.x / 2, size.x / 2), Math.Clamp(p.y, -size.y / 2, size.y / 2), Math.Clamp(p.z, -size.z / 2, size.z / 2));
        return transform.position + transform.rotation * inside;
    }
}

public enum CollisionDetectionMode { Discrete, Continuous, ContinuousSpeculative }

public enum ForceMode { Impulse }

// A body of mass 1 and no gravity: the frame loop moves it by its velocity while it is not kinematic.
public class Rigidbody : Component
{
    public bool isKinematic;
    public CollisionDetectionMode collisionDetectionMode;
    public Vector3 velocity;

    private void Awake() => Engine.Jobs.Add(() =>
    {
        if (!isKinematic)
            transform.position += velocity * Time.deltaTime;
        return !gameObject;
    });

    public void AddForce(Vector3 force, ForceMode mode) => velocity += force;
    public void Sleep() => velocity = Vector3.zero;
}

public class Camera : Component
{
    /// <summary>
    /// Returns the first object with a Camera, unlike Unity, which returns the enabled camera
    /// tagged MainCamera.
    /// </summary>
    public static Camera main => Engine.Objects.Select(go => go.GetComponent<Camera>()).FirstOrDefault(c => c != null);
}

public class AudioClip : Object { }

public class AudioSource : Component
{
    public AudioClip clip;
    public bool loop;
    public bool isPlaying { get; private set; }

    public void Play()
    {
        // isPlaying stays true until Stop, unlike Unity, where a clip that does not loop stops
        // playing at its end.
        isPlaying = true;
        Engine.Log(this, $"plays {clip?.name}{(loop ? " in a loop" : "")}");
    }

    public void Stop()
    {
        isPlaying = false;
        Engine.Log(this, $"stops {clip?.name}");
    }

    public void PlayOneShot(AudioClip clip) => Engine.Log(this, $"plays {clip?.name} once");
}

public class ParticleSystem : Component
{
    public bool isPlaying { get; private set; }

    public void Play()
    {
        isPlaying = true;
        Engine.Log(this, "particles on");
    }

    public void Stop()
    {
        isPlaying = false;
        Engine.Log(this, "particles off");
    }
}

public class TrailRenderer : Component
{
    private bool _emitting;

    public bool emitting
    {
        get => _emitting;
        set
        {
            _emitting = value;
            Engine.Log(this, value ? "trail on" : "trail off");
        }
    }
}

public class SerializeField : Attribute { }

public class HeaderAttribute : Attribute
{
    public HeaderAttribute(string header) { }
}

public class SpaceAttribute : Attribute { }
