/*
 * Each frame, sends this object's forward and up directions to the native spatial audio engine as
 * the listener orientation, expressed in root's local space when root is set.
 */
using UnityEngine;

namespace TBE
{
	public class SpatialAudioListener: MonoBehaviour
	{
		public GameObject root;
		TBVector3 ForwardVec;
		TBVector3 UpVec;

	    void Awake() {

	    }

	    void Update() {
	    	Vector3 forward = transform.forward;
	    	Vector3 up = transform.up;
	    	if (root != null) {
		    	// MultiplyVector ignores translation, so only rotation and scale are undone. If
		    	// root is scaled, the resulting vectors are not unit length.
		    	forward = root.transform.localToWorldMatrix.inverse.MultiplyVector(forward);
		    	up = root.transform.localToWorldMatrix.inverse.MultiplyVector(up);
		    }
	    	ForwardVec.set(forward.x, forward.y, forward.z);
	    	UpVec.set(up.x, up.y, up.z);
	        PInvAudioEngine.setListenerOrientation(ForwardVec, UpVec);
	    }
	}
}
