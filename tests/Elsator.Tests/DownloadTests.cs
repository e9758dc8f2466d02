/*
 * TestFlow holds gaze-driven steps shared by several test classes: turning the head at an object,
 * finding a marker by its label, the way from home to the lobby, and a large zero-filled file on
 * the test backend. DownloadTests covers the mobile data question before downloading media, the
 * purchase prompt, the progress overlay's cancel and next callbacks, downloading all media, and
 * incident reports for a failed download. It also tests CacheFileManager.start (its uncached
 * count, progress weighting, failure and cancel) with both the HTTP downloader and the large-file
 * queue.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Gaze and flow steps shared by the download, analytics and misc tests.
static class TestFlow {
	// Turns the head at the object and holds the gaze while its focus button fills (2 s).
	public static void gaze (GameObject g, float hold = 2.6f) {
		Vector3 d = g.transform.position - Camera.main.transform.position;
		// Yaw is atan2(x, z) and pitch is atan2(y, horizontal length), both in degrees; for
		// example, an offset of (1, 0, 1) gives yaw 45 and pitch 0.
		double yaw = Math.Atan2 (d.x, d.z) * 180 / Math.PI, pitch = Math.Atan2 (d.y, Math.Sqrt (d.x * d.x + d.z * d.z)) * 180 / Math.PI;
		// The invariant culture keeps a decimal point in the command whatever the current locale.
		Player.run (string.Format (CultureInfo.InvariantCulture, "look {0} {1}", yaw, pitch), "wait " + hold.ToString (CultureInfo.InvariantCulture));
	}

	public static void gaze (string name) {
		gaze (Player.find (name));
	}

	// The active marker whose label reads label.
	public static GameObject marker (string label) {
		GameObject g = null;
		// g is set inside the condition, so the object found in the last successful poll is
		// returned. Only active objects whose HotspotHolder label matches count.
		Assert.True (Player.until (() => (g = Engine.all_objects ().FirstOrDefault (o => o.activeInHierarchy && o.GetComponent<HotspotHolder> () != null && o.GetComponent<HotspotHolder> ().label.text == label)) != null));
		return g;
	}

	// The example's way in: Stream on the home template (nothing downloaded), then OK on the
	// keypad; before_ok runs while the keypad is open.
	public static void to_lobby (Action before_ok = null) {
		Player.start ();
		Assert.True (Player.until (() => Player.find ("on_streaming") != null));
		gaze ("on_streaming");
		Assert.True (Player.until (() => Player.find ("on_input_done") != null));
		// Choosing Stream must leave the clip undownloaded.
		Assert.False (Player.media ("media_clip").file.is_copied_path_available ());
		if (before_ok != null) before_ok ();
		gaze ("on_input_done");
		Assert.True (Player.until (() => ElsatorMedia.active_media == Player.media ("media_lobby") && Player.find ("canvas_auth(Clone)") == null));
	}

	// A file of mb megabytes on the backend, slow enough to cancel.
	public static ElsatorFile big (int mb = 32) {
		string path = Path.Combine (Player.server_data, "media", "big" + mb + ".bin");
		// The file is written once and reused; 32 MB is 32 << 20 = 33,554,432 bytes.
		if (!File.Exists (path)) File.WriteAllBytes (path, new byte[mb << 20]);
		string url = Player.api + "media/big" + mb + ".bin";
		// Contents and preview share the one URL, and size matches the bytes on disk.
		return new ElsatorFile { _id = "file_big", hash = "b1g", extension = ".bin", contents_path = url, preview_path = url, size = mb << 20, streaming = true, download = true };
	}
}

public class DownloadTests {
	[Fact]
	public void mobile_data_question_then_progress_then_destination_and_purchase_stays_unpaid () {
		TestFlow.to_lobby ();
		// The example skips home (3D home template), which never asks: an app with a home screen
		// on mobile data, with the clip to download and a paid way back.
		ElsatorTemplateLevel.get_home_template ().app_3d = false;
		// On mobile data, entering media that can be downloaded first asks whether to download it.
		Application.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
		ElsatorMedia clip = Player.media ("media_clip");
		clip.file.download = true;
		var back = DataManager.get_instance ().links.First (l => l._id == "link_clip_lobby");
		back.purchase_required = true;
		// The trailing space is not carried into the dialog, which shows a single space before
		// EUR.
		back.purchase_price = "2.99 ";
		back.purchase_currency = "EUR";
		TestFlow.gaze (TestFlow.marker ("To the garden"));
		TestFlow.gaze (TestFlow.marker ("Watch the clip"));
		// The example clip is only a few hundred bytes, so the size shows as 0.0 MB.
		Assert.Equal ("Download 0.0 MB of media now?", Player.find ("StickDialog(Clone)").transform.Find ("Text").GetComponent<Text> ().text);
		// A zero hold only turns the head; the wait for the progress overlay also covers the
		// button's fill.
		TestFlow.gaze (Player.find ("ButtonYes"), 0);
		Assert.True (Player.until (() => Player.find ("StickDownload(Clone)") != null, 3));
		Assert.True (Player.until (() => ElsatorMedia.active_media == clip));
		// Entering the clip waits for its download to finish.
		Assert.True (clip.file.is_copied_path_available ());

		TestFlow.gaze (TestFlow.marker ("Back to the lobby"));
		Assert.Equal ("Buy this content for 2.99 EUR?", Player.find ("StickDialog(Clone)").transform.Find ("Text").GetComponent<Text> ().text);
		TestFlow.gaze ("ButtonYes");
		Player.wait (1);
		// Agreeing to buy keeps the clip active and closes the dialog; no purchase completes, so
		// the link does not lead back.
		Assert.Equal (clip, ElsatorMedia.active_media);
		Assert.Null (Player.find ("StickDialog(Clone)"));
	}

	[Theory]
	[InlineData (false)]
	[InlineData (true)]
	public void progress_overlay_cancel_stops_its_download (bool click) {
		Player.start ();
		Assert.True (Player.until (() => Player.find ("on_streaming") != null));
		var request = new CacheFileRequest ();
		request.merge (TestFlow.big (), true, true);
		bool next = false, cancelled = false;
		var overlay = new ElsatorProgress (0.5f, 0.5f, null);
		overlay.open (request, () => next = true, () => cancelled = true);
		overlay.update ();
		// The first update shows the count and 0% before any bytes arrive.
		Assert.Equal ("Downloading 1 of 1: 0%", Player.find ("StickDownload(Clone)").transform.Find ("Text").GetComponent<Text> ().text);
		var cancel = Player.find ("StickDownload(Clone)").transform.Find ("ButtonNo").GetComponent<FocusButtonBehaviour> ();
		// Both the overlay's handler and the button's own action must lead to the same cancel.
		if (click) overlay.on_focus_button_pressed (cancel.gameObject); else cancel.on_pressed_action (cancel.gameObject);
		// Each poll updates the overlay, so next would fire if the download were still completing.
		Assert.False (Player.until (() => { overlay.update (); return next; }, 2));
		Assert.True (cancelled);
		// The cancelled file never becomes ready.
		Assert.False (Core.get_instance ().cache_file_manager.is_ready (request.url_maps));
	}

	[Fact]
	public void progress_overlay_fires_next_once_per_open_and_not_after_a_cancel () {
		Player.start ();
		Assert.True (Player.until (() => Player.find ("on_streaming") != null));
		var request = new CacheFileRequest ();
		request.merge (TestFlow.big (1), true, true);
		int next = 0;
		var overlay = new ElsatorProgress (0.5f, 0.5f, null);
		// The file arrives in the frame the cancel is pressed, before the overlay's update.
		overlay.open (request, () => next++, null);
		// The 1 MB file is fully cached before the overlay is updated for the first time.
		Assert.True (Player.until (() => Core.get_instance ().cache_file_manager.is_ready (request.url_maps)));
		Player.step ();
		var cancel = Player.find ("StickDownload(Clone)").transform.Find ("ButtonNo").GetComponent<FocusButtonBehaviour> ();
		// Cancelling before the overlay's update must suppress next even though the file is ready.
		cancel.on_pressed_action (cancel.gameObject);
		overlay.update ();
		Assert.Equal (0, next);
		// Each later open of a ready request fires next exactly once on its first update.
		for (int i = 1; i <= 2; i++) {
			overlay.open (request, () => next++, null);
			overlay.update ();
			Assert.Equal (i, next);
		}
	}

	[Fact]
	public void download_all_media_then_play () {
		Player.start ();
		Assert.True (Player.until (() => Player.find ("on_download") != null));
		TestFlow.gaze ("on_download");
		Assert.True (Player.until (() => Player.find ("on_download_play") != null));
		// Every media's file must be copied before the play option appears.
		Assert.All (DataManager.get_instance ().medias, m => Assert.True (m.file.is_copied_path_available ()));
		TestFlow.gaze ("on_download_play");
		Assert.True (Player.until (() => Player.find ("canvas_auth(Clone)") != null));
	}

	[Fact]
	public void failed_download_reports_an_incident_and_offers_the_choice_again () {
		// Moving the clip away makes the download fail; the finally block moves it back for other
		// tests.
		string clip = Path.Combine (Player.server_data, "media", "clip.mp4");
		Player.reset ();
		File.Move (clip, clip + ".away");
		try {
			Player.start ();
			Assert.True (Player.until (() => Player.find ("on_download") != null));
			TestFlow.gaze ("on_download");
			// The failure is reported to the incident endpoint with the error kind and the file
			// id.
			Assert.True (Player.until (() => Player.received ("api/platform/incident_report").Length > 0));
			string incident = Player.received ("api/platform/incident_report")[0];
			Assert.Contains ("\"download_error\"", incident);
			Assert.Contains ("\"file_clip\"", incident);
			// Looking away lets the home screen offer the download choice again, without a cancel
			// button.
			Player.run ("look 0 60");
			Assert.True (Player.until (() => Player.find ("on_download") != null && Player.find ("on_download_cancel") == null));
		} finally {
			File.Move (clip + ".away", clip);
		}
	}

	// CacheFileManager.start with the HTTP downloader and with the large-file queue.
	static CacheFileManager manager (bool large) {
		Player.start ();
		Assert.True (Player.until (() => Player.find ("on_streaming") != null));
		// The branding is added after start, so CacheFileManager picks its mode when a job starts.
		if (large) DataManager.get_instance ().brandings.Add (new ElsatorBranding { branding_level_id = ElsatorBranding.enable_large_file_manager, enable = true });
		return Core.get_instance ().cache_file_manager;
	}

	static CacheFileRequest request (params ElsatorFile[] files) {
		var r = new CacheFileRequest ();
		foreach (var f in files) r.merge (f, true, true);
		return r;
	}

	static ElsatorFile file (string id) {
		return DataManager.get_instance ().files.First (f => f._id == id);
	}

	[Theory, InlineData (false), InlineData (true)]
	public void start_counts_uncached_files_and_reports_file_and_total_progress (bool large) {
		var m = manager (large);
		bool done = false;
		// Only file_sign is requested, and it is not cached yet, so the count is 1.
		Assert.Equal (1, m.start (request (file ("file_sign")), null, null, () => done = true, null, null));
		Assert.True (Player.until (() => done));

		var progress = new List<(string url, float file, float total)> ();
		var completed = new List<string> ();
		string failed = null;
		done = false;
		var r = request (file ("file_sign"), file ("file_clip"), file ("file_clip_srt"));
		// file_sign is now cached, so only the clip and the subtitles count.
		Assert.Equal (2, m.start (r, completed.Add, (u, p, t) => progress.Add ((u, p, t)), () => done = true, (msg, c) => failed = msg, null));
		Assert.True (Player.until (() => done));
		Assert.Null (failed);
		Assert.Equal (new[] { Player.api + "media/clip.mp4", Player.api + "media/clip.srt" }, completed);
		Assert.All (progress, p => Assert.InRange (p.total, 0f, 1f));
		// Weighted by bytes: the clip is 493 of the 621 bytes still to fetch.
		Assert.Contains (progress, p => p.url == completed[0] && p.file == 1f && Math.Abs (p.total - 493f / 621f) < 1e-4);
		Assert.Contains (progress, p => p.url == completed[1] && p.file == 1f && p.total == 1f);
		Assert.True (m.is_ready (r.url_maps));
		// A request whose files are all cached counts 0.
		Assert.Equal (0, m.start (r, null, null, () => { }, null, null));
	}

	[Theory, InlineData (false), InlineData (true)]
	public void failed_or_cancelled_job_never_completes (bool large) {
		var m = manager (large);
		// The server has no such file, so the download fails.
		var missing = new ElsatorFile { _id = "file_missing", hash = "m1ss", extension = ".mp4", contents_path = Player.api + "media/missing.mp4", size = 10, streaming = true, download = true };
		string failed = null;
		CacheFile failed_file = null;
		bool completed = false, cancelled = false;
		m.start (request (missing), null, null, () => completed = true, (msg, c) => { failed = msg; failed_file = c; }, null);
		Assert.True (Player.until (() => failed != null));
		// The failure message names the URL, and the CacheFile passed back refers to the requested
		// file.
		Assert.Contains (missing.contents_path, failed);
		Assert.Same (missing, failed_file.file);

		var big = request (TestFlow.big ());
		m.start (big, null, null, () => completed = true, (msg, c) => failed = "after cancel", () => cancelled = true);
		// Cancelling by the request's URLs ends the big download before it completes.
		m.cancel (big.url_maps.Keys.ToList ());
		Assert.True (Player.until (() => cancelled));
		Player.wait (1);
		Assert.False (completed);
		// A cancel must not also call the failure callback.
		Assert.NotEqual ("after cancel", failed);
		Assert.False (m.is_ready (big.url_maps));
	}
}
