// Stand-in for the Elravex VR rig (Cardboard-style camera rig): the rig components hold their
// settings; ElravexHead follows its target transform, which the host turns in place of a gyroscope.
using UnityEngine;

public class Elravex : MonoBehaviour {
    public bool VRModeEnabled { set { } }
    public bool use_distortion_correction;
    public bool initialized;
    public void init() { initialized = true; }
}

public class ElravexHead : MonoBehaviour {
    public Transform target;

    // Both passes, so the head is current for other Updates and after them.
    void Update() => follow();
    void LateUpdate() => follow();
    void follow() { if (target != null) transform.rotation = target.rotation; }
}

public class ElravexStereoController : MonoBehaviour { }

public class ElravexEKFTracker : MonoBehaviour {
    // The tracker's current facing becomes forward.
    public void reset() { transform.localRotation = Quaternion.identity; }
}

public class ElravexTouchLookRoot : MonoBehaviour {
    // Drops the touch-drag rotation.
    public void reset() { transform.localRotation = Quaternion.identity; }
}

public static class ElravexUtils {
    // u in [0,1] turns round the horizon from straight ahead (+Z, u=0) to the right (+X, u=0.25); v in [0,1] from bottom (-Y) to top (+Y), horizon at 0.5.
    public static Vector3 uv_to_spherical(float radius, float u, float v) {
        float yaw = u * 2f * Mathf.PI, lat = (v - 0.5f) * Mathf.PI;
        return new Vector3(radius * Mathf.Cos(lat) * Mathf.Sin(yaw), radius * Mathf.Sin(lat), radius * Mathf.Cos(lat) * Mathf.Cos(yaw));
    }

    public static Vector2 spherical_to_uv(Vector3 p) {
        float r = p.magnitude;
        if (r <= 0f) return new Vector2(0f, 0.5f);
        float u = Mathf.Atan2(p.x, p.z) / (2f * Mathf.PI);
        if (u < 0f) u += 1f;
        float v = Mathf.Asin(Mathf.Clamp(p.y / r, -1f, 1f)) / Mathf.PI + 0.5f;
        return new Vector2(u, v);
    }
}
