using System.Collections;
using UnityEngine;

/// <summary>
/// Loads the text at url (file:// or http) and hands it on; an error gives an empty string.
/// </summary>
public class StringLoadFromUrl : MonoBehaviour {
	public string url = string.Empty;
	public System.Action<string> action = null;

	IEnumerator Start () {
		WWW www = new WWW (url);
		yield return www;

		string text = string.Empty;
		if (string.IsNullOrEmpty (www.error)) {
			text = www.text ?? string.Empty;
		} else {
			Debug.Log ("load_string_from_url: " + url + " " + www.error);
		}

		if (action != null) {
			action (text);
		}

		Destroy (this);
	}
}
