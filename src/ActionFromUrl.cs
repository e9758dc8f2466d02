/*
 * Downloads a URL through a component that removes itself, then hands the finished WWW to a
 * callback. run creates its own GameObject and sets own_object, so the whole object is destroyed
 * afterwards. The extension method adds the component to an existing object, so only the component
 * is removed. Start runs the download as a coroutine while Update compares the elapsed time with
 * timeout.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ActionFromUrl : MonoBehaviour {
	public string url = string.Empty;
	public System.Action<WWW> action = null;
	/// <summary>
	/// Milliseconds, compared with the time elapsed since start_time; 50000 is fifty seconds.
	/// </summary>
	public int timeout = 50000;
	public int start_time;
	// Set by run (): the throwaway object goes with the component; otherwise only the component.
	public bool own_object = false;
	WWW www;

	IEnumerator Start () {
		// Start a download of the given URL
		www = new WWW (url);
		yield return www;

		if (www.error != null) {
			Debug.Log(www.error);
		}

		if (action != null) {
			action.Invoke (www);
		}

		www.Dispose ();
		Destroy (own_object ? (Object)gameObject : this);
	}

	void Update() {
		if (TimeUtils.elapsed_in_milliseconds (start_time) > timeout) {

			// On timeout the callback receives null instead of a WWW, so a callback has to handle
			// both cases.
			action.Invoke(null);

			www.Dispose ();
			Destroy (own_object ? (Object)gameObject : this);
		}
	}

	public static void run(string url, System.Action<WWW> action) {
		var obj = new GameObject ("ActionFromUrl");
		var action_comp = obj.AddComponent<ActionFromUrl> ();
		action_comp.own_object = true;
		action_comp.url = url;
		action_comp.action = action;
		action_comp.start_time = TimeUtils.now_in_milliseconds ();
	}

}

public static class ActionFromUrlExtension{

	public static void action_from_url(this GameObject go, string url, System.Action<WWW> action) {
		var action_comp = go.AddComponent<ActionFromUrl> ();
		action_comp.url = url;
		action_comp.action = action;
		action_comp.start_time = TimeUtils.now_in_milliseconds ();
	}

}
