// Stands in for the Unity engine: only what the game's scripts call, with no rendering or physics.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public struct Vector3 {
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public static Vector3 up => new Vector3(0, 1, 0);
    public static Vector3 forward => new Vector3(0, 0, 1);
    public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => a + b * -1;
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);
    public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
    public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
}

public struct Quaternion {
    public static Quaternion identity => default;
}

public class HeaderAttribute : Attribute {
    public HeaderAttribute(string header) { }
}

public class SerializeField : Attribute { }

public static class Mathf {
    public static float Sin(float f) => MathF.Sin(f);
    public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
    public static int Max(int a, int b) => Math.Max(a, b);
}

public static class Time {
    public static float time, deltaTime, timeScale = 1;
}

public static class Input {
    public static Dictionary<string, float> axes = new();
    public static float GetAxis(string axisName) => axes.GetValueOrDefault(axisName);
}

public static class Debug {
    public static void Log(object message) => Console.WriteLine(message);
    public static void LogWarning(object message) => Console.WriteLine(message);
    public static void LogError(object message) => Console.WriteLine(message);
}

public static class Application {
    public static bool quitRequested;
    /// <summary>
    /// Only sets a flag that the host's loop and the tests read; Unity closes the player instead.
    /// </summary>
    public static void Quit() => quitRequested = true;
}

public static class PlayerPrefs {
    const string path = "PlayerPrefs.txt";
    static Dictionary<string, int> values = File.Exists(path)
        ? File.ReadAllLines(path).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1])) : new();
    public static int GetInt(string key, int defaultValue = 0) => values.GetValueOrDefault(key, defaultValue);
    public static void SetInt(string key, int value) => values[key] = value;
    public static void Save() => File.WriteAllLines(path, values.Select(p => $"{p.Key}={p.Value}"));
}

public class Object {
    public string name;
    internal bool dead;
    internal virtual bool gone => dead;

    // As in the engine, a destroyed object equals null.
    public static bool operator ==(Object a, Object b) => a is null || a.gone ? b is null || b.gone : ReferenceEquals(a, b);
    public static bool operator !=(Object a, Object b) => !(a == b);

    /// <summary>
    /// Only GameObjects can be destroyed here, as any other Object fails the cast; Unity also
    /// destroys single components.
    /// </summary>
    public static void Destroy(Object obj) => Engine.doomed.Add((GameObject)obj);
    public static void DontDestroyOnLoad(Object target) => ((GameObject)target).kept = true;

    /// <summary>
    /// Unlike Unity, the copy is always active whatever the original's state, ignores the rotation
    /// and gets no children. Its scripts get Awake only at the next Frame rather than at once.
    /// </summary>
    public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) {
        var copy = new GameObject(original.name + "(Clone)") { tag = original.tag };
        copy.transform.position = position;
        foreach (var c in original.components) {
            var k = (Component)c.MemberwiseClone();
            k.gameObject = copy;
            copy.components.Add(k);
        }
        return copy;
    }
}

public class GameObject : Object {
    public string tag = "Untagged";
    public bool activeSelf { get; private set; } = true;
    public Transform transform { get; }
    internal bool kept;
    internal List<Component> components = new();

    public GameObject(string name) {
        this.name = name;
        transform = new Transform { gameObject = this };
        Engine.objects.Add(this);
    }

    public bool CompareTag(string t) => tag == t;
    public void SetActive(bool value) => activeSelf = value;
    /// <summary>
    /// The Transform is not in the component list, so GetComponent&lt;Transform&gt;() gives null
    /// here, unlike Unity.
    /// </summary>
    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    public bool TryGetComponent<T>(out T component) => (component = GetComponent<T>()) != null;

    public T AddComponent<T>() where T : Component, new() {
        var c = new T { gameObject = this };
        components.Add(c);
        return c;
    }
}

public class Component : Object {
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    internal override bool gone => gameObject.gone;
    public T GetComponent<T>() => gameObject.GetComponent<T>();
}

public class Transform : Component {
    public Vector3 position, forward = Vector3.forward;
    Vector3 up = Vector3.up;
    List<Transform> children = new();

    public Transform GetChild(int index) => children[index];
    /// <summary>
    /// Only records the child: unlike Unity, a child neither moves with its parent nor is hidden by
    /// it, and an old parent keeps it.
    /// </summary>
    public void SetParent(Transform parent) => parent.children.Add(this);

    // About the object's own axes, y, then x, then z: +y turns +z toward +x.
    public void Rotate(Vector3 eulers) {
        Spin(up, eulers.y);
        Spin(Vector3.Cross(up, forward), eulers.x);
        Spin(forward, eulers.z);
    }

    void Spin(Vector3 axis, float degrees) {
        float r = degrees * MathF.PI / 180, c = MathF.Cos(r), s = MathF.Sin(r);
        Vector3 Turn(Vector3 v) => v * c + Vector3.Cross(axis, v) * s + axis * ((axis.x * v.x + axis.y * v.y + axis.z * v.z) * (1 - c));
        forward = Turn(forward);
        up = Turn(up);
    }

    public void LookAt(Vector3 worldPosition) {
        var d = worldPosition - position;
        if (d.magnitude == 0) return;
        forward = d * (1 / d.magnitude);
        var right = Vector3.Cross(Vector3.up, forward);
        if (right.magnitude > 0) up = Vector3.Cross(forward, right * (1 / right.magnitude));
    }
}

public class Behaviour : Component {
    public bool enabled = true;
}

public class Collider : Behaviour {
    public bool isTrigger;
}

public class BoxCollider : Collider { }

public class Collision {
    public GameObject gameObject;
    public Transform transform => gameObject.transform;
}

public class AudioClip : Object { }

public class AudioSource : Behaviour {
    public void PlayOneShot(AudioClip clip) => Console.WriteLine("sound: " + clip.name);
}

public class WaitForSeconds {
    internal float seconds;
    public WaitForSeconds(float seconds) => this.seconds = seconds;
}

public class MonoBehaviour : Behaviour {
    public void Invoke(string methodName, float time) => Engine.Later(this, time, () => { Send(methodName); return -1; });

    public void InvokeRepeating(string methodName, float time, float repeatRate) =>
        Engine.Later(this, time, () => { Send(methodName); return repeatRate; });

    // Runs at once up to the first yield, then resumes after each WaitForSeconds, else next frame.
    public void StartCoroutine(IEnumerator routine) {
        Func<float> step = () => routine.MoveNext() ? (routine.Current as WaitForSeconds)?.seconds ?? 0 : -1;
        Engine.Later(this, step(), step);
    }

    // An exception is logged and the frame goes on.
    internal void Send(string message, params object[] args) {
        try {
            GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, args);
        } catch (TargetInvocationException e) {
            Console.WriteLine(e.InnerException);
        }
    }
}

// The host registers BuildScene(i), sets Input.axes and calls Frame(real seconds) once a frame.
public static class Engine {
    public static Action<int> BuildScene;
    internal static List<GameObject> objects = new(), doomed = new();
    internal static int scene, load = -1;
    static List<(MonoBehaviour b, float at, Func<float> step)> timers = new();
    static HashSet<MonoBehaviour> awoken = new(), started = new();
    static HashSet<(Collider, Collider)> touching = new();

    internal static void Later(MonoBehaviour b, float delay, Func<float> step) {
        if (delay >= 0) timers.Add((b, Time.time + delay, step));
    }

    static List<T> Live<T>() where T : Behaviour =>
        objects.Where(o => o.activeSelf).SelectMany(o => o.components.OfType<T>()).Where(b => b.enabled).ToList();

    static void Wake() {
        foreach (var b in Live<MonoBehaviour>()) if (awoken.Add(b)) b.Send("Awake");
        foreach (var b in Live<MonoBehaviour>()) if (started.Add(b)) b.Send("Start");
    }

    static void Touch(Collider a, Collider b) {
        bool t = a.isTrigger || b.isTrigger;
        foreach (var m in a.gameObject.components.OfType<MonoBehaviour>().ToList())
            m.Send(t ? "OnTriggerEnter" : "OnCollisionEnter", t ? b : new Collision { gameObject = b.gameObject });
    }

    public static void Frame(float seconds) {
        Time.deltaTime = seconds * Time.timeScale;
        Time.time += Time.deltaTime;
        Wake();
        foreach (var b in Live<MonoBehaviour>()) b.Send("Update");
        foreach (var t in timers.Where(t => t.at <= Time.time).ToList()) {
            timers.Remove(t);
            Later(t.b, t.step(), t.step);
        }
        foreach (var b in Live<MonoBehaviour>()) b.Send("LateUpdate");

        // Colliders within 1 unit start touching once, until they part.
        var cs = Live<Collider>();
        var now = new HashSet<(Collider, Collider)>();
        for (int i = 0; i < cs.Count; i++) {
            for (int j = i + 1; j < cs.Count; j++) {
                Collider a = cs[i], b = cs[j];
                // Contact here is just centers within 1 unit, whatever the collider size, and
                // needs no Rigidbody. Unity's physics uses shapes and needs a Rigidbody on either
                // object, and its events come before Update rather than after LateUpdate.
                if ((a.transform.position - b.transform.position).magnitude > 1 || !now.Add((a, b)) || touching.Contains((a, b))) continue;
                Touch(a, b);
                Touch(b, a);
            }
        }
        touching = now;

        foreach (var o in doomed.Concat(objects.Where(o => load >= 0 && !o.kept)).ToList()) {
            o.dead = true;
            objects.Remove(o);
        }
        doomed.Clear();
        timers.RemoveAll(t => t.b.gone);
        if (load >= 0) {
            scene = load;
            load = -1;
            BuildScene(scene);
            Wake();
        }
    }
}
