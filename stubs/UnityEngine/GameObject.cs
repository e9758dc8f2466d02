// Stand-in for the Unity engine (UnityEngine): GameObject (components, activation, lookup, messages).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

public sealed class GameObject : Object {
    internal readonly List<Component> components = new List<Component>();
    internal bool active_self = true, in_scene;
    Transform tr;
    /// <summary>
    /// Any string can be assigned here, unlike Unity, which throws when the tag is not defined in
    /// the tag manager.
    /// </summary>
    public string tag = "Untagged";
    /// <summary>
    /// Any int is accepted here, unlike Unity, which logs an error for a layer outside 0 to 31.
    /// </summary>
    public int layer;

    public GameObject() : this("New Game Object") { }
    public GameObject(string name) : this(name, typeof(Transform), !Engine.loading_asset) { }
    internal GameObject(string name, Type transform_type, bool scene) {
        this.name = name;
        tr = (Transform)Activator.CreateInstance(transform_type, true);
        tr.go = this; tr.awoken = true; components.Add(tr);
        if (scene) Engine.register(this);
    }

    public Transform transform => tr;
    public bool activeSelf => active_self;
    public bool activeInHierarchy => active_self && (tr.parent_t == null || tr.parent_t.go.activeInHierarchy);

    public void SetActive(bool value) {
        if (active_self == value) return;
        bool was = activeInHierarchy;
        active_self = value;
        if (in_scene && was != activeInHierarchy) Engine.activation_changed(this, !was);
    }

    internal void replace_transform(Transform t) {
        // RectTransform replaces Transform (keeps hierarchy and local values)
        t.go = this; t.awoken = true; t.copy_local(tr);
        t.parent_t = tr.parent_t; t.children.AddRange(tr.children);
        foreach (var c in t.children) c.parent_t = t;
        if (t.parent_t != null) t.parent_t.children[t.parent_t.children.IndexOf(tr)] = t;
        components[components.IndexOf(tr)] = t; tr.destroyed = true; tr = t;
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
    public Component AddComponent(Type type) {
        if (typeof(Transform).IsAssignableFrom(type)) {
            if (type.IsInstanceOfType(tr)) return null;
            var nt = (Transform)Activator.CreateInstance(type, true); replace_transform(nt); return nt;
        }
        var c = (Component)Activator.CreateInstance(type, true);
        c.go = this; components.Add(c);
        if (in_scene) Engine.component_added(c);
        return c;
    }

    public T GetComponent<T>() { foreach (var c in components) if (!c.destroyed && c is T t) return t; return default; }
    public Component GetComponent(Type type) { foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c; return null; }
    public T[] GetComponents<T>() { var l = new List<T>(); foreach (var c in components) if (!c.destroyed && c is T t) l.Add(t); return l.ToArray(); }
    public T GetComponentInChildren<T>(bool includeInactive = false) { var l = new List<T>(); collect(l, includeInactive, true); return l.Count > 0 ? l[0] : default; }
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) { var l = new List<T>(); collect(l, includeInactive, false); return l.ToArray(); }
    bool collect<T>(List<T> l, bool inactive, bool first) {
        if (!inactive && !activeInHierarchy) return false;
        foreach (var c in components) if (!c.destroyed && c is T t) { l.Add(t); if (first) return true; }
        foreach (var ch in tr.children.ToArray()) if (ch.go.collect(l, inactive, first) && first) return true;
        return false;
    }

    public void SendMessage(string method, object value, SendMessageOptions options) {
        bool any = false;
        foreach (var c in components.ToArray()) {
            if (c.destroyed || !(c is MonoBehaviour)) continue;
            MethodInfo zero = null, one = null;
            for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (m.Name != method) continue;
                    var ps = m.GetParameters();
                    if (ps.Length == 0 && zero == null) zero = m;
                    else if (ps.Length == 1 && one == null && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))) one = m;
                }
            var pick = one ?? zero;
            if (pick == null) continue;
            any = true;
            Engine.invoke(c, pick, pick == one ? new[] { value } : null);
        }
        if (!any && options == SendMessageOptions.RequireReceiver)
            Debug.LogError("SendMessage " + method + " has no receiver!");
    }

    public static GameObject Find(string name) {
        if (name == null) return null;
        if (name.Contains('/')) {
            string p = name.TrimStart('/'); int i = p.IndexOf('/');
            string root = i < 0 ? p : p.Substring(0, i);
            foreach (var g in Engine.scene_objects())
                if (g.tr.parent_t == null && g.name == root && g.activeInHierarchy) {
                    if (i < 0) return g;
                    var t = g.tr.Find(p.Substring(i + 1));
                    if (t != null && t.go.activeInHierarchy) return t.go;
                }
            return null;
        }
        foreach (var g in Engine.scene_objects()) if (g.name == name && g.activeInHierarchy) return g;
        return null;
    }
}
}
