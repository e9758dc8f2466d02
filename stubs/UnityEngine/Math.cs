// Stand-in for the Unity engine (UnityEngine): vector, quaternion, matrix, colour maths as Unity defines them.
using System;
using System.Globalization;

namespace UnityEngine {

public struct Vector2 {
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
}

/// <summary>
/// There is no == operator or ToString override, unlike Unity, whose == treats vectors less than
/// 1e-5 apart as equal and whose ToString prints the components; string concatenation here gives
/// the type name.
/// </summary>
public struct Vector3 {
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public static Vector3 zero => new Vector3(0, 0, 0);
    public static Vector3 one => new Vector3(1, 1, 1);
    public static Vector3 forward => new Vector3(0, 0, 1);
    public static Vector3 up => new Vector3(0, 1, 0);
    public static Vector3 right => new Vector3(1, 0, 0);
    public float this[int i] {
        get => i == 0 ? x : i == 1 ? y : i == 2 ? z : throw new IndexOutOfRangeException("Invalid Vector3 index!");
        set { if (i == 0) x = value; else if (i == 1) y = value; else if (i == 2) z = value; else throw new IndexOutOfRangeException("Invalid Vector3 index!"); }
    }
    public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
    public float sqrMagnitude => x * x + y * y + z * z;
    public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
    public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
    public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
    public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
}

public struct Quaternion {
    public float x, y, z, w;
    public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
    public static Quaternion identity => new Quaternion(0, 0, 0, 1);

    static Quaternion axis(float deg, int a) {
        double h = deg * Mathf.Deg2Rad * 0.5; float s = (float)Math.Sin(h), c = (float)Math.Cos(h);
        return a == 0 ? new Quaternion(s, 0, 0, c) : a == 1 ? new Quaternion(0, s, 0, c) : new Quaternion(0, 0, s, c);
    }
    // Unity order: rotate about Z, then X, then Y.
    public static Quaternion Euler(float x, float y, float z) => axis(y, 1) * axis(x, 0) * axis(z, 2);
    public static Quaternion Euler(Vector3 e) => Euler(e.x, e.y, e.z);
    public static Quaternion AngleAxis(float deg, Vector3 ax) {
        ax = ax.normalized; double h = deg * Mathf.Deg2Rad * 0.5; float s = (float)Math.Sin(h);
        return new Quaternion(ax.x * s, ax.y * s, ax.z * s, (float)Math.Cos(h));
    }
    public Vector3 eulerAngles {
        get {
            Vector3 f = this * Vector3.forward, u = this * Vector3.up, r = this * Vector3.right;
            // matrix R = Ry*Rx*Rz with columns r,u,f: m12 = u.z... use rows
            float m12 = f.y;            // R[1][2]
            float ex, ey, ez;
            if (Math.Abs(m12) < 0.9999f) {
                ex = (float)Math.Asin(-Mathf.Clamp(m12, -1, 1));
                ey = (float)Math.Atan2(f.x, f.z);   // R[0][2], R[2][2]
                ez = (float)Math.Atan2(r.y, u.y);   // R[1][0], R[1][1]
            } else {
                ex = m12 < 0 ? (float)Math.PI / 2 : -(float)Math.PI / 2;
                ey = (float)Math.Atan2(-r.z, r.x);  // R[2][0], R[0][0]
                ez = 0;
            }
            return new Vector3(wrap(ex * Mathf.Rad2Deg), wrap(ey * Mathf.Rad2Deg), wrap(ez * Mathf.Rad2Deg));
        }
    }
    static float wrap(float a) { a %= 360f; if (a < 0) a += 360f; if (a >= 360f) a -= 360f; return a; }
    public static Quaternion LookRotation(Vector3 forward) => LookRotation(forward, Vector3.up);
    public static Quaternion LookRotation(Vector3 forward, Vector3 up) {
        if (forward.sqrMagnitude < 1e-12f) { Debug.Log("Look rotation viewing vector is zero"); return identity; }
        Vector3 f = forward.normalized, r = Vector3.Cross(up, f);
        if (r.sqrMagnitude < 1e-12f) {
            // forward parallel to up: take the shortest rotation from +Z
            return FromToRotation(Vector3.forward, f);
        }
        r = r.normalized; Vector3 u = Vector3.Cross(f, r);
        return from_basis(r, u, f);
    }
    internal static Quaternion from_basis(Vector3 r, Vector3 u, Vector3 f) {
        // columns r,u,f; m[row][col]
        float m00 = r.x, m01 = u.x, m02 = f.x, m10 = r.y, m11 = u.y, m12 = f.y, m20 = r.z, m21 = u.z, m22 = f.z;
        float tr = m00 + m11 + m22; Quaternion q;
        if (tr > 0) { float s = (float)Math.Sqrt(tr + 1) * 2; q = new Quaternion((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, 0.25f * s); }
        else if (m00 > m11 && m00 > m22) { float s = (float)Math.Sqrt(1 + m00 - m11 - m22) * 2; q = new Quaternion(0.25f * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s); }
        else if (m11 > m22) { float s = (float)Math.Sqrt(1 + m11 - m00 - m22) * 2; q = new Quaternion((m01 + m10) / s, 0.25f * s, (m12 + m21) / s, (m02 - m20) / s); }
        else { float s = (float)Math.Sqrt(1 + m22 - m00 - m11) * 2; q = new Quaternion((m02 + m20) / s, (m12 + m21) / s, 0.25f * s, (m10 - m01) / s); }
        return q.normalized;
    }
    public static Quaternion FromToRotation(Vector3 from, Vector3 to) {
        Vector3 a = from.normalized, b = to.normalized; float d = Vector3.Dot(a, b);
        if (d < -0.999999f) { Vector3 ax = Vector3.Cross(Vector3.right, a); if (ax.sqrMagnitude < 1e-6f) ax = Vector3.Cross(Vector3.up, a); return AngleAxis(180, ax); }
        Vector3 c = Vector3.Cross(a, b); return new Quaternion(c.x, c.y, c.z, 1 + d).normalized;
    }
    public Quaternion normalized { get { float m = (float)Math.Sqrt(x * x + y * y + z * z + w * w); return m < 1e-12f ? identity : new Quaternion(x / m, y / m, z / m, w / m); } }
    public static Quaternion Inverse(Quaternion q) { float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w; return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n); }
    public static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
    public static float Angle(Quaternion a, Quaternion b) { float d = Math.Min(Math.Abs(Dot(a, b)), 1f); return d > 0.999999f ? 0 : (float)(Math.Acos(d) * 2 * Mathf.Rad2Deg); }
    public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
        a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
        a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
        a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
        a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
    public static Vector3 operator *(Quaternion q, Vector3 v) {
        float x2 = q.x * 2, y2 = q.y * 2, z2 = q.z * 2, xx = q.x * x2, yy = q.y * y2, zz = q.z * z2, xy = q.x * y2, xz = q.x * z2, yz = q.y * z2, wx = q.w * x2, wy = q.w * y2, wz = q.w * z2;
        return new Vector3((1 - (yy + zz)) * v.x + (xy - wz) * v.y + (xz + wy) * v.z,
                           (xy + wz) * v.x + (1 - (xx + zz)) * v.y + (yz - wx) * v.z,
                           (xz - wy) * v.x + (yz + wx) * v.y + (1 - (xx + yy)) * v.z);
    }
    /// <summary>
    /// The comparison is exact, as in Unity's Equals, but there is no == operator; in Unity, ==
    /// treats two rotations as equal when their dot product exceeds 0.999999.
    /// </summary>
    public override bool Equals(object o) => o is Quaternion q && x == q.x && y == q.y && z == q.z && w == q.w;
    public override int GetHashCode() => HashCode.Combine(x, y, z, w);
    public override string ToString() => "(" + Mathf.f1(x) + ", " + Mathf.f1(y) + ", " + Mathf.f1(z) + ", " + Mathf.f1(w) + ")";
}

public struct Matrix4x4 {
    public float m00, m10, m20, m30, m01, m11, m21, m31, m02, m12, m22, m32, m03, m13, m23, m33;
    public float this[int r, int c] { get => this[r + c * 4]; set => this[r + c * 4] = value; }
    public float this[int i] {
        get => i switch { 0 => m00, 1 => m10, 2 => m20, 3 => m30, 4 => m01, 5 => m11, 6 => m21, 7 => m31, 8 => m02, 9 => m12, 10 => m22, 11 => m32, 12 => m03, 13 => m13, 14 => m23, 15 => m33, _ => throw new IndexOutOfRangeException("Invalid matrix index!") };
        set { switch (i) { case 0: m00 = value; break; case 1: m10 = value; break; case 2: m20 = value; break; case 3: m30 = value; break; case 4: m01 = value; break; case 5: m11 = value; break; case 6: m21 = value; break; case 7: m31 = value; break;
                case 8: m02 = value; break; case 9: m12 = value; break; case 10: m22 = value; break; case 11: m32 = value; break; case 12: m03 = value; break; case 13: m13 = value; break; case 14: m23 = value; break; case 15: m33 = value; break; default: throw new IndexOutOfRangeException("Invalid matrix index!"); } }
    }
    public static Matrix4x4 zero => new Matrix4x4();
    public static Matrix4x4 TRS(Vector3 t, Quaternion q, Vector3 s) {
        Vector3 r = q * Vector3.right * s.x, u = q * Vector3.up * s.y, f = q * Vector3.forward * s.z;
        var m = new Matrix4x4();
        m.m00 = r.x; m.m10 = r.y; m.m20 = r.z; m.m01 = u.x; m.m11 = u.y; m.m21 = u.z; m.m02 = f.x; m.m12 = f.y; m.m22 = f.z;
        m.m03 = t.x; m.m13 = t.y; m.m23 = t.z; m.m33 = 1; return m;
    }
    public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b) {
        var m = new Matrix4x4();
        for (int r = 0; r < 4; r++) for (int c = 0; c < 4; c++) { float s = 0; for (int k = 0; k < 4; k++) s += a[r, k] * b[k, c]; m[r, c] = s; }
        return m;
    }
    public Vector3 MultiplyVector(Vector3 v) => new Vector3(m00 * v.x + m01 * v.y + m02 * v.z, m10 * v.x + m11 * v.y + m12 * v.z, m20 * v.x + m21 * v.y + m22 * v.z);
    public Vector3 MultiplyPoint3x4(Vector3 v) => MultiplyVector(v) + new Vector3(m03, m13, m23);
    public Matrix4x4 inverse {
        get {
            // Gauss-Jordan with partial pivoting; a singular matrix gives zero as in Unity.
            double[,] a = new double[4, 8];
            for (int r = 0; r < 4; r++) { for (int c = 0; c < 4; c++) a[r, c] = this[r, c]; a[r, 4 + r] = 1; }
            for (int c = 0; c < 4; c++) {
                int p = c; for (int r = c + 1; r < 4; r++) if (Math.Abs(a[r, c]) > Math.Abs(a[p, c])) p = r;
                if (Math.Abs(a[p, c]) < 1e-12) return zero;
                for (int k = 0; k < 8; k++) { double t = a[c, k]; a[c, k] = a[p, k]; a[p, k] = t; }
                double d = a[c, c]; for (int k = 0; k < 8; k++) a[c, k] /= d;
                for (int r = 0; r < 4; r++) if (r != c) { double f = a[r, c]; if (f != 0) for (int k = 0; k < 8; k++) a[r, k] -= f * a[c, k]; }
            }
            var m = new Matrix4x4(); for (int r = 0; r < 4; r++) for (int c = 0; c < 4; c++) m[r, c] = (float)a[r, 4 + c]; return m;
        }
    }
}

/// <summary>
/// There is no ToString override, so string concatenation gives the type name rather than Unity's
/// RGBA text.
/// </summary>
public struct Color {
    public float r, g, b, a;
    public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    public Color(float r, float g, float b) : this(r, g, b, 1) { }
    public static Color black => new Color(0, 0, 0, 1);
    public static Color white => new Color(1, 1, 1, 1);
    public static Color gray => new Color(0.5f, 0.5f, 0.5f, 1);
    public static Color yellow => new Color(1, 0.92156863f, 0.015686275f, 1);
    public static Color clear => new Color(0, 0, 0, 0);
}

public struct Color32 {
    public byte r, g, b, a;
    public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    static byte q(float f) => (byte)Math.Round(Mathf.Clamp01(f) * 255f);
    public static implicit operator Color32(Color c) => new Color32(q(c.r), q(c.g), q(c.b), q(c.a));
    public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
}

public struct Rect {
    public float x, y, width, height;
    public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
}

public struct Ray {
    Vector3 o, d;
    public Ray(Vector3 origin, Vector3 direction) { o = origin; d = direction.normalized; }
    public Vector3 origin => o;
    public Vector3 direction => d;
    public Vector3 GetPoint(float t) => o + d * t;
}

public static class Mathf {
    public const float PI = (float)Math.PI, Deg2Rad = PI / 180f, Rad2Deg = 180f / PI;
    internal static string f1(float v) => v.ToString("F1", CultureInfo.InvariantCulture);
    public static float Floor(float f) => (float)Math.Floor(f);
    public static int Abs(int i) => Math.Abs(i);
    public static float Clamp(float v, float lo, float hi) => v < lo ? lo : v > hi ? hi : v;
    public static float Clamp01(float v) => v < 0 ? 0 : v > 1 ? 1 : v;
    public static float Sin(float f) => (float)Math.Sin(f);
    public static float Cos(float f) => (float)Math.Cos(f);
    public static float Asin(float f) => (float)Math.Asin(f);
    public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
}

public static class Random {
    static System.Random rng = new System.Random();
    public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
    /// <summary>
    /// NextDouble never returns 1, so this value lies in [0, 1), whereas Unity's Random.value can
    /// also return 1; there is no InitState, so the sequence cannot be seeded.
    /// </summary>
    public static float value => (float)rng.NextDouble();
}
}
