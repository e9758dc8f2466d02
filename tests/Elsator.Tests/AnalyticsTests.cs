/*
 * These tests follow the analytics path. They check how head direction becomes vision grid keys
 * and how LoggingManager batches known events and posts them to api/logging about once a second.
 * They also check that every fifth submit reads a remote instruction file that can change the
 * scene, and that head samples feed a heatmap texture and an uploaded log file when a scene ends.
 * The tests drive the app through Player and TestFlow and then read the bodies the test server
 * received.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class AnalyticsTests {
	/// <summary>
	/// The remote instruction file lives under the server data and is named with the same hash that
	/// prefixes viewing_id in the batch test. Each test that writes it deletes it in a finally
	/// block so no later test polls stale instructions.
	/// </summary>
	static string remote => Path.Combine (Player.server_data, "remote", "7e1b5a9c3d204f68.json");

	[Fact]
	public void events_posted_each_second_with_vision_grid_and_remote_change_scene () {
		TestFlow.to_lobby ();
		// Holding this direction for 1.5 s lets at least one batch with the new grid cell be
		// posted before the scene changes.
		Player.run ("look 120 40", "wait 1.5");
		File.WriteAllText (remote, "[{\"_id\": \"go_garden\", \"code\": \"change_scene\", \"media\": \"media_garden\"}]");
		try {
			// This wait is longer than the default because the remote file is only read on every
			// fifth once-a-second submit.
			Assert.True (Player.until (() => ElsatorMedia.active_media == Player.media ("media_garden"), 12));
		} finally {
			File.Delete (remote);
		}
		string[] posts = Player.received ("api/logging");
		Assert.True (posts.Length >= 2);
		// The first post holds both start_viewer and scene_shown, so the events from entering the
		// lobby travel in one batch.
		Assert.Contains ("\"start_viewer\"", posts[0]);
		Assert.Contains ("\"scene_shown\"", posts[0]);
		// Only later posts are searched for the grid change made by the look.
		Assert.Contains (posts.Skip (1), p => p.Contains ("\"vision_grid_changed\"") && p.Contains ("\"x30_y330\""));
	}

	[Fact]
	public void head_samples_heatmap_then_file_uploaded_when_the_scene_ends () {
		// Heatmap collection is switched on while the keypad is still open, so it is already in
		// effect when the lobby scene starts.
		TestFlow.to_lobby (() => DataManager.get_instance ().brandings.Add (new ElsatorBranding { branding_level_id = branding.keys.enableHeatmapCollection, enable = true }));
		Player.run ("look 30 10", "wait 1.6");
		// Sixteen hundredths of a second of samples are enough for the generated map to hold at
		// least one fully green pixel.
		Texture2D map = Log.logging_generate ();
		Assert.Equal (256, map.width);
		// Index i is read as pixel (i % 256, i / 256), so rows 0 to 127 are scanned; for example,
		// i = 300 reads pixel (44, 1).
		Assert.Contains (Enumerable.Range (0, 256 * 128), i => map.GetPixel (i % 256, i / 256).g == 1f);
		// Leaving the lobby through its marker ends the scene, and that is what triggers the
		// sample upload.
		TestFlow.gaze (TestFlow.marker ("To the garden"));
		// This picks the uploaded body whose samples belong to the lobby, ignoring uploads for
		// other media.
		System.Func<string, bool> lobby = t => t.Contains ("\"samples\"") && t.Contains ("\"media\":\"media_lobby\"");
		Assert.True (Player.until (() => Player.received ("").Any (lobby)));
		var log = JObject.Parse (Player.received ("").First (lobby));
		Assert.True (((JArray)log["samples"]).Count >= 3);
		// Exactly one head tracking log file may be left in persistent data after the upload.
		Assert.Single (Directory.GetFiles (Application.persistentDataPath, "head_tracking_log_*.txt"));
	}

	// The viewer's frames call update(); the logging storage starts here.
	static LoggingManager logging () {
		Player.start ();
		// Start waits for the app config to load and the home screen to show, so LoggingManager
		// reads a ready configuration.
		Assert.True (Player.until (() => ConfigManager.get_instance ().app_config != null && Player.find ("on_streaming") != null));
		var m = LoggingManager.get_instance ();
		m.start ();
		return m;
	}

	static void frames (int n) {
		for (int i = 0; i < n; i++) Player.step ();
	}

	static bool eventually (System.Func<bool> condition) {
		// This polls up to 100 times, 50 ms apart (about 5 s). It then evaluates the condition
		// once more, so the result reflects the final state even when the loop stops on its count.
		for (int i = 0; i < 100 && !condition (); i++) Thread.Sleep (50);
		return condition ();
	}

	[Fact]
	public void logging_batches_known_events_once_a_second () {
		var m = logging ();
		m.execute ("scene_shown", new LoggingManager.LogData ("scene_shown", Player.media ("media_lobby")));
		// on_home is executed here with a null media, but the expected log_list below does not
		// contain it.
		m.execute ("on_home", new LoggingManager.LogData ("on_home", (ElsatorMedia)null));
		m.execute ("link_selected", new LoggingManager.LogData ("link_selected", DataManager.get_instance ().links[0]));
		// action_selected carries no LogData and is still expected in the batch.
		m.execute ("action_selected");
		// Twenty-five frames fall short of the one-second interval, so nothing may be posted yet;
		// the ten frames that follow cross it.
		frames (25);
		Thread.Sleep (300);
		Assert.Empty (Player.received ("api/logging"));
		frames (10);
		Assert.True (eventually (() => Player.received ("api/logging").Length == 1));
		// Forty more frames bring no second post because no new events were queued after the first
		// batch.
		frames (40);
		Thread.Sleep (300);
		var batch = JObject.Parse (Assert.Single (Player.received ("api/logging")));
		// viewing_id joins the bundle hash, an underscore and the storage's partial viewing id.
		Assert.Equal ("7e1b5a9c3d204f68_" + m.storage.partial_viewing_id, (string)batch["viewing_id"]);
		// Events keep the order in which they were executed.
		Assert.Equal (new[] { "scene_shown", "link_selected", "action_selected" }, batch["log_list"].Select (l => (string)l["data"]["event_type"]));
		// The link event is tagged with marker_type Link in position 1.
		Assert.Equal ("Link", (string)batch["log_list"][1]["data"]["marker_type"]);
	}

	[Fact]
	public void remote_poll_every_fifth_submit_applies_each_instruction_once () {
		var m = logging ();
		// Instruction a is a change_scene to media_clip; instruction b has another code and names
		// media_garden.
		File.WriteAllText (remote, "[{\"_id\": \"a\", \"code\": \"change_scene\", \"media\": \"media_clip\"}, {\"_id\": \"b\", \"code\": \"other\", \"media\": \"media_garden\"}]");
		try {
			// The first four submits do not read the file, so no instruction id is recorded.
			for (int i = 0; i < 4; i++) m.submit ();
			Thread.Sleep (300);
			Assert.Empty (m.used_instruction_ids);
			// The fifth submit reads the file and applies a single instruction.
			m.submit ();
			Assert.True (eventually (() => m.used_instruction_ids.Count == 1));
			// The next five submits apply the second instruction.
			for (int i = 0; i < 5; i++) m.submit ();
			Assert.True (eventually (() => m.used_instruction_ids.Count == 2));
			// Five more submits add nothing, because ids already used are skipped.
			for (int i = 0; i < 5; i++) m.submit ();
			Thread.Sleep (300);
		} finally {
			File.Delete (remote);
		}
		Assert.Equal (new[] { "a", "b" }, m.used_instruction_ids);
		// Only a changes the scene. b, with its other code, does not move the viewer to
		// media_garden.
		Assert.True (Player.until (() => ElsatorMedia.active_media == Player.media ("media_clip")));
	}

	[Fact]
	public void vision_grid_rounds_to_30_degrees_and_reports_changes_only () {
		// Reset clears earlier state, so the first update below has no previous cell.
		Player.reset ();
		var keys = new List<string> ();
		EventManager.get_instance ().add_callback ("vision_grid_changed", d => keys.Add (((LoggingManager.LogData)d).vision.key));
		var v = VisionManager.get_instance ();
		// The first sample (14, 75) is not reported. (40, 100) rounds to (30, 90) and is reported.
		// (44, 80) is the same cell and is skipped. (-20, -20) rounds to (-30, -30), and y wraps
		// to 330. (-16, 14.9) gives (-30, 0). (0, -14) gives (0, 0).
		foreach (var (x, y) in new[] { (14f, 75f), (40f, 100f), (44f, 80f), (-20f, -20f), (-16f, 14.9f), (0f, -14f) }) v.update (null, x, y);
		// Rounding goes to the nearest multiple of 30. Negative y wraps into 0 to 359 while x
		// keeps its sign, so four keys result from six samples.
		Assert.Equal (new[] { "x30_y90", "x-30_y330", "x-30_y0", "x0_y0" }, keys);
	}
}
