// Stand-in for the Unity engine (UnityEngine): Transform hierarchy and RectTransform.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {

public class Transform : Component, IEnumerable {
    internal Transform parent_t;
    internal readonly List<Transform> children = new List<Transform>();
    Vector3 lpos = Vector3.zero, lscale = Vector3.one;
    Quaternion lrot = Quaternion.identity;
    protected Transform() { }

    internal virtual void copy_local(Transform o) { lpos = o.lpos; lrot = o.lrot; lscale = o.lscale; }

    public Vector3 localPosition { get => lpos; set => lpos = value; }
    public Quaternion localRotation { get => lrot; set => lrot = value.normalized; }
    public Vector3 localScale { get => lscale; set => lscale = value; }

    public Matrix4x4 localToWorldMatrix => parent_t == null ? Matrix4x4.TRS(lpos, lrot, lscale) : parent_t.localToWorldMatrix * Matrix4x4.TRS(lpos, lrot, lscale);
    public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;
    public Vector3 position {
        get => parent_t == null ? lpos : parent_t.localToWorldMatrix.MultiplyPoint3x4(lpos);
        set => lpos = parent_t == null ? value : parent_t.worldToLocalMatrix.MultiplyPoint3x4(value);
    }
    public Quaternion rotation {
        get => parent_t == null ? lrot : (parent_t.rotation * lrot).normalized;
        set => lrot = (parent_t == null ? value : Quaternion.Inverse(parent_t.rotation) * value).normalized;
    }
    public Vector3 lossyScale { get { var s = lscale; for (var p = parent_t; p != null; p = p.parent_t) s = Vector3.Scale(s, p.lscale); return s; } }
    public Vector3 forward => rotation * Vector3.forward;
    public Vector3 up => rotation * Vector3.up;

    public Vector3 TransformPoint(Vector3 p) => localToWorldMatrix.MultiplyPoint3x4(p);
    public Vector3 TransformDirection(Vector3 d) => rotation * d;

    public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
    public void LookAt(Vector3 worldPosition, Vector3 worldUp) {
        Vector3 d = worldPosition - position;
        if (d.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(d, worldUp);
    }
    public void Rotate(float x, float y, float z) => localRotation = lrot * Quaternion.Euler(x, y, z);

    public Transform parent { get => parent_t; set => SetParent(value, true); }
    public void SetParent(Transform p) => SetParent(p, true);
    public void SetParent(Transform p, bool worldPositionStays) {
        if (p == parent_t) return;
        for (var q = p; q != null; q = q.parent_t) if (q == this) { Debug.LogError("Cannot set parent to a child of itself"); return; }
        bool was = go.activeInHierarchy;
        Vector3 wp = position; Quaternion wr = rotation; Vector3 ws = lossyScale;
        parent_t?.children.Remove(this);
        parent_t = p;
        p?.children.Add(this);
        if (worldPositionStays) {
            position = wp; rotation = wr;
            var ps = p == null ? Vector3.one : p.lossyScale;
            lscale = new Vector3(ps.x != 0 ? ws.x / ps.x : 0, ps.y != 0 ? ws.y / ps.y : 0, ps.z != 0 ? ws.z / ps.z : 0);
        }
        if (go.in_scene && was != go.activeInHierarchy) Engine.activation_changed(go, !was);
    }

    public Transform GetChild(int i) => children[i];
    public Transform Find(string path) {
        Transform t = this;
        foreach (var part in path.Split('/')) {
            Transform hit = null;
            foreach (var c in t.children) if (!c.destroyed && c.go.name == part) { hit = c; break; }
            if (hit == null) return null;
            t = hit;
        }
        return t;
    }
    public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
}

public class RectTransform : Transform {
    public Vector2 sizeDelta = new Vector2(100, 100);
    /// <summary>
    /// In Unity, anchoredPosition, the anchors and the pivot drive localPosition and the rect. Here
    /// they are plain fields that do not move lpos or affect each other, and only copy_local reads
    /// them.
    /// </summary>
    public Vector2 anchoredPosition, anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f), pivot = new Vector2(0.5f, 0.5f);
    internal override void copy_local(Transform o) {
        base.copy_local(o);
        if (o is RectTransform r) { sizeDelta = r.sizeDelta; anchoredPosition = r.anchoredPosition; anchorMin = r.anchorMin; anchorMax = r.anchorMax; pivot = r.pivot; }
    }
}
}
