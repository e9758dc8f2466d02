using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class GameObjectLoadExtension {

	/// <summary>
	/// Loads the image at the URL into the object's renderer material, then calls done.
	/// </summary>
	public static void load_from_url(this GameObject go, string url, System.Action done = null) {
		var c = go.AddComponent<TextureLoadFromUrl> ();
		c.url = url;
		c.action = done;
	}

	public static void load_from_url(this RawImage raw_image, string url, System.Action done = null) {
		var c = raw_image.gameObject.AddComponent<RawImageLoadFromUrl> ();
		c.url = url;
		c.action = done;
	}

	/// <summary>
	/// Fits the image into a max_size square at its texture's aspect. For example, 200x100 with
	/// max_size 80 gives 80x40.
	/// </summary>
	public static void adjust_ratio(this RawImage raw_image, float max_size) {
		if (raw_image.texture == null || raw_image.texture.width <= 0 || raw_image.texture.height <= 0) {
			return;
		}
		float ratio = (float)raw_image.texture.width / raw_image.texture.height;
		if (ratio >= 1f) {
			raw_image.rectTransform.sizeDelta = new Vector2 (max_size, max_size / ratio);
		} else {
			raw_image.rectTransform.sizeDelta = new Vector2 (max_size * ratio, max_size);
		}
	}

	/// <summary>
	/// A UI click on the object's Button (with search_children, also one below it) calls
	/// instance.on_focus_button_pressed(go). The gaze press is left alone: every caller gives
	/// the FocusButtonBehaviour its own on_pressed_action.
	/// </summary>
	public static void SetInstance<T>(this GameObject go, T instance, bool search_children = true) {
		Button button = search_children ? go.GetComponentInChildren<Button> () : go.GetComponent<Button> ();
		MethodInfo method = instance.GetType ().GetMethod ("on_focus_button_pressed", new System.Type[] { typeof(GameObject) });
		if (button == null || method == null) {
			Debug.Log ("SetInstance: no Button or no on_focus_button_pressed for " + go.name);
			return;
		}
		button.onClick.AddListener (() => method.Invoke (instance, new object[] { go }));
	}
}
