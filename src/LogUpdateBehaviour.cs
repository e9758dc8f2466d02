/*
 * Feeds head-tracking sampling once per frame, after every Update call has run.
 */
using UnityEngine;

public class LogUpdateBehaviour : MonoBehaviour {

	void LateUpdate() {
		Log.logging_update ();
	}

}
