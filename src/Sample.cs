/*
 * Takes one head-direction sample with its time offset: the head's forward vector is expressed in
 * the root's frame, rotated by -90° about Y, and turned into u and v.
 */
using UnityEngine;

public class Sample {
	public int t;
	public float head_u;
	public float head_v;

	public Sample() {

	}

	public Sample(int time, Transform root_object, Transform head_object) {
		t = time;
		var matrix = root_object.localToWorldMatrix;
		matrix = matrix * Matrix4x4.TRS (Vector3.zero, Quaternion.Euler (0, -90, 0), Vector3.one);
		var uv = ElravexUtils.spherical_to_uv (matrix.inverse.MultiplyVector (head_object.forward));
		head_u = uv.x;
		head_v = uv.y;
	}
}
