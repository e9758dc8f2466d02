// Stand-in for the Unity engine (UnityEngine): renderers, materials, shaders, meshes, canvas, gizmos.
// They only hold their values; nothing is drawn.
using System.Text.Json;

namespace UnityEngine {

public class Shader : Object {
    public static Shader Find(string name) => string.IsNullOrEmpty(name) ? null : new Shader { name = name };
}

public class Material : Object {
    internal bool is_instance;          // made by Renderer.material, owned by the renderer(s) it is assigned to

    public Shader shader { get; set; }
    public Color color { get; set; } = Color.white;
    public Texture mainTexture { get; set; }

    public Material(Shader shader) { this.shader = shader; }
    public Material(Material source) {
        name = source.name; shader = source.shader; color = source.color;
        mainTexture = source.mainTexture;
    }

    public void SetInt(string name, int value) { }
    public void SetFloat(string name, float value) { }

    // {"name","shader","color":[r,g,b,a]}
    public static Material from_json(string json) {
        using var doc = JsonDocument.Parse(json);
        var m = new Material((Shader)null);
        foreach (var p in doc.RootElement.EnumerateObject()) {
            var v = p.Value;
            switch (p.Name) {
                case "name": m.name = v.GetString(); break;
                case "shader": m.shader = Shader.Find(v.GetString()); break;
                case "color":
                    var c = new float[] { 1, 1, 1, 1 }; int i = 0;
                    foreach (var x in v.EnumerateArray()) if (i < 4) c[i++] = x.GetSingle();
                    m.color = new Color(c[0], c[1], c[2], c[3]); break;
            }
        }
        return m;
    }
}

public class Renderer : Component {
    Material shared, instance;
    int instance_for; // id of the renderer the instance was made for (a clone made by Instantiate gets its own)
    public bool enabled { get; set; } = true;

    public Material sharedMaterial {
        get => instance != null && instance_for == id ? instance : shared;
        set { shared = value; adopt(value); }
    }
    public Material material {
        get {
            if (instance != null && instance_for == id) return instance;
            if (instance != null) { shared = instance; instance = null; }
            if (shared == null) return null;
            instance = new Material(shared) { name = shared.name + " (Instance)", is_instance = true };
            instance_for = id;
            return instance;
        }
        set { shared = value; adopt(value); }
    }
    void adopt(Material m) {
        // an instance made for some renderer is used as it is (shared on purpose); an asset is copied on first access
        if (m != null && m.is_instance) { instance = m; instance_for = id; } else instance = null;
    }

    public override string describe() {
        var t = sharedMaterial?.mainTexture;
        return t != null ? t.describe_texture() : null;
    }
}

public class MeshRenderer : Renderer { }

public class Mesh : Object {
    Vector2[] uvs = new Vector2[0];
    public Vector2[] uv { get => (Vector2[])uvs.Clone(); set => uvs = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
    internal Mesh copy() => new Mesh { name = name, uvs = (Vector2[])uvs.Clone() };
    // the unit quad a MeshFilter holds when nothing else was given
    internal static Mesh quad() => new Mesh {
        name = "Quad",
        uvs = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) },
    };
}

public class MeshFilter : Component {
    Mesh own;
    int own_for;
    public Mesh mesh {
        get {
            if (own != null && own_for == id) return own;
            var src = own ?? Mesh.quad();
            own = src.copy(); own.name = src.name + " Instance"; own_for = id;
            return own;
        }
    }
}

public enum RenderMode { ScreenSpaceOverlay = 0, WorldSpace = 2 }

public class Canvas : Behaviour {
    public RenderMode renderMode { set { } }
}

public static class Gizmos {
    public static Color color { set { } }
}
}
