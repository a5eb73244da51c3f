// Stand-in of the Unity engine (UnityEngine), not Unity itself: the members the scripts in src/
// call, and what the example needs to build a scene and run its frames. Nothing is rendered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using N = System.Numerics;

namespace UnityEngine;

// The engine's loop: the scene's objects, the running coroutines, and a frame.
public static class Engine
{
    public static readonly List<GameObject> Objects = new();
    internal static readonly List<IEnumerator> Coroutines = new();

    public static void Reset()
    {
        Objects.Clear();
        Coroutines.Clear();
        Time.time = 0;
    }

    // Start before a behaviour's first Update, Updates, then the coroutines started before this frame.
    public static void Frame(float step)
    {
        Time.deltaTime = step;
        Time.time += step;
        var waiting = Coroutines.ToList();
        var live = Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.Components).OfType<MonoBehaviour>().ToList();
        foreach (var b in live.Where(b => !b.startCalled))
        {
            b.startCalled = true;
            b.Call("Start");
        }
        foreach (var b in live)
            b.Call("Update");
        foreach (var c in waiting)
            if (!c.MoveNext())
                Coroutines.Remove(c);
    }
}

public class Object
{
    public string name;

    // Fields of the clone that point at the original's components point at the clone's.
    public static T Instantiate<T>(T original) where T : Object
    {
        var from = ((Component)(Object)original).gameObject;
        // The clone keeps the name and gets a fresh Transform at the origin with no children;
        // Unity appends (Clone) and copies the pose and the whole hierarchy.
        var to = new GameObject(from.name);
        var map = new Dictionary<Object, Object> { [from.transform] = to.transform };
        foreach (var c in from.Components.Skip(1))
        {
            var clone = (Component)c.MemberwiseClone();
            clone.gameObject = to;
            to.Components.Add(clone);
            map[c] = clone;
        }
        foreach (var c in to.Components)
            foreach (var f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (f.GetValue(c) is Object o && map.TryGetValue(o, out var mapped))
                    f.SetValue(c, mapped);
        to.Enable();
        return (T)map[original];
    }

    public static T FindObjectOfType<T>() where T : Object =>
        Engine.Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.Components).OfType<T>().FirstOrDefault();
}

public class GameObject : Object
{
    public readonly List<Component> Components = new();
    public Transform transform { get; }
    public bool activeSelf { get; private set; } = true;

    // A prefab is not in the scene: it gets no Start, OnEnable or Update.
    public GameObject(string name, bool prefab = false)
    {
        this.name = name;
        Components.Add(transform = new Transform { gameObject = this });
        if (!prefab)
            Engine.Objects.Add(this);
    }

    /// <summary>
    /// Ignores the parents' active state, which Unity's activeInHierarchy includes.
    /// </summary>
    public bool activeInHierarchy => activeSelf && Engine.Objects.Contains(this);

    public T AddComponent<T>() where T : Component, new()
    {
        var c = new T { gameObject = this };
        Components.Add(c);
        // Only OnEnable is sent; Awake, which Unity also sends here, is never called in this stub.
        if (activeInHierarchy)
            (c as MonoBehaviour)?.Call("OnEnable");
        return c;
    }

    /// <summary>
    /// Deactivating sends no OnDisable, unlike Unity.
    /// </summary>
    public void SetActive(bool value)
    {
        bool enabling = value && !activeSelf;
        activeSelf = value;
        if (enabling && activeInHierarchy)
            Enable();
    }

    internal void Enable()
    {
        foreach (var b in Components.OfType<MonoBehaviour>())
            b.Call("OnEnable");
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;

    public T GetComponent<T>() where T : class => gameObject.Components.OfType<T>().FirstOrDefault();

    public T GetComponentInChildren<T>() where T : class =>
        GetComponent<T>() ?? transform.children.Select(c => c.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);
}

public class MonoBehaviour : Component
{
    internal bool startCalled;

    internal void Call(string message) =>
        GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);

    /// <summary>
    /// Yielded values are ignored and the routine resumes every frame; Unity waits on yields such
    /// as WaitForSeconds.
    /// </summary>
    public void StartCoroutine(IEnumerator routine)
    {
        if (routine.MoveNext())
            Engine.Coroutines.Add(routine);
    }
}

public class Transform : Component
{
    public Transform parent { get; private set; }
    internal readonly List<Transform> children = new();
    public Vector3 localPosition;
    public Quaternion localRotation = Quaternion.identity;

    /// <summary>
    /// Keeps localPosition and never detaches from the old parent; Unity by default keeps the world
    /// position, and a null parent, which Unity allows, throws here.
    /// </summary>
    public void SetParent(Transform p)
    {
        parent = p;
        p.children.Add(this);
    }

    public Vector3 position
    {
        get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
        set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
    }

    public Quaternion rotation
    {
        get => parent == null ? localRotation : parent.rotation * localRotation;
        set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
    }

    public Vector3 forward => rotation * new Vector3(0, 0, 1);
    public Vector3 right => rotation * new Vector3(1, 0, 0);
}

public struct Vector2
{
    public float x, y;

    public Vector2(float x, float y) => (this.x, this.y) = (x, y);

    public static Vector2 zero => default;

    public static Vector2 MoveTowards(Vector2 current, Vector2 target, float maxDistanceDelta)
    {
        float dx = target.x - current.x, dy = target.y - current.y, d = MathF.Sqrt(dx * dx + dy * dy);
        return d <= maxDistanceDelta ? target : new Vector2(current.x + dx / d * maxDistanceDelta, current.y + dy / d * maxDistanceDelta);
    }
}

public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);

    public static implicit operator N.Vector3(Vector3 v) => new N.Vector3(v.x, v.y, v.z);
    public static implicit operator Vector3(N.Vector3 v) => new Vector3(v.X, v.Y, v.Z);

    public static Vector3 up => new Vector3(0, 1, 0);
    public static Vector3 down => new Vector3(0, -1, 0);
    public static Vector3 zero => default;
    public float sqrMagnitude => ((N.Vector3)this).LengthSquared();
    public float magnitude => MathF.Sqrt(sqrMagnitude);
    public Vector3 normalized => magnitude > 1e-5f ? this * (1 / magnitude) : zero;

    public static Vector3 operator +(Vector3 a, Vector3 b) => (N.Vector3)a + (N.Vector3)b;
    public static Vector3 operator -(Vector3 a, Vector3 b) => (N.Vector3)a - (N.Vector3)b;
    public static Vector3 operator -(Vector3 a) => -(N.Vector3)a;
    public static Vector3 operator *(Vector3 a, float d) => (N.Vector3)a * d;

    public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;

    public static Vector3 ProjectOnPlane(Vector3 vector, Vector3 planeNormal) =>
        vector - planeNormal * (N.Vector3.Dot(vector, planeNormal) / planeNormal.sqrMagnitude);

    public static Vector3 ClampMagnitude(Vector3 vector, float maxLength) =>
        vector.sqrMagnitude > maxLength * maxLength ? vector.normalized * maxLength : vector;

    public override string ToString() => $"({x:0.00}, {y:0.00}, {z:0.00})";
}

public struct Quaternion
{
    private N.Quaternion q;

    public static implicit operator Quaternion(N.Quaternion q) => new Quaternion { q = q };

    public static Quaternion identity => N.Quaternion.Identity;
    public static Quaternion Inverse(Quaternion a) => N.Quaternion.Inverse(a.q);
    public static Quaternion operator *(Quaternion a, Quaternion b) => a.q * b.q;
    public static Vector3 operator *(Quaternion a, Vector3 v) => N.Vector3.Transform(v, a.q);

    public static Quaternion LookRotation(Vector3 forward) => LookRotation(forward, Vector3.up);

    public static Quaternion LookRotation(Vector3 forward, Vector3 upwards) =>
        N.Quaternion.CreateFromRotationMatrix(N.Matrix4x4.CreateWorld(N.Vector3.Zero, -forward, upwards));

    public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta)
    {
        float angle = MathF.Acos(MathF.Min(MathF.Abs(N.Quaternion.Dot(from.q, to.q)), 1)) * 360 / MathF.PI;
        return angle == 0 ? to : N.Quaternion.Slerp(from.q, to.q, MathF.Min(1, maxDegreesDelta / angle));
    }
}

public static class Mathf
{
    public static float MoveTowards(float current, float target, float maxDelta) =>
        MathF.Abs(target - current) <= maxDelta ? target : current + MathF.Sign(target - current) * maxDelta;
}

public static class Random
{
    public static int Range(int min, int max) => System.Random.Shared.Next(min, max);
}

public static class Time
{
    public static float time, deltaTime;
}

public static class Input
{
    public static readonly Dictionary<string, float> Axes = new();
    public static bool anyKeyDown;

    /// <summary>
    /// An unknown axis gives 0 here; Unity throws.
    /// </summary>
    public static float GetAxisRaw(string axisName) => Axes.GetValueOrDefault(axisName);
}

public static class Debug
{
    // Draws nothing: there is no renderer here.
    public static void DrawLine(Vector3 start, Vector3 end)
    {
    }
}

public class Camera : Component
{
    /// <summary>
    /// Returns any active Camera; Unity needs the MainCamera tag.
    /// </summary>
    public static Camera main => FindObjectOfType<Camera>();
}

public class CharacterController : Component
{
    /// <summary>
    /// No gravity or collision here, unlike Unity's SimpleMove.
    /// </summary>
    public void SimpleMove(Vector3 speed) => transform.position += new Vector3(speed.x, 0, speed.z) * Time.deltaTime;
}

public class Animator : Component
{
    private readonly Dictionary<string, float> parameters = new();

    public void SetFloat(string name, float value) => parameters[name] = value;
    public void SetBool(string name, bool value) => parameters[name] = value ? 1 : 0;
    /// <summary>
    /// Stays set until changed; Unity resets a trigger once a transition uses it.
    /// </summary>
    public void SetTrigger(string name) => parameters[name] = 1;
    public float GetFloat(string name) => parameters.GetValueOrDefault(name);
    public bool GetBool(string name) => GetFloat(name) != 0;
}

// The stand-in of a speaker: each clip played is written to standard output.
public class AudioSource : Component
{
    public AudioClip clip;

    public void Play() => PlayOneShot(clip);
    public void PlayOneShot(AudioClip clip) => Console.WriteLine($"{Time.time:0.00}s {gameObject.name}: {clip.name}");
}

public class AudioClip : Object
{
}

public class Projector : Component
{
    public float fieldOfView, aspectRatio;
    public Material material;
}

public class Material : Object
{
    private readonly Dictionary<string, float> floats;

    public Material() => floats = new();
    public Material(Material source) => floats = new(source.floats);

    public void SetFloat(string name, float value) => floats[name] = value;
    public float GetFloat(string name) => floats.GetValueOrDefault(name);
}
