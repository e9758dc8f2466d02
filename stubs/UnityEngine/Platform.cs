// Stand-in for the Unity engine (UnityEngine): Screen, SystemInfo and the Android bridge. Values that
// Unity reads from the device are fixed statics here (the gyroscope flag is settable); there is no
// Android device, so Java calls are recorded (static calls without a result also logged), do nothing
// and return default values, except that the plug-in class com.elravex.elsator.IntentPlugin keeps the
// pending path of a file opened from another app (its set_path replaces it, its get_path answers it;
// the host sets it as the device does when another app shares a file).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering {
public enum GraphicsDeviceType { Null = 4 }
}

namespace UnityEngine {

public static class SleepTimeout {
    public const int NeverSleep = -1;
}

public static class Screen {
    public static int width => 1920;
    public static int height => 1080;
    public static int sleepTimeout { set { } }
}

public enum DeviceType { Desktop = 3 }
public enum NPOTSupport { Full = 2 }
public enum OperatingSystemFamily { Other = 0, MacOSX = 1, Windows = 2, Linux = 3 }

public static class SystemInfo {
    public static bool supportsGyroscope { get; set; } = true;
    public static bool supportsAccelerometer { get; }
    public static string deviceUniqueIdentifier { get; } = hash(Environment.MachineName + "/" + Environment.UserName);
    public static string deviceName { get; } = Environment.MachineName;
    public static string deviceModel { get; } = "PC";
    public static DeviceType deviceType { get; } = DeviceType.Desktop;
    public static string graphicsDeviceName { get; } = "Null Device";
    public static GraphicsDeviceType graphicsDeviceType { get; } = GraphicsDeviceType.Null;
    public static string graphicsDeviceVendor { get; } = "none";
    public static string graphicsDeviceVersion { get; } = "NULL 1.0 [1.0]";
    public static int graphicsMemorySize { get; }
    public static int graphicsShaderLevel { get; }
    public static int maxTextureSize { get; } = 16384;
    public static NPOTSupport npotSupport { get; } = NPOTSupport.Full;
    public static string operatingSystem { get; } = RuntimeInformation.OSDescription;
    public static OperatingSystemFamily operatingSystemFamily { get; } =
        OperatingSystem.IsLinux() ? OperatingSystemFamily.Linux : OperatingSystem.IsWindows() ? OperatingSystemFamily.Windows
        : OperatingSystem.IsMacOS() ? OperatingSystemFamily.MacOSX : OperatingSystemFamily.Other;
    public static int processorCount { get; } = Environment.ProcessorCount;
    public static int processorFrequency { get; }
    public static int supportedRenderTargetCount { get; } = 8;
    public static int systemMemorySize { get; } = (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));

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
    public void CallStatic(string methodName, params object[] args) {
        record(methodName);
        Debug.Log("AndroidJavaObject: " + class_name + "." + methodName);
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
