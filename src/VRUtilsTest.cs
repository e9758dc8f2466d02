/*
 * When the component starts, it loads three sample textures from Resources by name and runs
 * VRUtils.classify on each without passing a path. Each name is logged before its texture is
 * classified. OnGUI draws nothing.
 */
using UnityEngine;

public class VRUtilsTest : MonoBehaviour {

	// Use this for initialization
	void Start () {
        classify_samples();
	}

	private void classify_samples() {
        Debug.Log("3D TV James Camerons Avatar 3d Trailer in Stereoscopic 3D 1080p TRU3D_11");
        // A resource that is missing or is not a Texture2D comes back null from the as cast, and
        // classify turns null into Single.
        Texture2D tex = Resources.Load("3D TV James Camerons Avatar 3d Trailer in Stereoscopic 3D 1080p TRU3D_11") as Texture2D;
        var type = VRUtils.classify(tex);

        Debug.Log("3D TV Tangled 3D Trailer in Stereoscopic 3D 1080p TRU3D_1000");
        tex = Resources.Load("3D TV Tangled 3D Trailer in Stereoscopic 3D 1080p TRU3D_1000") as Texture2D;
        type = VRUtils.classify(tex);

        Debug.Log("360 Heros 360 Video Scuba Diving Raw Footage 2500x1250 bit6_100");
        tex = Resources.Load("360 Heros 360 Video Scuba Diving Raw Footage 2500x1250 bit6_100") as Texture2D;
        type = VRUtils.classify(tex);
	}

	void OnGUI () {
	
	}
}
