/*
 * Tests the screens around the viewer: branding navigation and the back button, QR codes that load
 * a bundle in the editor, feedback, shared and opened movie files, stored viewer settings, and the
 * headset rig and head tracking picked per platform. viewer resets the program, runs an optional
 * setup, then loads elsator_awake and waits for the cinema and its roll object, so a setup must
 * change files or static state that startup reads. with_branding rewrites the cached data with one
 * extra branding at the head of the brandings list. Tests that change the platform or gyroscope
 * support set them back in finally.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ScreenTests {
	static bool shown (string name) => Player.find (name) != null;
	/// <summary>
	/// The viewer settings file in the persistent folder, read at start and written on quit.
	/// </summary>
	static string storable => Path.Combine (Application.persistentDataPath, "Storable.txt");

	// The example tour from elsator_awake until the viewer is up; setup runs after the reset.
	static void viewer (Action setup = null) {
		Player.reset ();
		setup?.Invoke ();
		Engine.load_level ("elsator_awake");
		// Ready once elsator_cinema.active is set and an active object named roll exists; one more
		// frame follows.
		Assert.True (Player.until (() => elsator_cinema.active != null && shown ("roll")));
		Player.step ();
	}

	static void with_branding (string json) {
		// Inserts the given object first in the brandings array of the example data and writes the
		// result to the cache; single quotes in the argument become double quotes.
		File.WriteAllText (TestData.cache, TestData.example.Replace ("\"brandings\": [", "\"brandings\": [" + json.Replace ('\'', '"') + ","));
	}

	[Fact]
	public void escape_goes_back_to_the_previous_branding_screen () {
		viewer ();
		// Gazing at 9.5/3.8 for 3 s leads to the auth screen.
		Player.run ("look 9.5 3.8", "wait 3");
		Assert.True (Player.until (() => shown ("canvas_auth(Clone)")));
		Player.run ("key Escape");
		Assert.True (Player.until (() => shown ("canvas_download_or_streaming(Clone)") && !shown ("canvas_auth(Clone)")));
		Assert.Equal ("branding_home_download", ElsatorBranding.active_branding._id);
		// Escape on the download-or-streaming screen leaves it in place.
		Player.run ("key Escape", "wait 1");
		Assert.True (shown ("canvas_download_or_streaming(Clone)"));
	}

	[Theory]
	[InlineData ("", true)]
	[InlineData ("{'_id': 'b', 'branding_level_id': 294, 'enable': true}", true)]
	[InlineData ("{'_id': 'b', 'branding_level_id': 294, 'enable': false}", false)]
	public void back_button_follows_branding_294 (string branding, bool visible) {
		// The empty case keeps the data as is and the back button shows; otherwise the added
		// branding's enable flag decides.
		viewer (() => { if (branding != "") with_branding (branding); });
		Assert.Equal (visible, shown ("canvas_back"));
	}

	[Fact]
	public void editor_qr_code_loads_the_latest_bundle_and_links_the_first_media () {
		// The backend's latest bundle gets a later date and a renamed lobby, and is deleted in
		// finally so other tests see the example data.
		string latest = Path.Combine (Player.server_data, "bundles", "testa-latest.json");
		try {
			viewer (() => Application.isEditor = true);
			File.WriteAllText (latest, TestData.example.Replace ("2024-01-01", "2099-01-01").Replace ("\"Lobby\"", "\"Latest lobby\""));
			int links = Engine.all_objects ().Count (g => g.GetComponent<FocusButtonBehaviour> () != null);
			// A three-part code triggers the update; the ignored cases below have one, two or four
			// parts.
			elsator_cinema.active.on_qrcode_changed ("key:secret:project_example");
			Assert.True (Player.until (() => !ElsatorBundle.updating));
			Assert.Equal ("Latest lobby", DataManager.get_instance ().medias[0].label);
			// More focus buttons than before show that links were built from the new data.
			Assert.True (Engine.all_objects ().Count (g => g.GetComponent<FocusButtonBehaviour> () != null) > links);
		} finally {
			File.Delete (latest);
		}
	}

	[Theory]
	[InlineData ("project_example")]
	[InlineData ("key:project_example")]
	[InlineData ("a:b:c:d")]
	public void other_qr_codes_are_ignored (string qrcode) {
		viewer (() => Application.isEditor = true);
		elsator_cinema.active.on_qrcode_changed (qrcode);
		// The update never starts and the data stays initialized.
		Assert.False (ElsatorBundle.updating);
		Assert.True (DataManager.get_instance ().initialized);
	}

	[Theory]
	[InlineData ("Great tour", "elsator_feedback_completed")]
	[InlineData ("", "elsator_feedback")]
	public void feedback_is_saved_and_shown_on_the_completed_screen (string text, string scene) {
		Player.start ("elsator_feedback");
		// type fills feedback_text, and looking down at 0/-30 for 4 s submits it.
		Player.run ("type feedback_text " + text, "look 0 -30", "wait 4");
		Assert.Equal (scene, Application.loadedLevelName);
		string saved = Path.Combine (Application.persistentDataPath, "parse", "Feedback");
		// Empty text neither leaves the screen nor saves; the typed text is then submitted after
		// looking up and down again.
		if (text == "") {
			Assert.False (Directory.Exists (saved));
			text = "Later";
			Player.run ("type feedback_text " + text, "look 0 0", "wait 1", "look 0 -30", "wait 4");
			Assert.Equal ("elsator_feedback_completed", Application.loadedLevelName);
		}
		Assert.Equal (text, Player.find ("feedback_result_text").GetComponent<UnityEngine.UI.Text> ().text);
		// Exactly one Feedback file is saved, and it contains the text.
		Assert.Contains (text, File.ReadAllText (Assert.Single (Directory.GetFiles (saved))));
	}

	[Fact]
	public void shared_movie_screen_shows_the_file_uploads_its_thumbnail_and_opens_the_viewer () {
		viewer ();
		string movie = Path.Combine (Application.persistentDataPath, "shared", "My clip.mp4");
		Directory.CreateDirectory (Path.GetDirectoryName (movie));
		File.Copy (Path.Combine (Player.server_data, "media", "clip.mp4"), movie);
		AndroidJavaObject.calls.Clear ();
		Player.run ("open file://" + movie);
		// Opening a file URL starts the shared movie screen, which asks the device for a
		// thumbnail.
		Assert.True (Player.until (() => AndroidJavaObject.calls.Contains ("com.elravex.elsator.IntentPlugin.create_and_save_thumbnail")));
		Assert.Equal ("My clip.mp4", Player.find ("movie_file_name_text").GetComponent<UnityEngine.UI.Text> ().text);
		// The device's answer: the thumbnail it saved.
		string thumbnail = VideoThumbnailRawImage.get_save_path (movie);
		Directory.CreateDirectory (Path.GetDirectoryName (thumbnail));
		File.Copy (Path.Combine (Player.server_data, "media", "sign.png"), thumbnail, true);
		// Calls the plugin's callback as the device would, with the copied png as the thumbnail.
		IntentPlugin.get_instance ().on_post_execute_thumbnail (thumbnail);
		Assert.Equal (32, Player.find ("thumbnail_raw_image").GetComponent<UnityEngine.UI.RawImage> ().texture.width);
		// The thumbnail upload lands under the bucket's folder on the backend; then the viewer
		// loads and active_shared_movie is cleared.
		Assert.True (Player.until (() => Player.received (AWSUtils.get_instance ().bucket).Length == 1));
		Assert.True (Player.until (() => Application.loadedLevelName == "elsator_cinema"));
		Assert.False (Core.get_instance ().active_shared_movie);
	}

	[Theory]
	[InlineData ("file:///sdcard/My%20Movies/clip.mp4", "/sdcard/My Movies/clip.mp4")]
	[InlineData ("/sdcard/clip.mp4", "/sdcard/clip.mp4")]
	[InlineData ("file:///sdcard/elravex-failed.mp4", "")]
	public void files_opened_from_other_apps_raise_the_decoded_path (string intent, string path) {
		viewer ();
		Player.run ("open " + intent);
		Player.step ();
		Assert.Equal ("", IntentPlugin.get_instance ().get_path ());
		Assert.Equal (path, Core.get_instance ().active_movie_path);
		Assert.Equal (path != "", Core.get_instance ().active_shared_movie);
	}

	[Theory]
	[InlineData ("{\"fov\": 70, \"headtracking_mode\": 2, \"use_sticky_screen\": true}", 70f)]
	[InlineData ("{not json", 90f)]
	public void viewer_settings_are_kept_across_starts (string stored, float fov) {
		// Valid JSON gives fov 70, sticky screen and mode 2; unparsable text leaves fov 90 and
		// mode 0. Quit writes the settings back, so the file then holds the fov of 80.
		viewer (() => File.WriteAllText (storable, stored));
		Assert.Equal (fov, Core.get_instance ().fov);
		Assert.Equal (fov == 70f, Core.get_instance ().use_sticky_screen);
		Core.get_instance ().fov = 80f;
		Application.Quit ();
		var kept = simple_json.JsonFill.create<CoreStorable> (File.ReadAllText (storable));
		Assert.Equal (80f, kept.fov);
		Assert.Equal (fov == 70f ? 2 : 0, kept.headtracking_mode);
	}

	[Theory]
	[InlineData ("cardboard", "cardboard_head", "Elravex")]
	[InlineData ("gearvr", "LeftEyeAnchor", "OVRCameraRig")]
	[InlineData ("googlevr", "gvr_camera", "GvrViewerMain")]
	[InlineData ("vive", "cardboard_head", "[SteamVR]")]
	public void headset_rig_follows_the_platform (string platform, string head, string rig) {
		// The platform is set on Core before the scene loads; each row gives the head object and
		// rig it builds, only cardboard shows the cardboard QR code without the other, and vive
		// turns the head component off.
		viewer (() => Core.get_instance ().platform = platform);
		Assert.Equal (head, elsator_cinema.active.head_object.name);
		Assert.True (shown (rig));
		Assert.Equal (platform == "cardboard", Engine.all_objects ().Any (g => g.name == "cardboard_qrcode") && !Engine.all_objects ().Any (g => g.name == "ovr_qrcode"));
		Assert.Equal (platform != "vive", elsator_cinema.active.cardboard_head.GetComponent<ElravexHead> ().enabled);
	}

	[Theory]
	[InlineData (0, true, "ekf_head")]
	[InlineData (2, true, "gyro_head")]
	[InlineData (0, false, null)]
	public void head_tracking_mode_picks_the_tracker_and_the_head_resets_on_each_media (int mode, bool gyroscope, string tracker) {
		try {
			// Mode 0 uses ekf_head and mode 2 gyro_head; without a gyroscope no tracker is set.
			viewer (() => {
				SystemInfo.supportsGyroscope = gyroscope;
				File.WriteAllText (storable, "{\"headtracking_mode\": " + mode + "}");
			});
			var cinema = elsator_cinema.active;
			Assert.Equal (tracker, cinema.cardboard_head.GetComponent<ElravexHead> ().target?.name);
			Assert.Equal (gyroscope, Core.get_instance ().gyro);
			Assert.True (cinema.cardboard.initialized);
			Player.run ("look 90 0");
			// The head is turned 45° after a gaze, then navigating to the second media must reset
			// the head and the tracker to identity.
			cinema.cardboard_head.transform.rotation = Quaternion.Euler (0, 45, 0);
			DataManager.get_instance ().medias[1].navigate ();
			Player.step ();
			Assert.Equal (Quaternion.identity, cinema.cardboard_head.transform.rotation);
			if (tracker != null) Assert.Equal (Quaternion.identity, GameObject.Find (tracker).transform.rotation);
		} finally {
			SystemInfo.supportsGyroscope = true;
		}
	}

	[Fact]
	public void phone_stores_the_viewer_profile_when_home_is_not_skipped () {
		try {
			viewer (() => {
				// Android platform, with app_3d off on every template level and a device profile
				// file written before the scene loads.
				Application.platform = RuntimePlatform.Android;
				Core.get_instance ();
				foreach (var t in DataManager.get_instance ().template_levels) t.app_3d = false;
				string profile = Path.Combine (Application.persistentDataPath, "external", "Elravex", "current_device_params");
				Directory.CreateDirectory (Path.GetDirectoryName (profile));
				File.WriteAllBytes (profile, new byte[] { 0x0a, 4, (byte)'A', (byte)'c', (byte)'m', (byte)'e', 0x12, 2, (byte)'V', (byte)'1' });
			});
			// Exactly one installation JSON is saved, and it must contain cardboardDeviceParams
			// and the Acme text found in the profile bytes.
			string saved = File.ReadAllText (Directory.GetFiles (Path.Combine (Application.persistentDataPath, "parse", "_Installation"), "*.json").Single ());
			Assert.Contains ("cardboardDeviceParams", saved);
			Assert.Contains ("Acme", saved);
		} finally {
			Application.platform = RuntimePlatform.LinuxPlayer;
		}
	}
}
