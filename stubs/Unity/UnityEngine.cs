// Stand-in for the Unity engine (UnityEngine): a plain scene, frame loop and services that let the game's scripts run here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine {

public record struct Vector3(float x, float y, float z) {
    public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
    public override string ToString() => FormattableString.Invariant($"({x}, {y}, {z})");
}
public record struct Color(float r, float g, float b, float a);
public record struct Rect(float x, float y, float width, float height);
public struct Resolution { public int width, height; }
public enum KeyCode { Escape }
public enum PlayMode { StopAll }
public enum AnisotropicFiltering { Disable, Enable }
public enum BlendWeights { OneBone, TwoBones }

/// <summary>The host's side of the engine: the scene, the frame loop, coroutines, invokes and per-frame steps.</summary>
public static class Engine {
    public static readonly List<GameObject> scene = new();
    public static Action<string> loader;
    public static bool quit;
    public static double time;
    static int frame;
    class Routine { public IEnumerator e; public double at; public int frame; }
    class Invoke { public MonoBehaviour owner; public string method; public double at; public float rate; }
    static readonly List<Routine> routines = new();
    static readonly List<Invoke> invokes = new();
    static readonly List<Func<bool>> steps = new();
    static readonly Dictionary<(Type, string, int), MethodInfo> methods = new();

    /// <summary>A fresh world: no scene, engine time 0, PlayerPrefs read again from their file.</summary>
    public static void Reset() {
        Clear();
        quit = false; time = frame = 0;
        PlayerPrefs.prefs = null;
        Input.joystickNames = new string[0];
        OuyaSDK.Reset();
    }

    internal static void Clear() {
        scene.Clear(); routines.Clear(); invokes.Clear(); steps.Clear(); Input.released.Clear();
        UICamera.selectedObject = null;
    }

    /// <summary>A script's message of that name and number of parameters (public or not), or null.</summary>
    public static MethodInfo Message(Type type, string name, int parameters) {
        var key = (type, name, parameters);
        if (!methods.TryGetValue(key, out var m))
            methods[key] = m = type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == parameters);
        return m;
    }

    /// <summary>Calls a script's message by name; a coroutine it returns is started.</summary>
    public static void Call(MonoBehaviour b, string name, params object[] args) {
        // Messages here also reach scripts on inactive objects, as long as the object is in
        // Engine.scene. An exception thrown by a message propagates to the caller, whereas Unity
        // logs it and goes on.
        if (!scene.Contains(b.gameObject)) return;
        if (Message(b.GetType(), name, args.Length)?.Invoke(b, BindingFlags.DoNotWrapExceptions, null, args, null) is IEnumerator e)
            b.StartCoroutine(e);
    }

    internal static void Broadcast(string name) {
        foreach (var b in scene.ToList().SelectMany(o => o.GetComponents<MonoBehaviour>())) Call(b, name);
    }

    internal static void Start(IEnumerator e) {
        var r = new Routine { e = e };
        routines.Add(r);
        Step(r);
    }

    static void Step(Routine r) {
        if (!r.e.MoveNext()) { routines.Remove(r); return; }
        r.frame = frame;
        // Yielding a WaitForSeconds sets the resume time. Any other value, null included, resumes
        // in the next frame, because Frame skips routines that were stepped in the same frame.
        r.at = time + ((r.e.Current as WaitForSeconds)?.seconds ?? 0);
    }

    internal static void Repeat(MonoBehaviour owner, string method, float delay, float rate) =>
        invokes.Add(new Invoke { owner = owner, method = method, at = time + delay, rate = rate });

    internal static void Cancel(MonoBehaviour owner, string method) => invokes.RemoveAll(i => i.owner == owner && i.method == method);

    internal static void Every(Func<bool> step) => steps.Add(step);

    /// <summary>One frame: Start, FixedUpdate and Update on active objects, then invokes, coroutines and steps.</summary>
    public static void Frame() {
        frame++;
        // Engine time is the frame count times a fixed 0.02 s, so frame 50 is at 1 s.
        time = frame * (double)Time.deltaTime;
        // Only activeSelf is checked, so a script under an inactive parent still runs, unlike in
        // Unity.
        var live = scene.Where(o => o.activeSelf).SelectMany(o => o.GetComponents<MonoBehaviour>()).ToList();
        foreach (var b in live.Where(b => !b.started)) { b.started = true; Call(b, "Start"); }
        // FixedUpdate runs exactly once per frame here, while Unity may run it zero or several
        // times.
        foreach (var b in live) Call(b, "FixedUpdate");
        foreach (var b in live) Call(b, "Update");
        Input.released.Clear();
        foreach (var i in invokes.ToList())
            while (invokes.Contains(i) && i.at <= time + 1e-6) { i.at += i.rate; Call(i.owner, i.method); }
        foreach (var r in routines.ToList())
            if (routines.Contains(r) && r.frame < frame && r.at <= time + 1e-6) Step(r);
        foreach (var s in steps.ToList()) if (!s()) steps.Remove(s);
    }
}

public class Component {
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public Renderer renderer => gameObject.renderer;
    public Animation animation => gameObject.GetComponent<Animation>();
    public Component GetComponent(Type type) => gameObject.GetComponent(type);
}

public class MonoBehaviour : Component {
    internal bool started;
    public void StartCoroutine(IEnumerator routine) => Engine.Start(routine);
    public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.Repeat(this, methodName, time, repeatRate);
    public void CancelInvoke(string methodName) => Engine.Cancel(this, methodName);
}

public class GameObject {
    public string name;
    public bool activeSelf { get; private set; } = true;
    public Transform transform { get; }
    readonly List<Component> components = new();

    public GameObject(string name) {
        this.name = name;
        transform = AddComponent<Transform>();
        Engine.scene.Add(this);
    }
    /// <summary>
    /// Unlike Unity's Find, this also returns inactive objects and takes no paths. The first match
    /// in creation order wins.
    /// </summary>
    public static GameObject Find(string name) => Engine.scene.FirstOrDefault(o => o.name == name);
    public void SetActive(bool value) => activeSelf = value;
    public Renderer renderer => GetComponent<Renderer>();
    public AudioSource audio => GetComponent<AudioSource>();
    public Camera camera => GetComponent<Camera>();
    public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
    public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));
    public IEnumerable<T> GetComponents<T>() where T : Component => components.OfType<T>().ToList();
    public T AddComponent<T>() where T : Component, new() {
        // Awake is not called here on AddComponent, although Unity calls it for an active object.
        // Only LoadLevel broadcasts Awake.
        var c = new T { gameObject = this };
        components.Add(c);
        return c;
    }
    public void SendMessage(string methodName, params object[] args) {
        foreach (var b in GetComponents<MonoBehaviour>()) Engine.Call(b, methodName, args);
    }
}

public class Transform : Component {
    public Transform parent;
    public Vector3 localPosition { get; set; }
    public Vector3 localScale { get; set; } = new(1, 1, 1);
    public Vector3 position {
        // Parent rotation and scale are ignored, so the world position is only the sum of
        // positions up the parent chain.
        get => parent == null ? localPosition : parent.position + localPosition;
        set => localPosition = parent == null ? value : value - parent.position;
    }
    public Transform Find(string name) => Engine.scene.FirstOrDefault(o => o.transform.parent == this && o.name == name)?.transform;
}

public class Material { public Color color; }
public class Renderer : Component { public bool enabled = true; public Material sharedMaterial = new(); }
public class Camera : Component { public Rect rect = new(0, 0, 1, 1); }
public class TextMesh : Component { public string text = ""; }
public class Collider : Component { }
public class AudioSource : Component {
    public bool isPlaying { get; private set; }
    public void Play() => isPlaying = true;
    public void Stop() => isPlaying = false;
}
public class ParticleSystem : Component {
    public bool isPlaying { get; private set; }
    public void Play() => isPlaying = true;
}

public class ControllerColliderHit { public Vector3 normal; }

/// <summary>Moves over flat ground at y = 0: reaching it stops there and reports the hit.</summary>
public class CharacterController : Component {
    public bool isGrounded { get; private set; }
    /// <summary>
    /// No other colliders exist here. The only ground is the plane y = 0.
    /// </summary>
    public void Move(Vector3 motion) {
        var p = transform.position + motion;
        isGrounded = p.y <= 0;
        if (isGrounded) p.y = 0;
        transform.position = p;
        if (isGrounded) gameObject.SendMessage("OnControllerColliderHit", new ControllerColliderHit { normal = new Vector3(0, 1, 0) });
    }
}

public class AnimationState { public float weight; internal float target, rate; internal bool fading; }

/// <summary>A weight per clip, moved towards its target over engine time.</summary>
public class Animation : Component {
    readonly Dictionary<string, AnimationState> states = new();
    public AnimationState this[string clip] => states.TryGetValue(clip, out var s) ? s : states[clip] = new AnimationState();

    public void Play(string clip, PlayMode mode) {
        foreach (var s in states.Values) s.weight = s.target = 0;
        this[clip].weight = this[clip].target = 1;
    }
    public void CrossFade(string clip, float fadeLength) {
        foreach (var other in states.Keys.ToList()) Blend(other, 0, fadeLength);
        Blend(clip, 1, fadeLength);
    }
    public void Blend(string clip, float targetWeight, float fadeLength) {
        var s = this[clip];
        s.target = targetWeight;
        if (s.weight == targetWeight) return;
        s.rate = Math.Abs(targetWeight - s.weight) / fadeLength;
        if (s.fading) return;
        s.fading = true;
        Engine.Every(() => {
            var d = s.rate * Time.deltaTime;
            s.weight = s.weight < s.target ? Math.Min(s.target, s.weight + d) : Math.Max(s.target, s.weight - d);
            return s.fading = s.weight != s.target;
        });
    }
}

public static class QualitySettings {
    public static int vSyncCount, pixelLightCount, masterTextureLimit, antiAliasing, particleRaycastBudget;
    public static float lodBias;
    public static AnisotropicFiltering anisotropicFiltering;
    public static BlendWeights blendWeights;
}
public static class RenderSettings { public static Color ambientLight; }
public static class AudioListener { public static float volume = 1; }

public static class Application {
    public static int targetFrameRate;
    public static string loadedLevelName;
    public static void Quit() { Engine.Broadcast("OnApplicationQuit"); Engine.quit = true; }
    public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
    /// <summary>OnDestroy to the old scene's scripts, then the host's loader builds the new one and Awake runs.</summary>
    public static void LoadLevel(string name) {
        // Here Awake is broadcast to every new script, including scripts on inactive objects,
        // which Unity skips.
        Engine.Broadcast("OnDestroy");
        Engine.Clear();
        loadedLevelName = name;
        Engine.loader(name);
        Engine.Broadcast("Awake");
    }
}

/// <summary>Kept in one file, named by the setting PLAYERPREFS (default PlayerPrefs.json), read on first use, written by Save.</summary>
public static class PlayerPrefs {
    internal static Dictionary<string, string> prefs;
    static string File => Environment.GetEnvironmentVariable("PLAYERPREFS") ?? "PlayerPrefs.json";
    static Dictionary<string, string> P => prefs ??= System.IO.File.Exists(File)
        ? JsonSerializer.Deserialize<Dictionary<string, string>>(System.IO.File.ReadAllText(File)) : new();
    static string Get(string key, char kind) => P.TryGetValue(key, out var v) && v[0] == kind ? v.Substring(1) : null;

    public static bool HasKey(string key) => P.ContainsKey(key);
    public static void DeleteKey(string key) => P.Remove(key);
    public static void DeleteAll() => P.Clear();
    public static void SetInt(string key, int value) => P[key] = "i" + value;
    public static int GetInt(string key, int defaultValue = 0) => Get(key, 'i') is string v ? int.Parse(v) : defaultValue;
    public static void SetFloat(string key, float value) => P[key] = "f" + value.ToString(CultureInfo.InvariantCulture);
    public static float GetFloat(string key, float defaultValue = 0) => Get(key, 'f') is string v ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
    public static void SetString(string key, string value) => P[key] = "s" + value;
    public static string GetString(string key, string defaultValue = "") => Get(key, 's') ?? defaultValue;
    /// <summary>
    /// Only Save writes the file. Unity also saves PlayerPrefs on quit, which Application.Quit here
    /// does not do.
    /// </summary>
    public static void Save() => System.IO.File.WriteAllText(File, JsonSerializer.Serialize(P));
}

public static class Input {
    public static string[] joystickNames = new string[0];
    internal static readonly HashSet<KeyCode> released = new();
    public static string[] GetJoystickNames() => joystickNames;
    public static bool GetKeyUp(KeyCode key) => released.Contains(key);
    /// <summary>For the host: the key is released in the next frame.</summary>
    public static void Release(KeyCode key) => released.Add(key);
}

public static class Screen {
    public static Resolution[] resolutions = {
        new() { width = 800, height = 600 }, new() { width = 1280, height = 720 }, new() { width = 1920, height = 1080 } };
    public static Resolution currentResolution = new() { width = 1920, height = 1080 };
    public static int width = 1920, height = 1080;
    public static bool fullScreen;
    public static void SetResolution(int width, int height, bool fullscreen) {
        Screen.width = width;
        Screen.height = height;
        fullScreen = fullscreen;
    }
}

/// <summary>
/// This is always 0.02 s, whatever time a frame really takes.
/// </summary>
public static class Time { public static float deltaTime => 0.02f; }
public static class Mathf {
    public static float Ceil(float f) => MathF.Ceiling(f);
    public static float Floor(float f) => MathF.Floor(f);
}
public static class Debug { public static void Log(object message) => Console.WriteLine(message); }

public class WaitForSeconds {
    internal readonly float seconds;
    public WaitForSeconds(float seconds) => this.seconds = seconds;
}

public class WWWForm {
    internal readonly List<KeyValuePair<string, string>> fields = new();
    public void AddField(string fieldName, string value) => fields.Add(new(fieldName, value));
    public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
}

/// <summary>A real HTTP POST of the form, done before the constructor returns. The setting WWW_HOSTS
/// ("host=base" pairs) sends a host's requests to another base address.</summary>
public class WWW {
    static readonly HttpClient client = new() { Timeout = TimeSpan.FromSeconds(30) };
    public string text = "", error;

    /// <summary>
    /// Unity's WWW loads in the background, but this constructor blocks until the response arrives
    /// or the 30 s timeout passes, so a yield on it has nothing left to wait for.
    /// </summary>
    public WWW(string url, WWWForm form) {
        var uri = new Uri(url);
        foreach (var pair in (Environment.GetEnvironmentVariable("WWW_HOSTS") ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries)) {
            var hostAndBase = pair.Split('=', 2);
            if (hostAndBase[0] == uri.Host) url = hostAndBase[1].TrimEnd('/') + uri.PathAndQuery;
        }
        try {
            var response = client.PostAsync(url, new FormUrlEncodedContent(form.fields)).Result;
            text = response.Content.ReadAsStringAsync().Result;
            if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
        }
        catch (Exception e) { error = e.GetBaseException().Message; }
    }
}
}
