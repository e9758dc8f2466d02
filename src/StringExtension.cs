using UnityEngine;

public static class StringExtension {
	/// <summary>
	/// Fetches the text at url with a loader component on host, then calls back with it.
	/// </summary>
	public static void load_string_from_url (this GameObject host, string url, System.Action<string> callback) {
		var loader = host.AddComponent<StringLoadFromUrl> ();
		loader.url = url;
		loader.action = callback;
	}
}
