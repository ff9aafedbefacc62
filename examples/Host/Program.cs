// The start: plays the engine's host part. It loads a scene, runs frames of engine time, sends each action
// and prints the screen as text.
using System;
using System.Linq;
using UnityEngine;

public static class Host {
    /// <summary>dotnet run --project examples/Host -- [SCENE] [ACTION]...</summary>
    public static void Main(string[] args) {
        bool named = args.Length > 0 && Scenes.Exists(args[0]);
        Start(named ? args[0] : null);
        Run(3);
        foreach (var action in args.Skip(named ? 1 : 0)) {
            if (Engine.quit) break;
            Act(action);
            Run(2);
        }
        Print();
    }

    /// <summary>Loads the scene; without one, the launcher unless it saved "ShowAtLaunch" 0.</summary>
    public static void Start(string scene) {
        Engine.loader = Scenes.Build;
        Application.LoadLevel(scene ?? (PlayerPrefs.GetInt("ShowAtLaunch", 1) == 0 ? "Main_Menu" : "Launcher"));
    }

    public static void Run(float seconds) {
        for (int i = 0; i < Math.Round(seconds / Time.deltaTime) && !Engine.quit; i++) Engine.Frame();
    }

    /// <summary>A KeyCode name is released for one frame; "Method" or "Method:ARG" is sent to every active
    /// object, ARG being the scene object of that name, or its component of the parameter's type, else the text.</summary>
    public static void Act(string action) {
        if (Enum.TryParse<KeyCode>(action, out var key)) { Input.Release(key); return; }
        var parts = action.Split(':', 2);
        foreach (var o in Engine.scene.Where(o => o.activeSelf).ToList())
            foreach (var b in o.GetComponents<MonoBehaviour>())
                Engine.Call(b, parts[0], parts.Length == 1 ? new object[0] : new[] { Arg(b, parts[0], parts[1]) });
    }

    static object Arg(MonoBehaviour b, string method, string text) {
        var type = Engine.Message(b.GetType(), method, 1)?.GetParameters()[0].ParameterType;
        var o = GameObject.Find(text);
        if (type == null || o == null) return text;
        return type == typeof(GameObject) ? o : o.GetComponent(type) ?? (object)text;
    }

    static bool Shown(GameObject o) => o.activeSelf && (o.transform.parent == null || Shown(o.transform.parent.gameObject));

    public static void Print() {
        Console.WriteLine("scene: " + Application.loadedLevelName);
        var cam = GameObject.Find("Camera");
        if (cam != null) Console.WriteLine("camera: " + cam.transform.position);
        foreach (var o in Engine.scene.Where(Shown))
            if (o.GetComponent<TextMesh>() is TextMesh t) Console.WriteLine(o.name + ": " + t.text);
    }
}
