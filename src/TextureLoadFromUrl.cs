/*
 * One-shot loaders fetch a URL with WWW inside Start and then remove themselves.
 * TextureLoadFromUrl sets the result as the renderer's main texture. AudioClipLoadFromUrl passes
 * the object's AudioSource and the decoded clip to a callback. Both call the plain callback before
 * the typed one and dispose the WWW afterwards.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TextureLoadFromUrl : MonoBehaviour {
	public string url = string.Empty;
	public System.Action action = null;
	public System.Action<GameObject> action_gameobject = null;


	IEnumerator Start () {
		WWW www = new WWW (url);
		yield return www;

		// A failed load keeps the texture the material had.
		if (www.error != null) {
			Debug.Log (www.error);
		} else {
			gameObject.GetComponent<Renderer> ().material.mainTexture = www.texture;
		}

		if (action != null) {
			action.Invoke ();
		}

		if (action_gameobject != null) {
			action_gameobject (gameObject);
		}

		www.Dispose ();
		Destroy (this);
	}

}

public class AudioClipLoadFromUrl : MonoBehaviour {
	public string url = string.Empty;
	public System.Action action = null;
	public System.Action<AudioSource, AudioClip> action_audiosource = null;


	IEnumerator Start () {
		// Start a download of the given URL
		WWW www = new WWW (url);
		yield return www;

		AudioSource audio_source = gameObject.GetComponent<AudioSource> ();

		if (action != null) {
			action.Invoke ();
		}

		if (action_audiosource != null) {
			action_audiosource (audio_source, www.GetAudioClip ());
		}

		www.Dispose ();
		Destroy (this);
	}

}

public static class AudioSourceExtension{

	public static void load_from_url(this AudioSource audio_source, string url, System.Action action = null) {
		var c = audio_source.gameObject.AddComponent<AudioClipLoadFromUrl> ();
		c.url = url;
		c.action = action;
		// The typed callback just assigns the clip, so the caller's action only signals that
		// loading has finished.
		c.action_audiosource = (source, clip) => source.clip = clip;
	}

}
