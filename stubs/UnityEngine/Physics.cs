// Stand-in for the Unity engine (UnityEngine): colliders, ray casts and the perspective camera.
using System;
using System.Collections.Generic;

namespace UnityEngine {

public class Collider : Component {
    /// <summary>
    /// This is always true and cannot be set, unlike Unity, where a disabled collider drops out of
    /// ray casts.
    /// </summary>
    public bool enabled { get; } = true;
    internal virtual bool raycast(Ray ray, out RaycastHit hit) { hit = default; return false; }
}

public class SphereCollider : Collider {
    public float radius { get; set; } = 0.5f;
    internal override bool raycast(Ray ray, out RaycastHit hit) {
        hit = default;
        var t = transform; var s = t.lossyScale;
        float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
        Vector3 c = t.position, oc = ray.origin - c;
        float cc = oc.sqrMagnitude - r * r;
        if (cc <= 0) return false;                 // origin inside: Unity reports no hit
        float b = Vector3.Dot(oc, ray.direction), disc = b * b - cc;
        if (disc < 0) return false;
        float d = -b - (float)Math.Sqrt(disc);
        if (d < 0) return false;
        hit = new RaycastHit { col = this, distance = d };
        return true;
    }
}

public class BoxCollider : Collider {
    public Vector3 size { get; set; } = Vector3.one;
    internal override bool raycast(Ray ray, out RaycastHit hit) {
        hit = default;
        var w2l = transform.worldToLocalMatrix;
        Vector3 o = w2l.MultiplyPoint3x4(ray.origin), d = w2l.MultiplyVector(ray.direction), h = size * 0.5f;
        if (Math.Abs(o.x) < h.x && Math.Abs(o.y) < h.y && Math.Abs(o.z) < h.z) return false;   // origin inside
        float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity; int axis = -1;
        for (int i = 0; i < 3; i++) {
            if (Math.Abs(d[i]) < 1e-12f) { if (Math.Abs(o[i]) > h[i]) return false; continue; }
            float t1 = (-h[i] - o[i]) / d[i], t2 = (h[i] - o[i]) / d[i];
            if (t1 > t2) { var x = t1; t1 = t2; t2 = x; }
            if (t1 > tmin) { tmin = t1; axis = i; }
            if (t2 < tmax) tmax = t2;
            if (tmin > tmax) return false;
        }
        if (tmin < 0 || axis < 0) return false;
        Vector3 p = transform.TransformPoint(o + d * tmin);
        hit = new RaycastHit { col = this, distance = (p - ray.origin).magnitude };
        return true;
    }
}

public struct RaycastHit {
    internal Collider col;
    public Collider collider => col;
    public float distance { get; set; }
}

public static class Physics {
    public static RaycastHit[] RaycastAll(Ray ray) => RaycastAll(ray, float.PositiveInfinity);
    public static RaycastHit[] RaycastAll(Ray ray, float maxDistance) {
        var hits = new List<RaycastHit>();
        foreach (var g in Engine.scene_objects()) {
            if (!g.activeInHierarchy) continue;
            foreach (var c in g.components)
                if (c is Collider col && !col.destroyed && col.enabled && col.raycast(ray, out var h) && h.distance <= maxDistance) hits.Add(h);
        }
        return hits.ToArray();
    }
}

public class Camera : Behaviour {
    /// <summary>
    /// The field of view and the near clip plane on the next line are fixed at Unity's defaults of
    /// 60 and 0.3 and are read-only, unlike Unity, where both can be set.
    /// </summary>
    public float fieldOfView { get; } = 60f;
    public float nearClipPlane { get; } = 0.3f;
    /// <summary>
    /// The aspect comes from the fixed Screen size, whereas Unity's Camera.aspect can also be
    /// assigned.
    /// </summary>
    public float aspect => Screen.width > 0 && Screen.height > 0 ? (float)Screen.width / Screen.height : 16f / 9f;

    public static Camera main {
        get {
            foreach (var g in Engine.scene_objects())
                if (g.tag == "MainCamera" && g.activeInHierarchy)
                    foreach (var c in g.components) if (c is Camera cam && !cam.destroyed && cam.enabled) return cam;
            return null;
        }
    }
    float tan_half => (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
    public Ray ViewportPointToRay(Vector3 v) {
        var d = new Vector3((2 * v.x - 1) * tan_half * aspect, (2 * v.y - 1) * tan_half, 1);
        var rot = transform.rotation;
        return new Ray(transform.position + rot * (d * nearClipPlane), rot * d);
    }
    public Vector3 WorldToViewportPoint(Vector3 p) {
        var l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
        if (Math.Abs(l.z) < 1e-12f) return new Vector3(0.5f, 0.5f, 0);
        return new Vector3((l.x / (l.z * tan_half * aspect) + 1) * 0.5f, (l.y / (l.z * tan_half) + 1) * 0.5f, l.z);
    }
}
}
