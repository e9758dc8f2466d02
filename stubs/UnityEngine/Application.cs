// Stand-in for the Unity engine (UnityEngine): Application, Input, KeyCode, Debug, Time and platform enums.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {

public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

public enum RuntimePlatform {
    OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
    LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
}

public static class Application {
    public static readonly List<string> opened_urls = new List<string>();
    public static bool isEditor { get; set; }
    public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
    public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
    public static string loadedLevelName { get; set; } = "";
    public static int targetFrameRate { get; set; } = -1;
    static string persistent, streaming;
    public static string persistentDataPath { get => dir(persistent ??= Path.Combine(Path.GetTempPath(), "elsator", "persistent")); set => persistent = value; }
    public static string streamingAssetsPath { get => dir(streaming ??= Path.Combine(Path.GetTempPath(), "elsator", "streaming")); set => streaming = value; }
    static string dir(string p) { try { Directory.CreateDirectory(p); } catch (Exception) { } return p; }

    public static void LoadLevel(string name) => Engine.load_level(name);
    public static void OpenURL(string url) { lock (opened_urls) opened_urls.Add(url); Debug.Log("OpenURL: " + url); }
    public static bool quit_requested;
    public static void Quit() {
        quit_requested = true;
        foreach (var g in Engine.scene_objects())
            foreach (var c in g.components.ToArray())
                if (!c.destroyed && c is MonoBehaviour) Engine.send(c, "OnApplicationQuit");
    }
}

public enum KeyCode {
    None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
    Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
    A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
    Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Menu = 319,
    Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
}

public static class Input {
    public static bool GetKeyDown(KeyCode key) => Engine.key_down(key);
}

public static class Time {
    public static float time => Engine.time;
}

public static class Debug {
    public static bool isDebugBuild { get; set; }
    static void write(string kind, object message) {
        string s = message?.ToString() ?? "Null";
        var w = Engine.log;
        if (w != null) lock (w) w.WriteLine("[" + kind + "] " + s);
        if (kind == "error") lock (Engine.errors) Engine.errors.Add(s);
    }
    public static void Log(object message) => write("log", message);
    public static void Log(object message, Object context) => write("log", message);
    public static void LogWarning(object message) => write("warning", message);
    public static void LogWarning(object message, Object context) => write("warning", message);
    public static void LogError(object message) => write("error", message);
    public static void LogError(object message, Object context) => write("error", message);
    public static void LogException(Exception exception) => write("error", exception);
    public static void LogException(Exception exception, Object context) => write("error", exception);
}
}

namespace UnityEngine.SceneManagement { internal static class _namespace_placeholder { } }
namespace UnityEngine.Networking { internal static class _namespace_placeholder { } }
