// Stand-in for the Unity engine (UnityEngine): Object, Component, Behaviour, MonoBehaviour, coroutine handles.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

public class Object {
    static int next_id;
    internal bool destroyed;
    internal int id = System.Threading.Interlocked.Increment(ref next_id);
    string own_name = "";
    public virtual string name { get => own_name; set => own_name = value; }

    internal static bool alive(Object o) => (object)o != null && !o.destroyed;
    public static implicit operator bool(Object o) => alive(o);
    public static bool operator ==(Object a, Object b) {
        bool an = !alive(a), bn = !alive(b);
        if (an || bn) return an && bn;
        return ReferenceEquals(a, b);
    }
    public static bool operator !=(Object a, Object b) => !(a == b);
    public override bool Equals(object o) => o is Object x ? this == x : o == null && !alive(this);
    public override int GetHashCode() => id;
    public override string ToString() => alive(this) ? name + " (" + GetType().FullName + ")" : "null";

    public static void Destroy(Object obj) => Engine.destroy_later(obj);
    public static T Instantiate<T>(T original) where T : Object => (T)Resources.instantiate(original, null, false, default, default);
    public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Resources.instantiate(original, parent, false, default, default);
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Resources.instantiate(original, null, true, position, rotation);
    internal Object shallow_copy() { var o = (Object)MemberwiseClone(); o.id = System.Threading.Interlocked.Increment(ref next_id); o.destroyed = false; return o; }
}

public class Component : Object {
    internal GameObject go;
    internal bool awoken, started, enable_sent;
    public GameObject gameObject => go;
    public Transform transform => go?.transform;
    public override string name { get => go?.name; set { if (go != null) go.name = value; } }
    public virtual string describe() => null;
    public T GetComponent<T>() => go.GetComponent<T>();
    internal bool live_enabled => !destroyed && go != null && go.in_scene && !go.destroyed && go.activeInHierarchy && (!(this is Behaviour b) || b.enabled);
}

public class Behaviour : Component {
    internal bool is_enabled = true;
    public bool enabled {
        get => is_enabled;
        set {
            if (is_enabled == value) return;
            is_enabled = value;
            if (go != null && go.in_scene && awoken && go.activeInHierarchy) Engine.set_enabled(this, value);
        }
    }
    public bool isActiveAndEnabled => live_enabled;
}

public class MonoBehaviour : Behaviour {
    public Coroutine StartCoroutine(IEnumerator routine) => Engine.start_coroutine(this, routine);
    public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
    public Coroutine StartCoroutine(string methodName, object value) {
        for (Type t = GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (m.Name == methodName && typeof(IEnumerator).IsAssignableFrom(m.ReturnType) && m.GetParameters().Length == (value == null ? 0 : 1)) {
                    var it = (IEnumerator)m.Invoke(this, value == null ? null : new[] { value });
                    return StartCoroutine(it);
                }
        Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
        return null;
    }
}

public class YieldInstruction { }

public sealed class Coroutine : YieldInstruction {
    internal MonoBehaviour owner;
    internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
    internal object wait;
    internal int wait_frame;
    internal bool done;
}
}
