// The host's scene files: each scene's objects as its scene file holds them, built when the engine
// loads the scene (Engine.scene_builder). Fields are assigned as the scene file would before Awake.
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes {
	// false: no such scene in the build.
	public static bool build (string name) {
		switch (name) {
		case "elsator_awake": rig<elsator_awake> (name); page (); return true;
		case "elsator_begin": rig<elsator_begin> (name); page (); return true;
		case "elsator_cinema": cinema (); return true;
		case "elsator_feedback": feedback (); return true;
		case "elsator_feedback_completed":
			rig<elsator_feedback_completed> (name);
			ui<Text> ("feedback_result_text", page (), 0, 0, 400);
			return true;
		case "elsator_advertisement":
			rig<elsator_advertisement> (name);
			var canvas = page ();
			ui<Text> ("movie_file_name_text", canvas, 0, 150, 400);
			ui<RawImage> ("thumbnail_raw_image", canvas, 0, 0, 400);
			return true;
		// Plug-in test scenes: a camera and the test component.
		case "IntentPluginTest": test<IntentPluginTest> (name); return true;
		case "IntentPluginTestGallery": test<IntentPluginTestGallery> (name); return true;
		case "IntentPluginTestVideoThumbnail": screen (test<IntentPluginTestVideoThumbnail> (name).gameObject); return true;
		case "AVProVideoTest":
			// The sphere the test video plays on, and the example data's clip.
			screen (obj ("sphere", null, 0, 0, 0));
			test<AVProVideoTest> (name).path = "file://" + Path.GetFullPath (Path.Combine (Application.streamingAssetsPath, "..", "media", "clip.mp4"));
			return true;
		case "PrototypeIndicator": test<PrototypeIndicator> (name); return true;
		case "VRUtilsTest": test<VRUtilsTest> (name); return true;
		case "LargeFileDownloaderDebug": test<LargeFileDownloaderDebug> (name); return true;
		}
		return false;
	}

	static GameObject obj (string name, GameObject parent, float x, float y, float z, bool active = true) {
		var g = new GameObject (name);
		if (parent != null) g.transform.SetParent (parent.transform, false);
		g.transform.localPosition = new Vector3 (x, y, z);
		if (!active) g.SetActive (false);
		return g;
	}

	static T ui<T> (string name, GameObject parent, float x, float y, float z) where T : Component {
		var g = obj (name, parent, x, y, z);
		g.AddComponent<RectTransform> ();
		return g.AddComponent<T> ();
	}

	// A world-space canvas around the viewer.
	static GameObject world (string name = "Canvas", GameObject parent = null) {
		var g = obj (name, parent, 0, 0, 0);
		g.AddComponent<RectTransform> ();
		g.AddComponent<Canvas> ().renderMode = RenderMode.WorldSpace;
		return g;
	}

	// The screen canvas of the non-viewer scenes, with the background image named by branding
	// level 6 (its tag, default_background).
	static GameObject page () {
		var g = world ();
		ui<RawImage> ("default_background", g, 0, 0, 500);
		return g;
	}

	static void screen (GameObject g) {
		g.AddComponent<MeshFilter> ();
		g.AddComponent<MeshRenderer> ().sharedMaterial = new Material (Shader.Find ("Unlit/Texture")) { name = g.name };
	}

	static GameObject camera (GameObject parent, string name = "Main Camera") {
		var g = obj (name, parent, 0, 0, 0);
		g.tag = "MainCamera";
		g.AddComponent<Camera> ();
		return g;
	}

	static T test<T> (string name) where T : MonoBehaviour {
		camera (null);
		return obj (name, null, 0, 0, 0).AddComponent<T> ();
	}

	// The controller and the head rigs every elsator_* scene holds: the Elravex cardboard rig (its
	// head with the main camera and the hud canvas, the gyro and EKF trackers), the Oculus, Google
	// VR and SteamVR rigs (off until the platform turns them on), the QR code prompts and the no-VR
	// text.
	static T rig<T> (string scene) where T : elsator_base {
		var c = obj (scene, null, 0, 0, 0).AddComponent<T> ();
		var root = obj ("Elravex", null, 0, 0, 0);
		c.cardboard = root.AddComponent<Elravex> ();
		c.cardboard_head = obj ("cardboard_head", root, 0, 0, 0);
		c.cardboard_head.AddComponent<ElravexHead> ();
		camera (c.cardboard_head).AddComponent<ElravexStereoController> ();
		var hud = world ("hud", c.cardboard_head);
		c.gyro_head = obj ("gyro_head", root, 0, 0, 0);
		c.ekf_head = obj ("ekf_head", root, 0, 0, 0);
		c.ekf_head.AddComponent<ElravexEKFTracker> ();

		c.ovr_object = obj ("OVRCameraRig", null, 0, 0, 0, false);
		c.ovr_object.AddComponent<OVRManager> ();
		camera (obj ("TrackingSpace", c.ovr_object, 0, 0, 0), "LeftEyeAnchor");
		c.gvr_object = obj ("GvrViewerMain", null, 0, 0, 0, false);
		c.gvr_object.AddComponent<GvrViewer> ();
		c.gvr_camera_object = camera (c.gvr_object, "gvr_camera");
		c.steamvr_core_object = obj ("[SteamVR]", null, 0, 0, 0, false);
		c.steamvr_camera_object = obj ("[CameraRig]", null, 0, 0, 0, false);

		c.cardboard_qrcode_object = obj ("cardboard_qrcode", null, 0, 0, 400, false);
		c.ovr_qrcode_object = obj ("ovr_qrcode", null, 0, 0, 400, false);
		c.text_no_vrmode_object = ui<Text> ("text_no_vrmode", hud, 0, -100, 400).gameObject;
		c.text_no_vrmode_object.SetActive (false);
		return c;
	}

	// The gaze and controller pointers of the focus buttons; without pointer objects the gaze goes
	// through the centre of the main camera and no controller is connected. On Daydream, where the
	// gaze casts no ray, the controller is connected and points where the head looks.
	static void focus_manager (GameObject head) {
		var g = obj ("FocusDataManager", null, 0, 0, 0);
		var m = g.AddComponent<FocusDataManager> ();
		m.gaze_behaviour = obj ("gaze_pointer", g, 0, 0, 0).AddComponent<ElsatorPointerGazeBehaviour> ();
		m.controller_behaviour = obj ("controller_pointer", g, 0, 0, 0).AddComponent<ElsatorPointerControllerBehaviour> ();
		if (Core.get_instance ().is_daydream ()) m.controller_behaviour.pointer = obj ("controller_laser", head, 0, 0, 10);
	}

	// The viewer: the media rotations (touch-look root > root > yaw > pitch > roll, the screens go
	// under roll), the stereo materials, the focus manager, the back button, and the hud the head
	// carries (overlay, subtitle, loading indicators, hotspot text/image/audio, focus ring).
	static void cinema () {
		var c = rig<elsator_cinema> ("elsator_cinema");
		c.head_component = c.cardboard_head.GetComponent<ElravexHead> ();
		c.root_touch_object = obj ("root_touch", null, 0, 0, 0);
		c.root_touch_object.AddComponent<ElravexTouchLookRoot> ();
		c.root_object = obj ("root", c.root_touch_object, 0, 0, 0);
		c.yaw_object = obj ("yaw", c.root_object, 0, 0, 0);
		c.pitch_object = obj ("pitch", c.yaw_object, 0, 0, 0);
		c.roll_object = obj ("roll", c.pitch_object, 0, 0, 0);
		c.spatial_audio_root_object = c.roll_object;
		obj ("log_update", null, 0, 0, 0).AddComponent<LogUpdateBehaviour> ();
		focus_manager (c.cardboard_head);

		foreach (string eye in new[] { "StereoManagerLeft", "StereoManagerRight" }) {
			var g = obj (eye, null, 0, 0, 0);
			g.AddComponent<MeshRenderer> ().sharedMaterial = new Material (Shader.Find ("Elsator/Stereo")) { name = eye };
		}

		var back = world ("canvas_back");
		back.AddComponent<canvas_back> ();
		ui<Text> ("Text", ui<FocusButtonBehaviour> ("on_back", back, 0, -300, 300).gameObject, 0, 0, 0).text = "Back";

		var hud = c.cardboard_head.transform.Find ("hud").gameObject;
		ui<OverlayBehaviour> ("overlay", hud, 0, 0, 400).gameObject.AddComponent<Text> ();
		ui<SubtitleBehaviour> ("subtitle", hud, 0, -120, 400).gameObject.AddComponent<Text> ();
		ui<SubtitleBehaviour> ("subtitle_shadow", hud, 0, -120, 401).gameObject.AddComponent<Image> ();
		ui<MediaLoadingBehaviour> ("media_loading", hud, 0, 0, 400).gameObject.AddComponent<RawImage> ();
		ui<HotspotLoadingBehaviour> ("hotspot_loading", hud, 0, 60, 400).gameObject.AddComponent<Image> ();
		ui<FocusButtonLoadingBehaviour> ("focus_loading", hud, 0, 0, 400).gameObject.AddComponent<Image> ();
		ui<HotspotBehaviour> ("hotspot_text", hud, 0, 100, 400).gameObject.AddComponent<Text> ();
		ui<HotspotBehaviour> ("hotspot_image", hud, 0, 100, 401).gameObject.AddComponent<RawImage> ();
		ui<HotspotBehaviour> ("hotspot_audio", hud, 0, 0, 0).gameObject.AddComponent<AudioSource> ();
	}

	// Feedback form: the text typed in, the send button below it (look down ~30 degrees) and the
	// loading icon shown while sending.
	static void feedback () {
		focus_manager (rig<elsator_feedback> ("elsator_feedback").cardboard_head);
		var canvas = page ();
		ui<Text> ("feedback_text", canvas, 0, 50, 400);
		var send = ui<FocusButtonBehaviour> ("on_feedback_send", canvas, 0, -200, 350);
		send.refocus = true;
		ui<Text> ("Text", send.gameObject, 0, 0, 0).text = "Send";
		ui<Image> ("loading", canvas, 0, 0, 400);
	}
}
