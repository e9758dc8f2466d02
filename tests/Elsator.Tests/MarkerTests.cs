/*
 * Drives the example tour through the Player host helpers and checks timed playback: the looping
 * clip on the sphere, what happens at video end, subtitles, link markers and hotspots with show or
 * play times, hotspots opened by gaze, and spatial audio. Most tests go through clip, which enters
 * the lobby, lets the caller edit the clip's media data, then gazes at the lobby's input and waits
 * until that clip is active and playing. Data edits go to DataManager's objects before the media
 * they affect is shown, and the tests then check the scene objects built from them. Time checks
 * read elsator_cinema's current time in milliseconds, and each wait is bounded by Player.until's
 * seconds, so a false result fails its assertion.
 */
using System.IO;
using System.Linq;
using RenderHeads.Media.AVProVideo;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MarkerTests {
	// The lobby's input leads to the clip: downloaded, then played on the sphere.
	static MediaPlayer clip (System.Action<ElsatorMedia> before = null) {
		ViewerFlow.lobby (true);
		before?.Invoke (Player.media ("media_clip"));
		Player.run ("look 270 9");
		// Waits for both the data side (the active media) and the player side (IsPlaying); the ?.
		// with == true treats a missing player as not ready yet.
		Assert.True (Player.until (() => ElsatorMedia.active_media == Player.media ("media_clip") && elsator_cinema.active.active_media_player?.IsPlaying () == true));
		return elsator_cinema.active.active_media_player;
	}

	/// <summary>
	/// Reads the active object named subtitle; if none is active, find returns null and
	/// GetComponent throws.
	/// </summary>
	static string subtitle () => Player.find ("subtitle").GetComponent<Text> ().text;

	// A packaged video over 1 GB: the downloaded copy moved into the streaming assets.
	static void packaged_large (ElsatorMedia m) {
		// Clearing streaming and download and setting 2,000,000,000 bytes marks the file as
		// packaged and large; ensure_existence must then find it in the new streaming assets
		// folder and keep streaming false.
		m.file.streaming = m.file.download = false;
		m.file.size = 2000000000;
		// The .. puts apk beside the persistent folder inside the run folder, so the next
		// Player.reset deletes it with the run folder.
		string apk = Directory.CreateDirectory (Path.Combine (Application.persistentDataPath, "..", "apk")).FullName;
		File.Move (m.file.get_copied_path (), Path.Combine (apk, m.file.get_short_name ()));
		Core.get_instance ().streaming_assets_path = apk;
		m.file.ensure_existence ();
		Assert.False (m.file.streaming);
	}

	[Theory]
	[InlineData (false)]
	[InlineData (true)]
	public void video_plays_on_the_sphere_and_loops (bool packaged) {
		// The same file ending is expected whether the clip plays from its downloaded copy or from
		// the packaged one.
		var player = clip (packaged ? packaged_large : null);
		Assert.EndsWith ("5c7e9a1b3d05.mp4", player.opened_path);
		// Exactly one MediaPlayer on the object: opening the clip reuses the component instead of
		// adding another.
		Assert.Single (player.gameObject.GetComponents<MediaPlayer> ());
		Assert.Equal (3000f, player.GetDurationMs ());
		float last = 0;
		// The lambda stores each frame's time in last and turns true on the first frame the time
		// is below the previous one, i.e. the 3000 ms clip wrapped; e.g. 2967 then 33 returns
		// true, within 4 s.
		Assert.True (Player.until (() => { float t = player.GetCurrentTimeMs (), was = last; last = t; return t < was; }, 4));
		Assert.True (player.IsPlaying ());
		// Right after the wrap the cinema's own clock must also read 0 to 100 ms.
		Assert.InRange (elsator_cinema.active.get_current_time (), 0, 100);
	}

	[Theory]
	[InlineData ("stop")]
	[InlineData ("videoend")]
	public void video_end_stops_or_goes_to_the_next_media (string transition) {
		// Moves the clip to index 1 of the media list with the given transition; at its end stop
		// keeps the clip active, while videoend moves on to the next media, which in this data is
		// media_garden.
		var player = clip (m => {
			m.transition = transition;
			var medias = DataManager.get_instance ().medias;
			medias.Remove (m);
			medias.Insert (1, m);
		});
		// Up to 4 s for the 3000 ms clip to stop; the extra step lets the transition run before
		// the active media is read.
		Assert.True (Player.until (() => !player.IsPlaying (), 4));
		Player.step ();
		var expected = transition == "stop" ? "media_clip" : "media_garden";
		Assert.Equal (expected, ElsatorMedia.active_media._id);
	}

	[Fact]
	public void subtitle_lines_follow_the_video_and_restart_on_loop () {
		clip ();
		// The trailing newline is part of each line. Seeing the first line again after the second,
		// within 2 s each, shows the subtitles restart when the clip loops.
		Assert.True (Player.until (() => subtitle () == "Welcome to the example tour.\n", 1));
		Assert.True (Player.until (() => subtitle () == "Look around, then follow a link.\n", 2));
		Assert.True (Player.until (() => subtitle () == "Welcome to the example tour.\n", 2));
		Assert.True (Player.until (() => subtitle () == "Look around, then follow a link.\n", 2));
	}

	[Fact]
	public void markers_show_and_hide_at_their_times_and_rearm_on_loop () {
		GameObject marker = null;
		clip (m => {
			var link = DataManager.get_instance ().links.First (l => l._id == "link_clip_lobby");
			// The lobby link is set to show on the clip only from 1000 to 2000 ms.
			link.use_show_start = true; link.show_start = 1000;
			link.use_show_end = true; link.show_end = 2000;
		});
		// shown caches the first marker it finds in marker, so it stays true after the marker is
		// hidden; later checks therefore call ViewerFlow.marker directly.
		bool shown () => (marker = marker ?? ViewerFlow.marker ("Back to the lobby")) != null;
		int time () => elsator_cinema.active.get_current_time ();
		Assert.True (time () < 1000 && !shown ());
		Assert.True (Player.until (shown, 2));
		// Each boundary must be met within 100 ms, about three 1/30 s frames.
		Assert.InRange (time (), 1000, 1100);
		Assert.True (Player.until (() => ViewerFlow.marker ("Back to the lobby") == null, 2));
		Assert.InRange (time (), 2000, 2100);
		// The time falling under 500 marks the loop; the marker is absent again and returns once
		// the time passes 1000 ms.
		Assert.True (Player.until (() => time () < 500, 2));
		Assert.Null (ViewerFlow.marker ("Back to the lobby"));
		Assert.True (Player.until (() => ViewerFlow.marker ("Back to the lobby") != null, 2));
	}

	[Fact]
	public void timed_hotspot_opens_at_play_start_and_closes_at_play_end () {
		ViewerFlow.lobby ();
		var hotspot = DataManager.get_instance ().hotspots.First ();
		// The first hotspot gets play times of 500 and 1500 ms, applied when the lobby is shown
		// again.
		hotspot.use_play_start = true; hotspot.play_start = 500;
		hotspot.use_play_end = true; hotspot.play_end = 1500;
		ViewerFlow.show ("media_lobby");
		Assert.True (Player.until (() => hotspot.opened != null, 2));
		Assert.InRange (elsator_cinema.active.get_current_time (), 500, 600);
		Assert.True (Player.until (() => hotspot.opened == null, 2));
		Assert.InRange (elsator_cinema.active.get_current_time (), 1500, 1600);
		// It stays closed for a further second after its play end.
		Player.wait (1);
		Assert.Null (hotspot.opened);
		// Shown at its start time, then hidden behind its purchase question.
		hotspot.use_play_start = hotspot.use_play_end = false;
		hotspot.use_show_start = hotspot.purchase_required = true;
		// Going to the garden and back shows the lobby again, so the changed flags take effect.
		ViewerFlow.show ("media_garden");
		ViewerFlow.show ("media_lobby");
		Player.run ("look 180 -9");
		// Looking at the hotspot brings up the purchase question within 3 s.
		Assert.True (Player.until (() => Player.find ("StickDialog(Clone)") != null, 3));
		Player.run ("look 180 30", "wait 0.5");
		Assert.Null (ViewerFlow.marker ("Reception"));
	}

	[Fact]
	public void hotspot_opens_and_closes_by_gaze () {
		ViewerFlow.lobby ();
		var hotspot = DataManager.get_instance ().hotspots.First ();
		// The gaze at 180/-9 opens the lobby's first hotspot within 3 s.
		Player.run ("look 180 -9");
		Assert.True (Player.until (() => hotspot.opened != null, 3));
		Assert.Equal (1f, Core.get_instance ().hotspot_visibility);
		Assert.Equal ("9e0f2a4c6b09", Core.get_instance ().hotspot_image);
		// Looking away, waiting 1 s and looking back closes the open hotspot, so the gaze toggles
		// it.
		Player.run ("look 180 30", "wait 1", "look 180 -9");
		Assert.True (Player.until (() => hotspot.opened == null, 3));
		Player.step ();
		Assert.Equal (-1f, Core.get_instance ().hotspot_visibility);
		Assert.Equal ("", Player.find ("hotspot_text").GetComponent<Text> ().text);
		// Faded to zero, its audio stops.
		var audio = Player.find ("hotspot_audio").GetComponent<AudioSource> ();
		// A looping clip keeps the source playing, so only the visibility change to zero can stop
		// it.
		audio.clip = AudioClip.from_wav ("a", null);
		audio.loop = true;
		audio.Play ();
		Core.get_instance ().hotspot_visibility = 0f;
		Player.step ();
		Assert.False (audio.isPlaying);
	}

	[Fact]
	public void hotspot_video_cleared_while_it_is_extracted_ends_its_loading () {
		ViewerFlow.lobby ();
		// A packaged video over 1 GB, copied out of the package before it plays.
		var hotspot = DataManager.get_instance ().hotspots.First ();
		// The image becomes a video file of 2,000,000,000 bytes with download off, and a 16-byte
		// file with its short name is written into a new streaming assets folder.
		hotspot.image = new ElsatorFile { hash = "v1", extension = ".mp4", element = "video", size = 2000000000, download = false };
		string apk = Directory.CreateDirectory (Path.Combine (Application.persistentDataPath, "..", "apk")).FullName;
		File.WriteAllBytes (Path.Combine (apk, hotspot.image.get_short_name ()), new byte[16]);
		Core.get_instance ().streaming_assets_path = apk;
		// Extractions queue behind this gate, so none ends before the hotspot is cleared.
		var gate = new System.Threading.Tasks.TaskCompletionSource ();
		// Sets VideoManager's private extract_task by reflection; GetField returns null if the
		// field is not found, and SetValue then throws.
		typeof (VideoManager).GetField ("extract_task", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue (VideoManager.get_instance (), gate.Task);
		Player.run ("look 180 -9");
		Assert.True (Player.until (() => hotspot.opened != null, 3));
		var loading = hotspot.opened.transform.Find ("loading").GetComponent<Image> ();
		Assert.True (Player.until (() => VideoManager.get_instance ().extract_zip_started && loading.enabled, 1));
		// Each video of the opened hotspot is cleared while its extraction is held; after the gate
		// opens the loading image must still go off within 2 s.
		foreach (var video in hotspot.opened.GetComponentsInChildren<HotspotVideoBehaviour> ()) video.clear ();
		gate.SetResult ();
		Assert.True (Player.until (() => !loading.enabled, 2));
	}

	[Fact]
	public void hotspot_rules_one_open_at_a_time_children_inside_sticky_and_layout () {
		ViewerFlow.lobby ();
		var data = DataManager.get_instance ();
		var first = data.hotspots.First ();
		// A second, sticky hotspot at 60/50 with a fullscreen layout and the first one's image,
		// holding a child link to the garden at 70/50.
		var second = new ElsatorHotspot { _id = "h2", media = first.media, offset_x_ratio = 60, offset_y_ratio = 50, stick = true, use_text = true, text = "Two", layout = "fullscreen", image = first.image };
		var child = new ElsatorLink { _id = "child", media = first.media, parent_hotspot = second, label = "Inside", destination = Player.media ("media_garden"), offset_x_ratio = 70, offset_y_ratio = 50 };
		second.children.Add (child);
		data.hotspots.Add (second);
		ViewerFlow.show ("media_lobby");
		Player.run ("look 180 -9");
		Assert.True (Player.until (() => first.opened != null, 3));
		Player.run ("look 216 0");
		// Facing the second hotspot opens it and closes the first, since only one is open at a
		// time.
		Assert.True (Player.until (() => second.opened != null && first.opened == null, 3));
		Assert.NotNull (ViewerFlow.marker ("Inside"));
		Player.step ();
		var image = second.opened.GetComponentInChildren<RawImage> ();
		// In the fullscreen layout the plain image stays off, and image_fullscreen shows the
		// texture at 320x320.
		Assert.False (image.enabled);
		var full = second.opened.transform.Find ("image_fullscreen").GetComponent<RawImage> ();
		Assert.True (Player.until (() => full.texture != null, 3));
		Assert.True (full.enabled);
		Assert.Equal (new Vector2 (320, 320), full.rectTransform.sizeDelta);
		var text = second.opened.GetComponentInChildren<HotspotTextBehaviour> ().GetComponent<Text> ();
		// With visibility set straight to -1, the sticky hotspot's text still shows at full alpha.
		Core.get_instance ().hotspot_visibility = -1f;
		Player.step ();
		Assert.Equal ("Two", text.text);
		Assert.Equal (1f, text.color.a);
		// Closing the hotspot removes its child link's marker.
		second.close ();
		Player.step ();
		Assert.Null (ViewerFlow.marker ("Inside"));
		// With the clip's file as image and download off, the reopened hotspot uses
		// video_fullscreen, scaled to 32 on y and opened from a path ending in hls_2M.m3u8, while
		// the plain video renderer stays off.
		second.image = Player.media ("media_clip").file;
		second.image.download = false;
		Player.run ("look 180 30", "wait 1", "look 216 0");
		Assert.True (Player.until (() => second.opened != null, 3));
		var video = second.opened.transform.Find ("video_fullscreen");
		Assert.True (Player.until (() => video.localScale.y == 32f, 3));
		Assert.True (video.GetComponent<Renderer> ().enabled);
		Assert.EndsWith ("hls_2M.m3u8", video.GetComponent<MediaPlayer> ().opened_path);
		Assert.False (second.opened.transform.Find ("video").GetComponent<Renderer> ().enabled);
	}

	[Fact]
	public void spatial_audio_decoder_follows_the_video_clock_and_the_head () {
		// Gives the clip a spatial audio file; the decoder found among all objects must load
		// tbe01.tbe, play, and have its external clock pass 1000 ms within 2 s.
		clip (m => m.spatial_audio = new ElsatorFile { hash = "tbe01", extension = ".tbe" });
		var decoder = Engine.all_objects ().Select (g => g.GetComponent<TBE.TBSpatDecoder> ()).First (d => d != null);
		Assert.Equal ("tbe01.tbe", decoder.streamingAsset);
		Assert.True (decoder.playing);
		Assert.True (Player.until (() => decoder.external_clock_ms >= 1000, 2));
		var listener = elsator_cinema.active.head_object.GetComponent<TBE.SpatialAudioListener> ();
		// The listener on the head object takes the roll object as its root.
		Assert.Same (elsator_cinema.active.roll_object, listener.root);
		Player.run ("look 45 0");
		Player.step ();
		// After looking to 45°, the listener's forward x is about sin 45° ≈ 0.707, inside 0.69 to
		// 0.72.
		Assert.InRange (TBE.PInvAudioEngine.listener_forward.x, 0.69f, 0.72f);
	}
}
