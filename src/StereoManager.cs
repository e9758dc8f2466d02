/*
 * Switches stereo rendering on the shared materials of two named scene objects, marking one as the
 * left eye and one as the right. The shared instance is created on the first get_instance call,
 * which looks up both objects at that moment. set_stereo writes the enabled flag and the current
 * offset to both materials.
 */
using UnityEngine;

public class StereoManager
{
	protected static StereoManager instance = null;
	private Material left_material;
	private Material right_material;
	private bool stereo_enabled;
	public float offset = 35;

	private StereoManager ()
	{
		init ();
	}

	public void init ()
	{
		// GameObject.Find returns only active objects, so both objects must be active in the scene
		// when the instance is first created.
		GameObject left = GameObject.Find ("StereoManagerLeft");
		// Using sharedMaterial means the settings reach every renderer that uses the same
		// material.
		left_material = left.GetComponent<Renderer> ().sharedMaterial;
		left_material.SetInt ("_ForceRightEnabled", 0);

		GameObject right = GameObject.Find ("StereoManagerRight");
		right_material = right.GetComponent<Renderer> ().sharedMaterial;
		right_material.SetInt ("_ForceRightEnabled", 1);
	}

	public void set_stereo (bool enabled)
	{
		stereo_enabled = enabled;
		left_material.SetInt ("_StereoEnabled", stereo_enabled ? 1 : 0);
		right_material.SetInt ("_StereoEnabled", stereo_enabled ? 1 : 0);
		// The offset reaches the materials only through set_stereo, so changing offset has no
		// effect until that is called again.
		left_material.SetFloat ("_StereoOffset", offset);
		right_material.SetFloat ("_StereoOffset", offset);
	}

	public bool get_stereo ()
	{
		return stereo_enabled;
	}

	public static StereoManager get_instance ()
	{
		if (instance == null) {
			instance = new StereoManager ();
		}

		return instance;
	}
}
