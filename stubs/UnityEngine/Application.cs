// Stand-in for the Unity engine (UnityEngine): Application, Input, KeyCode, Debug, Time and platform enums.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {

public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

public enum RuntimePlatform { IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

public static class Application {
    public static readonly List<string> opened_urls = new List<string>();
    public static bool isEditor { get; set; }
    public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
    public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
    public static string loadedLevelName { get; set; } = "";
    /// <summary>
    /// The frame rate set here is ignored, while Unity asks the player to render at that rate.
    /// </summary>
    public static int targetFrameRate { set { } }
    static string persistent, streaming;
    public static string persistentDataPath { get => dir(persistent ??= Path.Combine(Path.GetTempPath(), "elsator", "persistent")); set => persistent = value; }
    public static string streamingAssetsPath { get => dir(streaming ??= Path.Combine(Path.GetTempPath(), "elsator", "streaming")); set => streaming = value; }
    static string dir(string p) { try { Directory.CreateDirectory(p); } catch (Exception) { } return p; }

    public static void LoadLevel(string name) => Engine.load_level(name);
    public static void OpenURL(string url) { lock (opened_urls) opened_urls.Add(url); Debug.Log("OpenURL: " + url); }
    public static bool quit_requested;
    /// <summary>
    /// Quit only raises the flag and sends OnApplicationQuit, and the process keeps running; Unity
    /// closes the player, and ignores the call in the editor.
    /// </summary>
    public static void Quit() {
        quit_requested = true;
        foreach (var g in Engine.scene_objects())
            foreach (var c in g.components.ToArray())
                if (!c.destroyed && c is MonoBehaviour) Engine.send(c, "OnApplicationQuit");
    }
}

public enum KeyCode { Escape = 27 }

public static class Input {
    public static bool GetKeyDown(KeyCode key) => Engine.key_down(key);
}

public static class Time {
    public static float time => Engine.time;
}

public static class Debug {
    /// <summary>
    /// This is always false in this stub, while Unity gives true in development builds and in the
    /// editor.
    /// </summary>
    public static bool isDebugBuild { get; }
    static void write(string kind, object message) {
        string s = message?.ToString() ?? "Null";
        var w = Engine.log;
        if (w != null) lock (w) w.WriteLine("[" + kind + "] " + s);
        if (kind == "error") lock (Engine.errors) Engine.errors.Add(s);
    }
    public static void Log(object message) => write("log", message);
    public static void LogWarning(object message) => write("warning", message);
    public static void LogError(object message) => write("error", message);
    public static void LogException(Exception exception) => write("error", exception);
}
}

namespace UnityEngine.SceneManagement { internal static class _namespace_placeholder { } }
namespace UnityEngine.Networking { internal static class _namespace_placeholder { } }
