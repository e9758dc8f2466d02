/*
 * Tests smaller parts: keypad entry that becomes the viewer id sent to the logging endpoint,
 * stereo layout classification by name and by pixels, movie list texts and URL checks, loading
 * audio from file URLs, and the plugin test screens. Each test starts from Player.reset or
 * Player.start, so statics, the persistent folder and the backend's received folder begin empty.
 * Device plugin calls are read from AndroidJavaObject.calls as strings, and the tests clear that
 * list before they act.
 */
using System;
using System.IO;
using System.Linq;
using RenderHeads.Media.AVProVideo;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MiscTests {
	[Fact]
	public void keypad_digits_typed_and_deleted_become_the_viewer_id_of_the_logs () {
		// A key fires again once the gaze has left it and come back.
		void keys (params string[] keys) {
			// away looks at 9.5/60 for 1 s to leave any key; any other name gazes at on_input_
			// plus that name.
			foreach (var key in keys) if (key == "away") Player.run ("look 9.5 60", "wait 1"); else TestFlow.gaze ("on_input_" + key);
		}
		TestFlow.to_lobby (() => {
			var input = Player.find ("input_text").GetComponent<Text> ();
			// 10 deletes a digit: 4, 2, delete, 7 gives 47, and the second 7 counts only after
			// away, giving 477. Then delete, away, delete leaves 4, and 2 makes 42.
			keys ("4", "2", "10", "7", "away", "7");
			Assert.Equal ("477", input.text);
			keys ("10", "away", "10", "2");
			Assert.Equal ("42", input.text);
		});
		// The id reaches the backend in a logging post as enduser_id 42; until's default 15 s
		// covers the post.
		Assert.True (Player.until (() => Player.received ("api/logging").Any (p => p.Contains ("\"enduser_id\":\"42\""))));
	}

	[Fact]
	public void layout_test_screen_classifies_its_samples () {
		Player.start ("VRUtilsTest");
		Player.step ();
		Assert.Empty (Engine.errors);
		// Loads a texture from Resources by name; the as cast gives null if the asset is missing
		// or not a texture.
		Func<string, Texture2D> sample = n => Resources.Load (n) as Texture2D;
		Assert.Equal (VRUtils.VRType.LeftRight, VRUtils.classify (sample ("3D TV James Camerons Avatar 3d Trailer in Stereoscopic 3D 1080p TRU3D_11")));
		Assert.Equal (VRUtils.VRType.TopBottom, VRUtils.classify (sample ("3D TV Tangled 3D Trailer in Stereoscopic 3D 1080p TRU3D_1000")));
		Assert.Equal (VRUtils.VRType.Single, VRUtils.classify (sample ("360 Heros 360 Video Scuba Diving Raw Footage 2500x1250 bit6_100")));
	}

	[Theory]
	[InlineData ("tour_360_3D.mp4", VRUtils.VRType.TopBottomSpherial)]
	[InlineData ("RealPorn_GearVR.mp4", VRUtils.VRType.TopBottom180)]
	[InlineData ("RealPorn.mp4", VRUtils.VRType.LeftRight180)]
	[InlineData ("dive 360 180.mp4", VRUtils.VRType.Spherical)]
	[InlineData ("beach 180 sbs.mp4", VRUtils.VRType.LeftRight180)]
	[InlineData ("beach 180.mp4", VRUtils.VRType.Single180)]
	[InlineData ("film 3D SBS.mp4", VRUtils.VRType.LeftRight)]
	[InlineData ("film 3d.mp4|lr", VRUtils.VRType.LeftRight)]
	[InlineData ("film.mp4|tb", VRUtils.VRType.TopBottom)]
	[InlineData ("film.mp4|flat", VRUtils.VRType.Single)]
	[InlineData ("film.mp4", VRUtils.VRType.Single)]
	public void layout_from_name_then_from_pixels (string name, VRUtils.VRType expected) {
		Player.reset ();
		// A name may carry |lr, |tb or |flat after a bar: the first part is the file name and the
		// second picks a generated picture; without a bar the image stays null and the name alone
		// decides.
		string[] p = name.Split ('|');
		Texture2D image = null;
		if (p.Length > 1) {
			// A picture of 64x32 whose halves repeat left/right (lr) or top/bottom (tb).
			image = new Texture2D (64, 32);
			for (int x = 0; x < 64; x++)
				for (int y = 0; y < 32; y++) {
					// u folds x onto 0 to 31 for lr and v folds y onto 0 to 15 for tb, so both
					// halves hold the same pixels; e.g. x=5 and x=37 both give u=5.
					int u = p[1] == "lr" ? x % 32 : x, v = p[1] == "tb" ? y % 16 : y;
					// flat paints every pixel gray.
					image.SetPixel (x, y, p[1] == "flat" ? Color.gray : new Color ((u * 7 % 13) / 13f, (v * 5 % 11) / 11f, ((u + v) % 3) / 3f));
				}
		}
		Assert.Equal (expected, VRUtils.classify (image, p[0]));
	}

	[Fact]
	public void movie_list_entry_texts () {
		Player.reset ();
		// A duration of 125000 ms shows as 02:05 (125 s is 2 min 5 s), and the mode name maps to
		// its icon path.
		var movie = new Movie { name = "Dive", mode = "TopBottomSpherial", duration = 125000 };
		// Saved first, so CreatedAt has a value for the creation text.
		movie.parse_object.SaveAsync ().Wait ();
		var ui = movie.get_ui_instance ();
		Assert.Equal ("Dive", ui.name_text);
		Assert.Equal ("Textures/filtered/icons/icon_video_top_bottom_spherical", ui.mode_rawimage);
		Assert.Equal ("02:05", ui.duration_text);
		Assert.Equal (movie.parse_object.CreatedAt.ToString (), ui.createdat_text);
		// 40,000,000 ms, over eleven hours, shows Unknown Duration instead of a time.
		movie.duration = 40000000;
		Assert.Equal ("Unknown\nDuration", movie.get_ui_instance ().duration_text);
	}

	[Fact]
	public void clip_and_download_loaded_onto_an_existing_object () {
		Player.reset ();
		string wav = Path.Combine (Application.persistentDataPath, "bell.wav");
		// A WAV header with no sample data is enough for the loader to produce a clip named after
		// the file, bell.
		File.WriteAllBytes (wav, System.Text.Encoding.ASCII.GetBytes ("RIFF\x04\0\0\0WAVE"));
		var speaker = new GameObject ("speaker");
		var source = speaker.AddComponent<AudioSource> ();
		// Both loaders act on the existing speaker; after 0.2 s the clip and the callback's url
		// are set, and find returning the same object and component shows nothing was replaced.
		source.load_from_url ("file://" + wav);
		string got = null;
		speaker.action_from_url ("file://" + wav, w => got = w.url);
		Player.wait (0.2f);
		Assert.Equal ("bell", source.clip?.name);
		Assert.Equal ("file://" + wav, got);
		Assert.Same (speaker, Player.find ("speaker"));
		Assert.Same (source, speaker.GetComponent<AudioSource> ());
	}

	[Theory]
	[InlineData ("http://media.example/v.mp4", false, true)]
	[InlineData ("https://media.example/v.mp4", false, true)]
	[InlineData ("ftp://media.example/v.mp4", false, false)]
	[InlineData ("http:media.example/v.mp4", false, false)]
	[InlineData ("http://media.example:8080/v.mp4", false, false)]
	[InlineData ("http://999.12.34.56/v.mp4", false, false)]
	[InlineData ("file:///sdcard/v.mp4", true, true)]
	public void movie_url_validity (string path, bool valid_url, bool expected) {
		// By the cases: http and https with host and path pass; other schemes, a missing //, an
		// explicit port and an address part over 255 fail; a file URL passes when valid_url is
		// already true.
		Assert.Equal (expected, new Movie { path = path, valid_url = valid_url }.check_valid_url ());
	}

	[Fact]
	public void plugin_test_screens_reach_the_device_and_play_the_test_video () {
		Player.start ("IntentPluginTest");
		// Cleared after the scene start, so only the clicks and opens below are counted.
		AndroidJavaObject.calls.Clear ();
		Player.run ("click Raise", "click Lower");
		Player.step ();
		Player.start ("IntentPluginTestGallery");
		Player.run ("open /sdcard/DCIM/dive.mp4", "click /sdcard/DCIM/dive.mp4");
		Player.step ();
		// Substring(33) drops the 33-character plugin class prefix, leaving method names;
		// constructor calls ending in <init> are filtered out, and Distinct keeps first
		// occurrences in call order.
		Assert.Equal (new[] { "volume_raise", "volume_lower", "get_path", "open_gallery" },
			AndroidJavaObject.calls.Where (c => c.StartsWith ("com.elravex.elsator.IntentPlugin.") && !c.EndsWith ("<init>")).Select (c => c.Substring (33)).Distinct ());

		Player.reset ();
		string clip = Path.Combine (Player.server_data, "media", "clip.mp4");
		// The clip is copied into the persistent folder, where the thumbnail screen lists it to be
		// clicked.
		File.Copy (clip, Path.Combine (Application.persistentDataPath, "clip.mp4"));
		Engine.load_level ("IntentPluginTestVideoThumbnail");
		Player.step ();
		Player.run ("click clip.mp4");
		Player.step ();
		Assert.Contains ("com.elravex.elsator.IntentPlugin.create_and_save_thumbnail", AndroidJavaObject.calls);
		string thumb = Path.Combine (Application.persistentDataPath, "clip.png");
		File.Copy (Path.Combine (Player.server_data, "media", "sign.png"), thumb);
		var screen = Player.find ("IntentPluginTestVideoThumbnail");
		// The device's answer is given by calling onPostExecute with a copied png, whose file name
		// becomes the material's texture name.
		screen.GetComponent<IntentPluginTestVideoThumbnail> ().onPostExecute (thumb);
		Assert.Equal ("clip.png", screen.GetComponent<Renderer> ().material.mainTexture.name);
		string received = Path.Combine (Player.server_data, "received");
		// The screen also uploads the clip; the backend stores it somewhere under received,
		// searched in all subfolders.
		Assert.True (Player.until (() => Directory.Exists (received) && Directory.GetFiles (received, "clip.mp4", SearchOption.AllDirectories).Length == 1));

		Player.start ("AVProVideoTest");
		Player.wait (0.2f);
		// The first MediaPlayer of the test scene must be playing the 3000 ms clip after 0.2 s.
		var video = Engine.all_objects ().Select (g => g.GetComponent<MediaPlayer> ()).First (p => p != null);
		Assert.True (video.Control.IsPlaying ());
		Assert.Equal (3000f, video.Info.GetDurationMs ());
	}
}
