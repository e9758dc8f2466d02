// Stand-in for the Unity engine (UnityEngine): Screen, SystemInfo and the Android bridge. Values that
// Unity reads from the device are settable statics here; there is no Android device, so Java calls do
// nothing and return default values, except that the plug-in class com.elravex.elsator.IntentPlugin
// keeps the pending path of a file opened from another app (its set_path replaces it, its get_path
// answers it; the host sets it as the device does when another app shares a file).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering {
public enum GraphicsDeviceType { OpenGLES2 = 8, OpenGLES3 = 11, Null = 4, Vulkan = 21, OpenGLCore = 17 }
}

namespace UnityEngine {

public static class SleepTimeout {
    public const int NeverSleep = -1;
    public const int SystemSetting = -2;
}

public static class Screen {
    public static int width { get; set; } = 1920;
    public static int height { get; set; } = 1080;
    public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
}

public enum DeviceType { Unknown = 0, Handheld = 1, Console = 2, Desktop = 3 }
public enum NPOTSupport { None = 0, Restricted = 1, Full = 2 }
public enum OperatingSystemFamily { Other = 0, MacOSX = 1, Windows = 2, Linux = 3 }

public static class SystemInfo {
    public static bool supportsGyroscope { get; set; } = true;
    public static bool supportsAccelerometer { get; set; }
    public static string deviceUniqueIdentifier { get; set; } = hash(Environment.MachineName + "/" + Environment.UserName);
    public static string deviceName { get; set; } = Environment.MachineName;
    public static string deviceModel { get; set; } = "PC";
    public static DeviceType deviceType { get; set; } = DeviceType.Desktop;
    public static string graphicsDeviceName { get; set; } = "Null Device";
    public static GraphicsDeviceType graphicsDeviceType { get; set; } = GraphicsDeviceType.Null;
    public static string graphicsDeviceVendor { get; set; } = "none";
    public static string graphicsDeviceVersion { get; set; } = "NULL 1.0 [1.0]";
    public static int graphicsMemorySize { get; set; }
    public static int graphicsShaderLevel { get; set; }
    public static int maxTextureSize { get; set; } = 16384;
    public static NPOTSupport npotSupport { get; set; } = NPOTSupport.Full;
    public static string operatingSystem { get; set; } = RuntimeInformation.OSDescription;
    public static OperatingSystemFamily operatingSystemFamily { get; set; } =
        OperatingSystem.IsLinux() ? OperatingSystemFamily.Linux : OperatingSystem.IsWindows() ? OperatingSystemFamily.Windows
        : OperatingSystem.IsMacOS() ? OperatingSystemFamily.MacOSX : OperatingSystemFamily.Other;
    public static int processorCount { get; set; } = Environment.ProcessorCount;
    public static int processorFrequency { get; set; }
    public static int supportedRenderTargetCount { get; set; } = 8;
    public static int systemMemorySize { get; set; } = (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));

    static string hash(string s) => Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(s))).ToLowerInvariant();
}

public class AndroidJavaObject : IDisposable {
    // every call made through the bridge, "Class.method" (tests may read it)
    public static readonly List<string> calls = new List<string>();
    // com.elravex.elsator.IntentPlugin's pending path
    public static string intent_path;
    const string intent_plugin = "com.elravex.elsator.IntentPlugin";
    protected readonly string class_name;
    public AndroidJavaObject(string className, params object[] args) { class_name = className; record("<init>"); }
    protected void record(string what) { lock (calls) calls.Add(class_name + "." + what); }
    public void Call(string methodName, params object[] args) => record(methodName);
    public ReturnType Call<ReturnType>(string methodName, params object[] args) { record(methodName); return default; }
    public void CallStatic(string methodName, params object[] args) {
        record(methodName);
        if (class_name == intent_plugin && methodName == "set_path") intent_path = args[1] as string;
    }
    public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) {
        record(methodName);
        return class_name == intent_plugin && methodName == "get_path" && intent_path is ReturnType path ? path : default;
    }
    public FieldType GetStatic<FieldType>(string fieldName) { record(fieldName); return default; }
    public void Dispose() { }
}

public class AndroidJavaClass : AndroidJavaObject {
    public AndroidJavaClass(string className) : base(className) { }
}
}
