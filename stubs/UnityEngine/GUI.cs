// Stand-in for the Unity engine (UnityEngine): immediate-mode GUI. Nothing is drawn; a button returns
// true when the host clicked its label (Engine.click), during the next OnGUI pass.
namespace UnityEngine {

public sealed class GUILayoutOption { }

public static class GUI {
    public static bool Button(Rect position, string text) => Engine.consume_click(text);
}

public static class GUILayout {
    public static bool Button(string text, params GUILayoutOption[] options) => Engine.consume_click(text);
    public static void Box(string text, params GUILayoutOption[] options) { }
    public static void Label(string text, params GUILayoutOption[] options) { }
    public static GUILayoutOption Height(float height) => new GUILayoutOption();
}

public enum TextAnchor { UpperLeft = 0, UpperRight = 2 }
public enum HorizontalWrapMode { Wrap = 0, Overflow = 1 }
}
