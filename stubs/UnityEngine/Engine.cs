// Stand-in for the Unity engine (UnityEngine): the player loop and the host hooks (frame step, scene loading, input, controller button).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine {

public static class Engine {
    public static string resources_path = Path.Combine(AppContext.BaseDirectory, "Resources");
    public static Func<string, bool> scene_builder;
    public static float time;
    public static int frame_count;
    public static TextWriter log = Console.Error;
    public static List<string> errors = new List<string>();

    static readonly List<GameObject> objects = new List<GameObject>();
    static readonly List<Object> destroy_queue = new List<Object>();
    static readonly List<Coroutine> coroutines = new List<Coroutine>();
    static HashSet<KeyCode> keys_pending = new HashSet<KeyCode>(), keys_now = new HashSet<KeyCode>();
    static bool button_pending, button_now;
    static List<string> clicks_pending = new List<string>(), clicks_now = new List<string>();
    static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
    static bool in_step, in_gui;
    static string pending_level;
    internal static bool loading_asset;
    internal static int suppress;   // >0 while a scene is built or a tree cloned: Awake waits

    // ---- host hooks ----
    public static void step(float dt) {
        if (in_step) return;
        in_step = true;
        try {
            time += dt; frame_count++;
            if (pending_level != null) { var n = pending_level; pending_level = null; do_load(n); }
            keys_now = keys_pending; keys_pending = new HashSet<KeyCode>();
            button_now = button_pending; button_pending = false;
            foreach (var c in live_components()) if (c.awoken && !c.started && c.live_enabled) start(c);
            foreach (var c in live_components()) if (c.started && c.live_enabled) send(c, "Update");
            tick_coroutines();
            foreach (var c in live_components()) if (c.started && c.live_enabled) send(c, "LateUpdate");
            clicks_now = clicks_pending; clicks_pending = new List<string>(); in_gui = true;
            // Each enabled component gets OnGUI once per step here, while Unity may call it
            // several times a frame, once for each GUI event such as layout and repaint.
            try { foreach (var c in live_components()) if (c.started && c.live_enabled) send(c, "OnGUI"); }
            finally { in_gui = false; clicks_now.Clear(); }
            flush_destroy();
            keys_now.Clear(); button_now = false;
        } finally { in_step = false; }
        if (pending_level != null) { var n = pending_level; pending_level = null; do_load(n); }
    }

    public static void load_level(string name) {
        if (in_step) pending_level = name; else do_load(name);
    }

    public static void reset() {
        foreach (var g in objects.ToArray()) if (g.transform.parent_t == null) destroy_go(g);
        objects.Clear(); destroy_queue.Clear(); coroutines.Clear();
        keys_pending.Clear(); keys_now.Clear(); clicks_pending.Clear(); clicks_now.Clear();
        button_pending = button_now = false;
        lock (errors) errors.Clear();
        pending_level = null; in_step = in_gui = false; suppress = 0; loading_asset = false;
        time = 0; frame_count = 0;
        Resources.clear_cache();
        Application.opened_urls.Clear();
        AndroidJavaObject.intent_path = null;
        Application.loadedLevelName = "";
        Application.quit_requested = false;
    }

    public static void press_key(KeyCode k) => keys_pending.Add(k);
    public static void press_button() => button_pending = true;
    public static void click(string label) => clicks_pending.Add(label);
    public static bool consume_click(string label) => in_gui && label != null && clicks_now.Remove(label);
    internal static bool key_down(KeyCode k) => keys_now.Contains(k);
    internal static bool button_down => button_now;

    public static string tree() {
        var sb = new StringBuilder();
        foreach (var g in scene_objects()) if (g.transform.parent_t == null) dump(sb, g, 0);
        return sb.ToString();
    }
    static void dump(StringBuilder sb, GameObject g, int depth) {
        if (!g.activeInHierarchy) return;
        sb.Append(' ', depth * 2).Append(g.name);
        foreach (var c in g.components) {
            if (c.destroyed || c is Behaviour b && !b.enabled || c is Renderer r && !r.enabled) continue;
            string d = null;
            try { d = c.describe(); } catch (Exception) { }
            if (d != null) sb.Append(" [").Append(c.GetType().Name).Append(": ").Append(d).Append(']');
        }
        sb.Append('\n');
        foreach (var ch in g.transform.children.ToArray()) dump(sb, ch.go, depth + 1);
    }

    public static IEnumerable<GameObject> all_objects() => scene_objects();

    // ---- registry ----
    internal static void register(GameObject g) { g.in_scene = true; objects.Add(g); }
    internal static List<GameObject> scene_objects() { var l = new List<GameObject>(objects.Count); foreach (var g in objects) if (!g.destroyed) l.Add(g); return l; }
    static List<Component> live_components() {
        var l = new List<Component>();
        foreach (var g in objects) if (!g.destroyed && g.activeInHierarchy) foreach (var c in g.components) if (!c.destroyed && !(c is Transform)) l.Add(c);
        return l;
    }

    // ---- messages ----
    internal static MethodInfo find_message(Type type, string name) {
        lock (messages) {
            if (messages.TryGetValue((type, name), out var m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(Component); t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            messages[(type, name)] = m;
            return m;
        }
    }
    internal static object send(Component c, string name) {
        var m = find_message(c.GetType(), name);
        return m == null ? null : invoke(c, m, null);
    }
    internal static object invoke(object target, MethodInfo m, object[] args) {
        try { return m.Invoke(target, args); }
        catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
    }

    // ---- lifecycle ----
    static void awake(Component c) {
        c.awoken = true;
        send(c, "Awake");
        if (!c.destroyed && !c.enable_sent && c.live_enabled) { c.enable_sent = true; send(c, "OnEnable"); }
    }
    static void start(Component c) {
        c.started = true;
        if (send(c, "Start") is IEnumerator it && c is MonoBehaviour mb) start_coroutine(mb, it);
    }
    internal static void component_added(Component c) {
        if (suppress == 0 && c.go.activeInHierarchy) awake(c);
    }
    internal static void wake_tree(GameObject g) {
        if (suppress > 0 || !g.in_scene || g.destroyed || !g.activeInHierarchy) return;
        foreach (var c in g.components.ToArray()) {
            if (c.destroyed || c is Transform) continue;
            if (!c.awoken) awake(c);
            else if (!c.enable_sent && c.live_enabled) { c.enable_sent = true; send(c, "OnEnable"); }
        }
        foreach (var ch in g.transform.children.ToArray()) wake_tree(ch.go);
    }
    static void sleep_tree(GameObject g) {
        foreach (var c in g.components.ToArray()) if (c.enable_sent) { c.enable_sent = false; send(c, "OnDisable"); }
        foreach (var ch in g.transform.children.ToArray()) if (ch.go.active_self) sleep_tree(ch.go);
    }
    internal static void activation_changed(GameObject g, bool now_active) {
        if (suppress > 0) return;
        if (now_active) wake_tree(g); else sleep_tree(g);
    }
    internal static void set_enabled(Behaviour b, bool value) {
        if (value && !b.enable_sent) { b.enable_sent = true; send(b, "OnEnable"); }
        else if (!value && b.enable_sent) { b.enable_sent = false; send(b, "OnDisable"); }
    }

    static void do_load(string name) {
        foreach (var g in objects.ToArray()) if (!g.destroyed && g.transform.parent_t == null) destroy_go(g);
        objects.RemoveAll(g => g.destroyed);
        coroutines.Clear();
        Application.loadedLevelName = name;
        bool ok = false;
        suppress++;
        try { ok = scene_builder != null && scene_builder(name); }
        catch (Exception e) { Debug.LogException(e); ok = true; }
        finally { suppress--; }
        if (!ok) Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.\nTo add a scene to the build settings use the menu File->Build Settings...");
        foreach (var g in scene_objects()) if (g.transform.parent_t == null) wake_tree(g);
    }

    // ---- destruction ----
    internal static void destroy_later(Object o) {
        if (Object.alive(o) && !destroy_queue.Contains(o)) destroy_queue.Add(o);
    }
    static void flush_destroy() {
        while (destroy_queue.Count > 0) {
            var batch = destroy_queue.ToArray(); destroy_queue.Clear();
            foreach (var o in batch) destroy_now(o);
        }
    }
    internal static void destroy_now(Object o) {
        if (!Object.alive(o)) return;
        if (o is GameObject g) destroy_go(g);
        else if (o is Transform t) Debug.LogError("Can't destroy Transform component of '" + t.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead. Destroying the transform component is not allowed.");
        else if (o is Component c) { destroy_component(c); c.go.components.Remove(c); }
        else { o.destroyed = true; Resources.forget(o); }
    }
    static void destroy_go(GameObject g) {
        if (g.destroyed) return;
        foreach (var c in g.components.ToArray()) destroy_component(c);
        foreach (var ch in g.transform.children.ToArray()) destroy_go(ch.go);
        g.transform.parent_t?.children.Remove(g.transform);
        g.transform.destroyed = true;
        g.destroyed = true;
        objects.Remove(g);
    }
    static void destroy_component(Component c) {
        if (c.destroyed || c is Transform) return;
        if (c.enable_sent) { c.enable_sent = false; send(c, "OnDisable"); }
        if (c.awoken && c.go.in_scene) send(c, "OnDestroy");
        c.destroyed = true;
        foreach (var co in coroutines) if (co.owner == c) co.done = true;
    }

    // ---- coroutines ----
    internal static Coroutine start_coroutine(MonoBehaviour mb, IEnumerator it) {
        if (it == null) return null;
        if (!Object.alive(mb) || !mb.go.activeInHierarchy) {
            Debug.LogError("Coroutine couldn't be started because the the game object '" + mb?.name + "' is inactive!");
            return null;
        }
        var co = new Coroutine { owner = mb };
        co.stack.Push(it);
        coroutines.Add(co);
        advance(co);
        return co;
    }
    static void advance(Coroutine co) {
        while (!co.done) {
            if (co.stack.Count == 0) { co.done = true; return; }
            var top = co.stack.Peek();
            bool more;
            try { more = top.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); co.done = true; return; }
            if (!more) { co.stack.Pop(); continue; }
            var cur = top.Current;
            if (cur is IEnumerator nested) { co.stack.Push(nested); continue; }
            co.wait = cur; co.wait_frame = frame_count;
            return;
        }
    }
    static bool ready(Coroutine co) {
        if (frame_count <= co.wait_frame) return false;
        switch (co.wait) {
            case WWW w: return w.isDone;
            case Coroutine c: return c.done;
            // Any other yielded value, null included, resumes in the next step here; Unity instead
            // keeps a WaitForSeconds waiting for its time and a WaitForEndOfFrame waiting for the
            // end of the frame.
            default: return true;
        }
    }
    static void tick_coroutines() {
        foreach (var co in coroutines.ToArray()) {
            if (!co.done && (!Object.alive(co.owner) || !co.owner.go.in_scene || !co.owner.go.activeInHierarchy)) co.done = true;
            if (!co.done && ready(co)) advance(co);
        }
        coroutines.RemoveAll(c => c.done);
    }
}
}
