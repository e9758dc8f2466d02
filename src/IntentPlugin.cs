using UnityEngine;
using System;
using System.IO;

/// <summary>
/// Lazily created singleton talking to the Android side of the app through its plug-in class.
/// The device keeps the path of a file opened from another app (get_path / set_path) and answers
/// through a Unity message, on_post_execute_thumbnail, once a requested thumbnail is saved.
/// </summary>
public class IntentPlugin {
	protected static IntentPlugin instance = null;

	static string plugin_class_name = "com.elravex.elsator.IntentPlugin";

	string thumbnail_save_path = string.Empty;
	GameObject thumbnail_target;
	Action<GameObject, Texture2D> thumbnail_callback;

	private IntentPlugin () {
	}

	void call (string method, params object[] args) {
		try {
			AndroidJavaClass player = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
			AndroidJavaObject activity = player.GetStatic<AndroidJavaObject> ("currentActivity");
			object[] full = new object[args.Length + 1];
			full [0] = activity;
			Array.Copy (args, 0, full, 1, args.Length);
			new AndroidJavaClass (plugin_class_name).CallStatic (method, full);
		} catch (Exception e) {
			Debug.Log ("IntentPlugin." + method + ": " + e.Message);
		}
	}

	/// <summary>
	/// The device's pending intent path; empty when none or when the device does not answer.
	/// </summary>
	public string get_path () {
		try {
			AndroidJavaClass player = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
			AndroidJavaObject activity = player.GetStatic<AndroidJavaObject> ("currentActivity");
			return new AndroidJavaClass (plugin_class_name).CallStatic<string> ("get_path", activity) ?? string.Empty;
		} catch (Exception) {
			return string.Empty;
		}
	}

	public void set_path (string path) {
		call ("set_path", path);
	}

	public void volume_raise () {
		call ("volume_raise");
	}

	public void volume_lower () {
		call ("volume_lower");
	}

	public void open_gallery () {
		call ("open_gallery");
	}

	/// <summary>
	/// Asks the device for a thumbnail of the video saved to save_path; callback(target, texture)
	/// runs when the device answers. A later request replaces a pending one.
	/// </summary>
	public void create_and_save_thumbnail (string video_path, string save_path, bool force, bool keep_ratio, GameObject target, Action<GameObject, Texture2D> callback) {
		thumbnail_save_path = save_path;
		thumbnail_target = target;
		thumbnail_callback = callback;
		call ("create_and_save_thumbnail", video_path, save_path, force, keep_ratio);
	}

	/// <summary>
	/// The device's answer: message is the saved image's path (else the requested one is used).
	/// </summary>
	public void on_post_execute_thumbnail (string message) {
		string image_path = !string.IsNullOrEmpty (message) && File.Exists (message) ? message : thumbnail_save_path;
		var callback = thumbnail_callback;
		var target = thumbnail_target;
		thumbnail_callback = null;
		thumbnail_target = null;

		if (string.IsNullOrEmpty (image_path) || !File.Exists (image_path)) {
			Debug.Log ("on_post_execute_thumbnail: no image at " + image_path);
			return;
		}
		Texture2D texture = new Texture2D (2, 2);
		if (!texture.LoadImage (File.ReadAllBytes (image_path))) {
			Debug.Log ("on_post_execute_thumbnail: unreadable image " + image_path);
			return;
		}
		texture.name = Path.GetFileName (image_path);
		if (callback != null) {
			callback (target, texture);
		}
	}

	public static IntentPlugin get_instance () {
		if (instance == null) {
			instance = new IntentPlugin ();
		}
		return instance;
	}
}
