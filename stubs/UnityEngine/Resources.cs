// Stand-in for the Unity engine (UnityEngine): Resources (asset files, prefab JSON) and Instantiate's deep copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine {

public static class Resources {
    static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
    static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
    const BindingFlags all_inst = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    internal static void clear_cache() { lock (cache) cache.Clear(); }
    internal static void forget(Object o) { lock (cache) foreach (var k in new List<string>(cache.Keys)) if (ReferenceEquals(cache[k], o)) cache.Remove(k); }

    /// <summary>
    /// Unity reads Resources assets from the built project. This stub instead reads loose files
    /// under Engine.resources_path, trying prefab JSON, material JSON, .json or .txt text,
    /// PNG/JPEG, .font and .wav in that order. It keeps each result per normalized path while that
    /// result stays alive. A .font file gives a Font that holds only the name; the file's bytes are
    /// never read.
    /// </summary>
    public static Object Load(string path) {
        if (string.IsNullOrEmpty(path)) return null;
        path = path.Replace('\\', '/').TrimStart('/');
        lock (cache) if (cache.TryGetValue(path, out var hit) && Object.alive(hit)) return hit;
        string leaf = Path.GetFileName(path), f;
        Object r = null;
        try {
            if ((f = find(path + ".prefab.json")) != null) r = load_prefab(f);
            else if ((f = find(path + ".mat.json")) != null) r = Material.from_json(File.ReadAllText(f));
            else if ((f = find(path + ".json") ?? find(path + ".txt")) != null) r = new TextAsset(File.ReadAllText(f));
            else if ((f = find(path + ".png") ?? find(path + ".jpg") ?? find(path + ".jpeg")) != null) {
                var t = new Texture2D(2, 2);
                if (!t.LoadImage(File.ReadAllBytes(f))) Debug.LogWarning("Resources.Load: could not decode " + f);
                r = t;
            }
            else if ((f = find(path + ".font")) != null) r = new Font(leaf);
            else if ((f = find(path + ".wav")) != null) r = AudioClip.from_wav(leaf, File.ReadAllBytes(f));
        } catch (Exception e) { Debug.LogException(e); r = null; }
        if (r == null) return null;
        if (string.IsNullOrEmpty(r.name)) r.name = leaf;
        lock (cache) cache[path] = r;
        return r;
    }

    // exact path first, then a case-insensitive walk (Unity's Resources lookup ignores case)
    static string find(string rel) {
        string full = Path.Combine(Engine.resources_path ?? "", rel);
        if (File.Exists(full)) return full;
        string dir = Engine.resources_path ?? "";
        var parts = rel.Split('/');
        for (int i = 0; i < parts.Length; i++) {
            if (!Directory.Exists(dir)) return null;
            string next = null;
            foreach (var e in Directory.EnumerateFileSystemEntries(dir))
                if (string.Equals(Path.GetFileName(e), parts[i], StringComparison.OrdinalIgnoreCase)) { next = e; break; }
            if (next == null) return null;
            dir = next;
        }
        return File.Exists(dir) ? dir : null;
    }

    /// <summary>
    /// Unity returns every loaded object of the type. This stub only searches scene objects, their
    /// live components and assets still held in Load's cache, so an object made in code that is not
    /// in the scene is not found.
    /// </summary>
    public static Object[] FindObjectsOfTypeAll(Type type) {
        var l = new List<Object>();
        foreach (var g in Engine.scene_objects()) {
            if (type.IsInstanceOfType(g)) l.Add(g);
            foreach (var c in g.components) if (!c.destroyed && type.IsInstanceOfType(c)) l.Add(c);
        }
        lock (cache) foreach (var o in cache.Values) if (Object.alive(o) && type.IsInstanceOfType(o) && !l.Contains(o)) l.Add(o);
        var arr = Array.CreateInstance(typeof(Object).IsAssignableFrom(type) ? type : typeof(Object), l.Count);
        for (int i = 0; i < l.Count; i++) arr.SetValue(l[i], i);
        return (Object[])arr;
    }

    // ---- prefab JSON ----
    static GameObject load_prefab(string file) {
        using var doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
        var refs = new List<Action<GameObject>>();
        bool was = Engine.loading_asset;
        Engine.loading_asset = true; Engine.suppress++;
        try {
            var root = build(doc.RootElement, null, refs, file);
            foreach (var r in refs) r(root);
            return root;
        } finally { Engine.loading_asset = was; Engine.suppress--; }
    }

    static GameObject build(JsonElement e, Transform parent, List<Action<GameObject>> refs, string file) {
        var go = new GameObject(e.TryGetProperty("name", out var n) ? n.GetString() : "GameObject", typeof(Transform), false);
        if (parent != null) go.transform.SetParent(parent, false);
        if (e.TryGetProperty("components", out var comps))
            foreach (var ce in comps.EnumerateArray()) {
                string tn = ce.TryGetProperty("type", out var tp) ? tp.GetString() : null;
                var type = find_type(tn);
                if (type == null || !typeof(Component).IsAssignableFrom(type)) { Debug.LogError(file + ": unknown component type '" + tn + "'"); continue; }
                Component c = typeof(Transform).IsAssignableFrom(type) ? (type.IsInstanceOfType(go.transform) ? go.transform : go.AddComponent(type)) : go.AddComponent(type);
                foreach (var p in ce.EnumerateObject()) if (p.Name != "type") set_member(c, p.Name, p.Value, refs, file);
            }
        var t = go.transform;
        if (e.TryGetProperty("position", out var ps)) t.localPosition = (Vector3)convert(ps, typeof(Vector3), file);
        if (e.TryGetProperty("rotation", out var rs)) t.localRotation = Quaternion.Euler((Vector3)convert(rs, typeof(Vector3), file));
        if (e.TryGetProperty("scale", out var ss)) t.localScale = (Vector3)convert(ss, typeof(Vector3), file);
        if (e.TryGetProperty("children", out var ch)) foreach (var ce in ch.EnumerateArray()) build(ce, t, refs, file);
        return go;
    }

    static void set_member(object target, string key, JsonElement v, List<Action<GameObject>> refs, string file) {
        FieldInfo f = null; PropertyInfo p = null;
        for (Type t = target.GetType(); t != null && f == null && p == null; t = t.BaseType) {
            f = t.GetField(key, all_inst);
            if (f == null) { p = t.GetProperty(key, all_inst); if (p != null && !p.CanWrite) p = null; }
        }
        if (f == null && p == null) { Debug.LogWarning(file + ": " + target.GetType().Name + " has no settable member '" + key + "'"); return; }
        Type mt = f?.FieldType ?? p.PropertyType;
        Action<object> set = val => { if (f != null) f.SetValue(target, val); else p.SetValue(target, val); };
        if (v.ValueKind == JsonValueKind.String && (mt == typeof(GameObject) || typeof(Component).IsAssignableFrom(mt))) {
            string path = v.GetString();
            refs.Add(root => {
                var tr = path == "" || path == "." ? root.transform : root.transform.Find(path);
                if (tr == null) { Debug.LogWarning(file + ": path '" + path + "' not found for " + key); return; }
                set(mt == typeof(GameObject) ? tr.gameObject : (object)tr.gameObject.GetComponent(mt));
            });
            return;
        }
        try { set(convert(v, mt, file)); }
        catch (Exception ex) { Debug.LogWarning(file + ": cannot set " + key + ": " + ex.Message); }
    }

    static float[] floats(JsonElement v) { var l = new List<float>(); foreach (var x in v.EnumerateArray()) l.Add(x.GetSingle()); while (l.Count < 4) l.Add(float.NaN); return l.ToArray(); }
    static float or(float x, float d) => float.IsNaN(x) ? d : x;

    static object convert(JsonElement v, Type t, string file) {
        if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
        if (t == typeof(bool)) return v.ValueKind == JsonValueKind.String ? bool.Parse(v.GetString()) : v.GetBoolean();
        if (t.IsPrimitive || t == typeof(decimal))
            return Convert.ChangeType(v.ValueKind == JsonValueKind.String ? double.Parse(v.GetString(), CultureInfo.InvariantCulture) : v.GetDouble(), t, CultureInfo.InvariantCulture);
        if (v.ValueKind == JsonValueKind.Array && (t == typeof(Vector2) || t == typeof(Vector3))) {
            var a = floats(v);
            return t == typeof(Vector2) ? new Vector2(or(a[0], 0), or(a[1], 0)) : new Vector3(or(a[0], 0), or(a[1], 0), or(a[2], 0));
        }
        if (typeof(Object).IsAssignableFrom(t) && v.ValueKind == JsonValueKind.String) {
            var o = Load(v.GetString());
            if (o != null && !t.IsInstanceOfType(o)) { Debug.LogWarning(file + ": asset '" + v.GetString() + "' is not a " + t.Name); return null; }
            return o;
        }
        throw new NotSupportedException(t.Name);
    }

    internal static Type find_type(string name) {
        if (string.IsNullOrEmpty(name)) return null;
        lock (types) if (types.TryGetValue(name, out var hit) && hit != null) return hit;
        Type found = null;
        var asms = AppDomain.CurrentDomain.GetAssemblies();
        foreach (var asm in asms) if ((found = asm.GetType(name)) != null) break;
        if (found == null)
            foreach (var asm in asms) {
                Type[] ts;
                try { ts = asm.GetTypes(); } catch (ReflectionTypeLoadException ex) { ts = ex.Types; }
                foreach (var t in ts) if (t != null && t.Name == name && typeof(Component).IsAssignableFrom(t)) { found = t; break; }
                if (found != null) break;
            }
        lock (types) types[name] = found;
        return found;
    }

    // ---- Instantiate ----
    internal static Object instantiate(Object original, Transform parent, bool placed, Vector3 pos, Quaternion rot) {
        if (!Object.alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
        var src = original as GameObject ?? (original as Component)?.gameObject;
        if (src == null) { var o = original.shallow_copy(); o.name = original.name + "(Clone)"; return o; }
        var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
        GameObject copy;
        Engine.suppress++;
        try {
            copy = clone_tree(src, null, map);
            foreach (var kv in map) if (kv.Key is Component c && !(c is Transform)) copy_fields(c, (Component)kv.Value, map);
            copy.name = src.name + "(Clone)";
            if (parent != null) copy.transform.SetParent(parent, false);
            if (placed) { copy.transform.position = pos; copy.transform.rotation = rot; }
        } finally { Engine.suppress--; }
        Engine.wake_tree(copy);
        return original is GameObject ? copy : (Object)map[original];
    }

    static GameObject clone_tree(GameObject src, Transform parent, Dictionary<object, object> map) {
        var g = new GameObject(src.name, src.transform.GetType(), true) { tag = src.tag, layer = src.layer };
        g.active_self = src.active_self;
        g.transform.copy_local(src.transform);
        map[src] = g; map[src.transform] = g.transform;
        if (parent != null) { g.transform.parent_t = parent; parent.children.Add(g.transform); }
        foreach (var c in src.components) {
            if (c.destroyed || c is Transform) continue;
            var n = (Component)Activator.CreateInstance(c.GetType(), true);
            n.go = g; g.components.Add(n); map[c] = n;
        }
        foreach (var ch in src.transform.children) if (!ch.destroyed) clone_tree(ch.go, g.transform, map);
        return g;
    }

    /// <summary>
    /// Every instance field below MonoBehaviour, Behaviour and Component is copied, private and
    /// non-serialized ones included, and a field that fails to set is skipped without notice.
    /// Unity's Instantiate copies only serialized fields.
    /// </summary>
    static void copy_fields(Component src, Component dst, Dictionary<object, object> map) {
        if (src is Behaviour b) ((Behaviour)dst).is_enabled = b.is_enabled;
        for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            foreach (var f in t.GetFields(all_inst)) {
                if (f.IsLiteral) continue;
                try { f.SetValue(dst, remap(f.GetValue(src), map)); } catch (Exception) { }
            }
    }

    /// <summary>
    /// Only Unity objects, one-dimensional arrays and List&lt;&gt; fields are rebuilt with
    /// references into the copied tree redirected. Instances of any other reference type, such as a
    /// [Serializable] class, end up shared by the original and the clone, whereas Unity gives the
    /// clone its own copy.
    /// </summary>
    static object remap(object v, Dictionary<object, object> map) {
        if (v == null) return null;
        if (v is Object o) return map.TryGetValue(o, out var n) ? n : o;
        if (v is Array arr && arr.Rank == 1) {
            var c = (Array)arr.Clone();
            if (!arr.GetType().GetElementType().IsValueType) for (int i = 0; i < c.Length; i++) c.SetValue(remap(c.GetValue(i), map), i);
            return c;
        }
        var vt = v.GetType();
        if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>)) {
            var l = (IList)Activator.CreateInstance(vt);
            foreach (var x in (IList)v) l.Add(remap(x, map));
            return l;
        }
        return v;
    }
}
}
