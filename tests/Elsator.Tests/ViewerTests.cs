/*
 * Drives the viewer end to end with gaze commands and checks what it shows, logs, posts and opens.
 * ViewerFlow holds the shared steps: lobby starts up, picks Stream or Download then Play, presses
 * OK on the keypad and waits for the lobby label and texture; show navigates to a media and waits
 * until it is active and ready. Most tests start from lobby and then look at set angles to trigger
 * hotspots, links, actions, inputs and questions; the rest set media fields directly.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The viewer as a new user reaches it: start-up, Stream, keypad OK, then the lobby media.
static class ViewerFlow {
	/// <summary>
	/// Each null-conditional step yields null while the sphere, its material or texture is missing,
	/// so polling callers keep waiting instead of throwing.
	/// </summary>
	public static string screen () => Player.find ("sphere(Clone)")?.GetComponent<Renderer> ().sharedMaterial?.mainTexture?.name;

	// Stream (or Download, then Play) on the home screen, OK on the keypad.
	public static void lobby (bool download = false) {
		Player.start ();
		Assert.True (Player.until (() => Player.find ("on_streaming") != null && Player.find ("on_download_play") == null));
		// Stream sits at yaw 9.5 and Download at -9.5 on the same pitch; after Download, Play is
		// reached at yaw 0.
		Player.run (download ? "look -9.5 3.8" : "look 9.5 3.8");
		if (download) {
			// Download is given up to 30 for Play to appear.
			Assert.True (Player.until (() => Player.find ("on_download_play") != null, 30));
			Player.run ("look 0 3.8");
		}
		Assert.True (Player.until (() => Player.find ("on_input_done") != null));
		// The OK key is gazed at a different yaw on each path, 0 after Download and 9.5 after
		// Stream.
		Player.run (download ? "look 0 -12.2" : "look 9.5 -12.2");
		Assert.True (Player.until (() => marker ("To the garden") != null && screen () == "3f9a1c0b7e21"));
	}

	public static void show (string id) {
		Player.media (id).navigate ();
		// Requires both that the media became active and that it reports ready, so later checks
		// see its loaded state.
		Assert.True (Player.until (() => ElsatorMedia.active_media == Player.media (id) && !Player.media (id).is_not_ready ()));
	}

	/// <summary>
	/// Matches only objects named "label" that are active in the hierarchy, so hidden markers with
	/// the same text are skipped.
	/// </summary>
	public static GameObject marker (string label) => Engine.all_objects ().FirstOrDefault (g => g.name == "label" && g.activeInHierarchy && g.GetComponent<Text> ().text == label);
}

public class ViewerTests {
	[Fact]
	public void the_first_media_is_shown_rotated_and_logged () {
		ViewerFlow.lobby ();
		Assert.True (Player.until (() => Player.received ("api/logging").Any (r => r.Contains ("scene_shown"))));
		var garden = Player.media ("media_garden");
		// Rotations are set before show so the cinema applies them when the media opens.
		garden.yaw = 30; garden.pitch = 10; garden.roll = 5;
		ViewerFlow.show ("media_garden");
		Assert.True (Player.until (() => ViewerFlow.screen () == "8b2d4e6f1a03"));
		var cinema = elsator_cinema.active;
		// Yaw 30 turns the yaw object by -30 about Y, pitch 10 the pitch object by -10 about Z,
		// and roll 5 the roll object by 5 about X, each within 0.1 degree.
		Assert.True (Quaternion.Angle (Quaternion.Euler (0, -30, 0), cinema.yaw_object.transform.localRotation) < 0.1f);
		Assert.True (Quaternion.Angle (Quaternion.Euler (0, 0, -10), cinema.pitch_object.transform.localRotation) < 0.1f);
		Assert.True (Quaternion.Angle (Quaternion.Euler (5, 0, 0), cinema.roll_object.transform.localRotation) < 0.1f);
		Player.run ("look 0 30", "wait 0.1");
		// Looking at pitch 30 and waiting 0.1 must leave the vision manager's x_grid at 30.
		Assert.Equal (30, VisionManager.get_instance ().x_grid);
	}

	[Fact]
	public void world_canvas_on_stereo_media_keeps_the_viewer_mono () {
		Player.start ();
		Assert.True (Player.until (() => Player.find ("on_streaming") != null));
		// Dual view and a TopBottom media would call for stereo; after apply, extraction done and
		// one step, stereo must stay off.
		Core.get_instance ().dual_view = true;
		ElsatorMedia.active_media.vrtype = "TopBottom";
		elsator_cinema.active.apply ();
		VideoManager.get_instance ().extract_zip_completed = true;
		Player.step ();
		Assert.False (StereoManager.get_instance ().get_stereo ());
	}

	[Theory]
	[InlineData ("TopBottom", "default", "360", true, false)]
	[InlineData ("", "cube", "360", false, true)]
	[InlineData ("", "default", "180", false, false)]
	[InlineData ("nonsense", "default", "360", false, false)]
	public void vr_type_follows_vrtype_then_geometry_then_panoramic (string vrtype, string geometry, string panoramic, bool stereo, bool cubic) {
		// vrtype decides first, so TopBottom is stereo; with it empty, cube geometry is cubic; 180
		// panoramic gives Single180; an unknown vrtype is neither stereo nor cubic.
		var m = new ElsatorMedia { vrtype = vrtype, geometry = geometry, panoramic = panoramic };
		Assert.Equal (stereo, m.is_stereoscopic ());
		Assert.Equal (cubic, m.is_cubic ());
		if (panoramic == "180") Assert.Equal (VRUtils.VRType.Single180, m.get_vr_type ());
	}

	[Fact]
	public void readme_path_opens_the_hotspot_then_follows_the_link () {
		ViewerFlow.lobby ();
		Player.run ("look 180 -9", "wait 3");
		Assert.Equal ("Welcome! This hotspot shows a text and an image.", Player.find ("hotspot_text").GetComponent<Text> ().text);
		Assert.Equal ("9e0f2a4c6b09", Player.find ("image").GetComponent<RawImage> ().texture?.name);
		// Gazing at the link in the hotspot moves to the garden media and closes the hotspot
		// panel.
		Player.run ("look 90 0", "wait 3");
		Assert.Equal ("8b2d4e6f1a03", ViewerFlow.screen ());
		Assert.Null (Player.find ("HotspotPanel(Clone)"));
	}

	[Fact]
	public void home_link_goes_home_and_editor_link_to_the_first_media () {
		ViewerFlow.lobby ();
		ViewerFlow.show ("media_clip");
		// The added link is gazed at yaw 270 and leads to media_lobby; the home link at pitch -54
		// returns to the home screen.
		elsator_cinema.active.add_link_to_first_media ();
		Player.run ("look 270 0");
		Assert.True (Player.until (() => ElsatorMedia.active_media == Player.media ("media_lobby")));
		Player.run ("look 0 -54");
		Assert.True (Player.until (() => Player.find ("on_streaming") != null));
	}

	[Fact]
	public void action_opens_its_web_page () {
		ViewerFlow.lobby ();
		// Counts URLs already opened so only those opened by this action are searched.
		int opened = Application.opened_urls.Count;
		ViewerFlow.show ("media_garden");
		Player.run ("look 270 0");
		Assert.True (Player.until (() => Application.opened_urls.Skip (opened).Contains ("https://www.example.com/")));
	}

	[Fact]
	public void input_plays_its_effect_and_leads_to_its_destination () {
		ViewerFlow.lobby ();
		var input = DataManager.get_instance ().inputs.First ();
		var played = false;
		// Swapping the press effect lets the test see that gazing the input applied its effect.
		input.effect_press = new PressEffect (() => played = true);
		Player.run ("look 270 9");
		Assert.True (Player.until (() => ElsatorMedia.active_media == Player.media ("media_clip")));
		Assert.True (played && input.is_true ());
	}

	class PressEffect : ElsatorEffect {
		readonly System.Action done;
		public PressEffect (System.Action done) { this.done = done; }
		/// <summary>
		/// Runs the base effect before the callback so the input's normal effect still happens.
		/// </summary>
		public override void apply () { base.apply (); done (); }
	}

	[Fact]
	public void question_at_begin_posts_the_gazed_answer () {
		ViewerFlow.lobby ();
		Assert.Equal ("How did you hear about this tour?", Player.find ("question_text").GetComponent<Text> ().text);
		Player.run ("look 0 9.5");
		Assert.True (Player.until (() => Player.received ("api/answer").Length > 0));
		// Single also asserts that exactly one answer was posted.
		var answer = Player.received ("api/answer").Single ();
		Assert.Contains ("From a friend", answer);
		Assert.Contains ("f0a1b2c3d401", answer);
		// Answering removes the question; returning to the lobby through the garden shows it
		// again.
		Assert.Null (Player.find ("question_text"));
		ViewerFlow.show ("media_garden");
		ViewerFlow.show ("media_lobby");
		Assert.NotNull (Player.find ("question_text"));
	}

	[Fact]
	public void folder_starts_its_first_media () {
		ViewerFlow.lobby ();
		var folder = new ElsatorFolder { _id = "folder_x" };
		Player.media ("media_clip").folder = "folder_x";
		// Pressing the folder, here with no argument, makes it active and starts the media whose
		// folder field matches its id.
		folder.on_focus_button_pressed (null);
		Assert.Same (folder, ElsatorFolder.active_folder);
		Assert.True (Player.until (() => ElsatorMedia.active_media == Player.media ("media_clip")));
	}

	[Fact]
	public void overlay_fades_and_loading_indicator_follows_the_media () {
		ViewerFlow.lobby ();
		var core = Core.get_instance ();
		core.overlay_text = "Hello";
		core.overlay_visibility = 1f;
		Player.step ();
		var overlay = Player.find ("overlay");
		Assert.Equal ("Hello", overlay.GetComponent<Text> ().text);
		// The overlay starts at depth 400 with its text; after 4 seconds it has moved back to
		// 1000.
		Assert.Equal (400f, overlay.transform.localPosition.z);
		Player.wait (4);
		Assert.Equal (1000f, overlay.transform.localPosition.z);
		Assert.False (Player.find ("media_loading").GetComponent<RawImage> ().enabled);
		var hotspot = DataManager.get_instance ().hotspots.First ();
		Player.run ("look 180 -9");
		Assert.True (Player.until (() => hotspot.opened != null, 3));
		var loading = hotspot.opened.transform.Find ("loading").GetComponent<Image> ();
		Player.step ();
		// One step after the hotspot opens, its loading indicator is on, and it turns off once an
		// image has loaded.
		Assert.True (loading.enabled);
		Assert.True (Player.until (() => !loading.enabled));
		// The default and fullscreen images share the indicator; the first of the two to load ends it.
		Assert.True (Player.until (() => hotspot.opened.transform.Find ("image").GetComponent<RawImage> ().texture != null));
		Player.media ("media_clip").navigate ();
		Player.step ();
		// Navigating turns the media loading indicator on within one step, and it goes off when
		// the media is ready.
		Assert.True (Player.find ("media_loading").GetComponent<RawImage> ().enabled);
		Assert.True (Player.until (() => !Player.find ("media_loading").GetComponent<RawImage> ().enabled));
	}
}
