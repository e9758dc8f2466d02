/*
 * Fetches url in a coroutine that Unity starts, puts the downloaded texture on this object's
 * RawImage, runs both callbacks and then removes itself.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class RawImageLoadFromUrl : MonoBehaviour {
	public string url = string.Empty;
	public System.Action action = null;
	public System.Action<RawImage> action_rawimage = null;


	IEnumerator Start () {
		WWW www = new WWW (url);
		yield return www;

		RawImage raw_image = gameObject.GetComponent<RawImage> ();

		// A failed load keeps the texture the image had.
		if (www.error != null) {
			Debug.Log (www.error);
		} else {
			raw_image.texture = www.texture;
		}

		if (action != null) {
			action.Invoke ();
		}

		if (action_rawimage != null) {
			action_rawimage (raw_image);
		}

		// Only this component is destroyed, so the RawImage keeps its texture.
		Destroy (this);
	}

}
