// Stand-in for the Unity engine (not rebuilt): the members that the scripts and the host call, and a frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    public string name;

    /// <summary>
    /// Unlike Unity, the clone keeps the same name without "(Clone)", gets Awake only on the next
    /// Frame rather than during this call, and shares List fields with the original.
    /// </summary>
    public static GameObject Instantiate(GameObject original)
    {
        var map = new Dictionary<Object, Object>();
        GameObject copy = Copy(original, null, map);
        foreach (Component c in map.Values.OfType<Component>())
            for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(c);
                    if (v is Array a)
                    {
                        a = (Array)a.Clone();
                        for (int i = 0; i < a.Length; i++)
                            if (a.GetValue(i) is Object e && map.ContainsKey(e)) a.SetValue(map[e], i);
                        f.SetValue(c, a);
                    }
                    else if (v is Object o && map.ContainsKey(o)) f.SetValue(c, map[o]);
                }
        return copy;
    }

    static GameObject Copy(GameObject g, Transform parent, Dictionary<Object, Object> map)
    {
        var c = new GameObject(g.name) { tag = g.tag, active = g.active };
        c.transform.SetParent(parent);
        c.transform.localPosition = g.transform.localPosition;
        c.transform.localRotation = g.transform.localRotation;
        map[g] = c;
        map[g.transform] = c.transform;
        foreach (Component k in g.components.Skip(1))
        {
            var n = (Component)k.MemberwiseClone();
            n.gameObject = c;
            if (n is Behaviour b) b.awoke = b.started = false;
            c.components.Add(n);
            map[k] = n;
        }
        foreach (Transform t in g.transform.children) Copy(t.gameObject, c.transform, map);
        return c;
    }

    public static void Destroy(Object obj)
    {
        // Only a GameObject is removed here; a component passed in stays, while Unity removes it.
        if (obj is GameObject g) Engine.dead.Add(g);
    }
}

public class GameObject : Object
{
    public string tag = "Untagged";
    internal bool active = true;
    internal List<Component> components = new List<Component>();

    public GameObject(string name)
    {
        this.name = name;
        AddComponent<Transform>();
        Engine.roots.Add(this);
    }

    public Transform transform => (Transform)components[0];
    public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
    public void SetActive(bool value) => active = value;
    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    public T AddComponent<T>() where T : Component, new()
    {
        var c = new T { gameObject = this };
        components.Add(c);
        return c;
    }

    /// <summary>
    /// A tag that is not defined gives an empty array here, unlike Unity, which throws.
    /// </summary>
    public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.Scene().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public string tag => gameObject.tag;
    public T GetComponent<T>() => gameObject.GetComponent<T>();
}

public class Behaviour : Component
{
    public bool enabled = true;
    internal bool awoke, started;
}

public class MonoBehaviour : Behaviour
{
    public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName, Engine.time + time));

    /// <summary>
    /// Any yielded value waits exactly one frame here, and the routine keeps running after its
    /// object is destroyed or deactivated, unlike Unity.
    /// </summary>
    public void StartCoroutine(IEnumerator routine)
    {
        if (routine.MoveNext()) Engine.routines.Add(routine);
    }

    public static T FindObjectOfType<T>() => Engine.Live<T>().FirstOrDefault();
}

/// <summary>
/// No scale is kept, so position and rotation combine only the parents' positions and rotations;
/// Unity also applies scale.
/// </summary>
public class Transform : Component
{
    public Vector3 localPosition;
    Quaternion local = Quaternion.identity;
    internal List<Transform> children = new List<Transform>();
    public Transform parent { get; private set; }

    public Quaternion localRotation { get => local; set => local = value.Normalized(); }

    public Vector3 position
    {
        get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
        set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
    }

    public Quaternion rotation
    {
        get => parent == null ? local : parent.rotation * local;
        set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value.Normalized();
    }

    public Vector3 eulerAngles { set => rotation = Quaternion.Euler(value.x, value.y, value.z); }
    public Vector3 localEulerAngles { set => localRotation = Quaternion.Euler(value.x, value.y, value.z); }
    public void Translate(float x, float y, float z) => position += rotation * new Vector3(x, y, z);

    public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
    {
        this.position = position;
        this.rotation = rotation;
    }

    public void SetParent(Transform p)
    {
        Vector3 v = position;
        Quaternion q = rotation;
        Detach();
        parent = p;
        if (p == null) Engine.roots.Add(gameObject); else p.children.Add(this);
        SetPositionAndRotation(v, q);
    }

    internal void Detach()
    {
        if (parent == null) Engine.roots.Remove(gameObject); else parent.children.Remove(this);
    }

    public void RotateAround(Vector3 point, Vector3 axis, float angle)
    {
        Quaternion q = Quaternion.AngleAxis(angle, axis);
        SetPositionAndRotation(point + q * (position - point), q * rotation);
    }
}

public struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
}

public struct Quaternion
{
    public float x, y, z, w;
    public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
    public static Quaternion identity => new Quaternion(0, 0, 0, 1);
    public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

    // A zero quaternion counts as no rotation.
    internal Quaternion Normalized()
    {
        float m = MathF.Sqrt(x * x + y * y + z * z + w * w);
        return m < 1e-6f ? identity : new Quaternion(x / m, y / m, z / m, w / m);
    }

    public static Quaternion AngleAxis(float angle, Vector3 axis)
    {
        float h = angle * MathF.PI / 360, s = MathF.Sin(h);
        return new Quaternion(axis.x * s, axis.y * s, axis.z * s, MathF.Cos(h));
    }

    public static Quaternion Euler(float x, float y, float z) =>
        AngleAxis(y, new Vector3(0, 1, 0)) * AngleAxis(x, new Vector3(1, 0, 0)) * AngleAxis(z, new Vector3(0, 0, 1));

    /// <summary>
    /// t is not clamped here, while Unity's Quaternion.Lerp clamps it to 0..1.
    /// </summary>
    public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
    {
        float s = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w < 0 ? -1 : 1;
        return new Quaternion(a.x + (s * b.x - a.x) * t, a.y + (s * b.y - a.y) * t, a.z + (s * b.z - a.z) * t, a.w + (s * b.w - a.w) * t).Normalized();
    }

    public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
        a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
        a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
        a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
        a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

    public static Vector3 operator *(Quaternion q, Vector3 v)
    {
        Quaternion r = q * new Quaternion(v.x, v.y, v.z, 0) * Inverse(q);
        return new Vector3(r.x, r.y, r.z);
    }
}

public struct Color
{
    public float r, g, b, a;
    public Color(float r, float g, float b) { this.r = r; this.g = g; this.b = b; a = 1; }
}

public static class Mathf
{
    public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);
    public static float Abs(float f) => Math.Abs(f);
    public static float Ceil(float f) => MathF.Ceiling(f);
    public static int Min(int a, int b) => Math.Min(a, b);
}

public static class Random
{
    static System.Random random = new System.Random();
    /// <summary>
    /// max is never returned here, while Unity's float Range can return it.
    /// </summary>
    public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
}

public static class Time
{
    /// <summary>
    /// Fixed at 0.02 for every frame and callback; in Update, Unity gives the measured frame time.
    /// </summary>
    public static float deltaTime => 0.02f;
}

public static class Screen
{
    public static int width = 1080;
}

public static class Input
{
    public static Vector3 mousePosition;
    public static bool mouseButton;
    public static bool GetMouseButton(int button) => mouseButton;
}

public static class PlayerPrefs
{
    /// <summary>
    /// Kept only in memory and lost when the process ends, unlike Unity, which saves the values to
    /// disk.
    /// </summary>
    static Dictionary<string, object> prefs = new Dictionary<string, object>();
    public static int GetInt(string key, int defaultValue = 0) => prefs.TryGetValue(key, out object v) ? (int)v : defaultValue;
    public static void SetInt(string key, int value) => prefs[key] = value;
    public static string GetString(string key) => prefs.TryGetValue(key, out object v) ? (string)v : "";
    public static void SetString(string key, string value) => prefs[key] = value;
    public static void DeleteAll() => prefs.Clear();
}

public class Material : Object
{
    public Color color;
}

public class Renderer : Component
{
    public Material material;
}

public class TrailRenderer : Component
{
    public Color startColor;
}

// A sphere round the object's position.
public class Collider : Behaviour
{
    /// <summary>
    /// Triggers here need neither a Rigidbody nor a trigger flag: any two live colliders closer
    /// than their summed radii touch.
    /// </summary>
    public float radius = 0.5f;
}

public class AudioClip : Object
{
}

public class AudioSource : Behaviour
{
    public AudioClip clip;
    public float pitch = 1;
    bool played;
    /// <summary>
    /// Plays no sound, and isPlaying stays true until the source is disabled, while in Unity it
    /// turns false when the clip ends.
    /// </summary>
    public void Play() => played = true;
    public bool isPlaying => played && enabled;
}

public class AnimationClip : Object
{
    public float length;
    public List<(float time, string methodName)> events = new List<(float, string)>();
}

public class Animation : Behaviour
{
    public AnimationClip clip;
    public List<AnimationClip> clips = new List<AnimationClip>();
    internal AnimationClip playing;
    internal float time;
    public AnimationClip GetClip(string name) => clips.Find(c => c.name == name);

    public void Play()
    {
        playing = clip;
        time = 0;
    }
}

public static class Engine
{
    internal static List<GameObject> roots = new List<GameObject>(), dead = new List<GameObject>();
    internal static List<(MonoBehaviour script, string methodName, float time)> invokes = new List<(MonoBehaviour, string, float)>();
    internal static List<IEnumerator> routines = new List<IEnumerator>();
    internal static float time;
    static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

    public static void Clear()
    {
        roots.Clear();
        dead.Clear();
        invokes.Clear();
        routines.Clear();
        touching.Clear();
    }

    internal static List<GameObject> Scene() => roots.SelectMany(All).ToList();
    static IEnumerable<GameObject> All(GameObject g) => g.transform.children.SelectMany(t => All(t.gameObject)).Prepend(g);
    internal static List<T> Live<T>() => Scene().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).Where(c => !(c is Behaviour b) || b.enabled).ToList();

    static void Call(MonoBehaviour script, string methodName, params object[] args) =>
        script.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            ?.Invoke(script, BindingFlags.DoNotWrapExceptions, null, args, null);

    static void Send(GameObject g, string methodName, params object[] args)
    {
        foreach (MonoBehaviour script in g.components.OfType<MonoBehaviour>().ToList()) Call(script, methodName, args);
    }

    public static void Frame()
    {
        // Unlike Unity, disabled scripts get no Awake, and FixedUpdate runs once per frame after
        // Update rather than before it.
        List<MonoBehaviour> scripts = Live<MonoBehaviour>();
        foreach (MonoBehaviour s in scripts.Where(s => !s.awoke)) { s.awoke = true; Call(s, "Awake"); }
        foreach (MonoBehaviour s in scripts.Where(s => !s.started)) { s.started = true; Call(s, "Start"); }
        foreach (MonoBehaviour s in Live<MonoBehaviour>().Where(s => s.started)) Call(s, "Update");
        foreach (MonoBehaviour s in Live<MonoBehaviour>().Where(s => s.started)) Call(s, "FixedUpdate");

        // A trigger enters once on overlap, sent to both objects and their parents.
        List<Collider> colliders = Live<Collider>();
        var now = new HashSet<(Collider, Collider)>();
        for (int i = 0; i < colliders.Count; i++)
            for (int j = i + 1; j < colliders.Count; j++)
            {
                Collider a = colliders[i], b = colliders[j];
                if ((a.transform.position - b.transform.position).magnitude >= a.radius + b.radius) continue;
                now.Add((a, b));
                if (touching.Contains((a, b))) continue;
                // OnTriggerEnter goes to every ancestor here, and no OnTriggerStay or
                // OnTriggerExit is sent, unlike Unity.
                for (Transform t = a.transform; t != null; t = t.parent) Send(t.gameObject, "OnTriggerEnter", b);
                for (Transform t = b.transform; t != null; t = t.parent) Send(t.gameObject, "OnTriggerEnter", a);
            }
        touching = now;

        // Animation events call their method on the scripts of the animated object.
        foreach (Animation a in Live<Animation>().Where(a => a.playing != null))
        {
            float from = a.time;
            a.time += Time.deltaTime;
            foreach (var e in a.playing.events.Where(e => from < e.time && e.time <= a.time)) Send(a.gameObject, e.methodName);
            if (a.time >= a.playing.length) a.playing = null;
        }

        foreach (var i in invokes.Where(i => i.time <= time).ToList())
        {
            invokes.Remove(i);
            Call(i.script, i.methodName);
        }
        foreach (IEnumerator r in routines.ToList())
            if (!r.MoveNext()) routines.Remove(r);
        foreach (GameObject g in dead) g.transform.Detach();
        dead.Clear();
        time += Time.deltaTime;
    }
}
