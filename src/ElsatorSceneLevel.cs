using Parse;

using System.Linq;
using UnityEngine;

/// <summary>
/// What the viewer scene carries besides the media (Levels/ElsatorSceneLevel): the active row, or
/// a default one when the table names none. apply dresses the root, destroy undoes it.
/// </summary>
[ParseClassName("SceneLevel")]
public class ElsatorSceneLevel {
	[ParseFieldName("active")]
	public bool active;

	/// <summary>
	/// Live from apply to destroy; it makes the video thumbnails of generic buttons.
	/// </summary>
	public VideoThumbnailRawImage video_thumbnail_manager;

	GameObject scene_object;

	static ElsatorSceneLevel default_level = new ElsatorSceneLevel ();

	public static ElsatorSceneLevel get_active () {
		ElsatorSceneLevel level = null;
		if (DataManager.get_instance ().scene_levels != null) {
			level = DataManager.get_instance ().scene_levels.FirstOrDefault (s => s.active);
		}
		return level ?? default_level;
	}

	public void apply (GameObject root) {
		destroy ();
		scene_object = new GameObject ("scene_level");
		if (root != null) {
			scene_object.transform.SetParent (root.transform);
		}
		video_thumbnail_manager = scene_object.AddComponent<VideoThumbnailRawImage> ();
	}

	public void destroy () {
		if (scene_object != null) {
			GameObject.Destroy (scene_object);
		}
		scene_object = null;
		video_thumbnail_manager = null;
	}
}
