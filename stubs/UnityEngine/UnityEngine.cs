// A plain stand-in for the Unity engine, not the engine: only the members that src/ and the example
// call, with a small frame loop (Engine.Step) and box physics. Rotations stay at identity here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public enum KeyCode { LeftArrow, RightArrow }
public enum ScreenOrientation { LandscapeRight }

public struct Quaternion { }

public struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public static Vector3 right => new(1, 0, 0);
    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
}

public class Object
{
    internal GameObject go;
    public string name { get; set; }

    // An object counts as existing until Destroy takes effect at the end of the frame.
    public static implicit operator bool(Object o) => o is not null && !o.go.gone;

    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
    {
        GameObject o = original.go, copy = new GameObject(o.name + "(Clone)") { tag = o.tag, size = o.size };
        copy.transform.position = position;
        copy.transform.rotation = rotation;
        foreach (Component c in o.comps.Skip(1))
        {
            var n = (Component)c.MemberwiseClone();
            n.go = copy;
            if (n is MonoBehaviour m) m.started = false;
            copy.comps.Add(n);
        }
        return (T)(original == o ? copy : (Object)copy.comps[o.comps.IndexOf(original as Component)]);
    }

    public static void Destroy(Object o) => Engine.doomed.Add(o.go);
}

public class Component : Object
{
    public GameObject gameObject => go;
    public Transform transform => go.transform;
}

public class MonoBehaviour : Component { internal bool started; }

public class Transform : Component
{
    public Vector3 position;
    public Quaternion rotation;
    public void Translate(Vector3 v) => position += v;
    public Vector3 TransformDirection(Vector3 v) => v;
}

public class Rigidbody : Component { public Vector3 velocity; }

public class Collision { public GameObject gameObject; }

public class GameObject : Object
{
    public string tag = "Untagged";
    public bool activeSelf = true;
    // The box collider's size around the position; zero means no collider.
    public Vector3 size;
    public readonly Transform transform;
    internal readonly List<Component> comps = new();
    internal bool gone;

    // A prefab is kept out of the scene; Instantiate puts copies of it in.
    public GameObject(string name, bool prefab = false)
    {
        go = this;
        this.name = name;
        transform = AddComponent<Transform>();
        if (!prefab) Engine.scene.Add(this);
    }

    public T AddComponent<T>() where T : Component, new()
    {
        var c = new T { go = this };
        comps.Add(c);
        return c;
    }

    public T GetComponent<T>() => comps.OfType<T>().FirstOrDefault();
    public void SetActive(bool value) => activeSelf = value;
    public static GameObject Find(string name) => Engine.scene.FirstOrDefault(o => o.activeSelf && o.name == name);
    public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.scene.Where(o => o.activeSelf && o.tag == tag).ToArray();
}

public static class Time
{
    public static float time, timeScale = 1;
    public static float deltaTime => timeScale / 60f;
}

// Holds what the host set for this frame; buttons are down for one frame only.
public static class Input
{
    public static readonly HashSet<KeyCode> keys = new();
    public static readonly HashSet<string> buttons = new();
    public static Vector3 acceleration;
    public static bool GetKey(KeyCode key) => keys.Contains(key);
    public static bool GetButtonDown(string button) => buttons.Contains(button);
    public static bool GetMouseButtonDown(int button) => buttons.Contains("Mouse" + button);
}

public static class Random
{
    static readonly System.Random random = new System.Random();
    public static int Range(int min, int max) => random.Next(min, max);
}

public static class Screen { public static ScreenOrientation orientation; }
public static class QualitySettings { public static int antiAliasing; }
public class Camera { public static readonly Camera main = new(); public float aspect; }

public static class Application
{
    public static bool quitting;
    public static void Quit() => quitting = true;
}

public class WaitForSeconds
{
    internal readonly float until;
    public WaitForSeconds(float seconds) => until = Time.time + seconds;
}

// Kept as key=value lines in one file, the last line of a key winning; tests point PlayerPrefs.file elsewhere.
public static class PlayerPrefs
{
    public static string file = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");

    public static int GetInt(string key) => File.Exists(file)
        ? File.ReadLines(file).Where(l => l.StartsWith(key + "=")).Select(l => int.Parse(l[(key.Length + 1)..])).LastOrDefault()
        : 0;

    public static void SetInt(string key, int value) => File.AppendAllText(file, key + "=" + value + "\n");
}

public static class Engine
{
    public static readonly List<GameObject> scene = new();
    internal static readonly List<GameObject> doomed = new();
    internal static string loading;
    static readonly List<(MonoBehaviour owner, IEnumerator routine, float until)> routines = new();
    static HashSet<(GameObject, GameObject)> contacts = new();

    static object Call(Component c, string method, params object[] args) =>
        c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(c, args);

    static void Resume(MonoBehaviour owner, IEnumerator routine)
    {
        if (routine.MoveNext()) routines.Add((owner, routine, (routine.Current as WaitForSeconds)?.until ?? Time.time));
    }

    // One frame: physics, then Start (once) and Update of every active object, then coroutines;
    // destroyed objects and a scene load take effect at the end.
    public static void Step()
    {
        Time.time += Time.deltaTime;
        Physics();
        foreach (GameObject o in scene.ToArray())
            foreach (MonoBehaviour m in o.comps.OfType<MonoBehaviour>().ToArray())
            {
                if (!o.activeSelf || o.gone) continue;
                if (!m.started)
                {
                    m.started = true;
                    if (Call(m, "Start") is IEnumerator routine) Resume(m, routine);
                }
                Call(m, "Update");
            }
        foreach (var r in routines.ToArray())
            if (r.owner && Time.time >= r.until) { routines.Remove(r); Resume(r.owner, r.routine); }
        if (loading != null) { doomed.AddRange(scene); routines.Clear(); }
        foreach (GameObject o in doomed) { o.gone = true; scene.Remove(o); }
        doomed.Clear();
        Input.buttons.Clear();
        if (loading == null) return;
        string name = loading;
        loading = null;
        SceneManagement.SceneManager.builders[name]();
    }

    // Bodies move by their velocity; a new contact of two boxes, one at least with a Rigidbody, is
    // sent to both, and a body meeting a box without one bounces back along the axis it came in on.
    static void Physics()
    {
        GameObject[] live = scene.Where(o => o.activeSelf).ToArray();
        Rigidbody[] bodies = live.Select(o => o.GetComponent<Rigidbody>()).ToArray();
        for (int i = 0; i < live.Length; i++)
            if (bodies[i]) live[i].transform.position += bodies[i].velocity * Time.deltaTime;
        var now = new HashSet<(GameObject, GameObject)>();
        for (int i = 0; i < live.Length; i++)
            for (int j = i + 1; j < live.Length; j++)
            {
                GameObject a = live[i], b = live[j];
                Rigidbody ra = bodies[i], rb = bodies[j];
                Vector3 d = a.transform.position - b.transform.position;
                float ox = (a.size.x + b.size.x) / 2 - Math.Abs(d.x), oy = (a.size.y + b.size.y) / 2 - Math.Abs(d.y);
                if (a.size.x == 0 || b.size.x == 0 || !(ra || rb) || ox <= 0 || oy <= 0) continue;
                now.Add((a, b));
                if (contacts.Contains((a, b))) continue;
                if (!rb) Bounce(ra, d, ox < oy);
                if (!ra) Bounce(rb, d * -1, ox < oy);
                foreach (var (self, other) in new[] { (a, b), (b, a) })
                    foreach (MonoBehaviour m in self.comps.OfType<MonoBehaviour>().ToArray())
                        Call(m, "OnCollisionEnter", new Collision { gameObject = other });
            }
        contacts = now;
    }

    // away is the direction from the wall to the body.
    static void Bounce(Rigidbody body, Vector3 away, bool alongX)
    {
        Vector3 v = body.velocity;
        if (alongX) v.x = away.x < 0 ? -Math.Abs(v.x) : Math.Abs(v.x);
        else v.y = away.y < 0 ? -Math.Abs(v.y) : Math.Abs(v.y);
        body.velocity = v;
    }
}
