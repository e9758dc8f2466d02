/*
 * Records head direction during playback in a single static session and uploads it as JSON.
 * logging_start stores the scene objects and, if no session is running, builds a fresh Log from
 * the media. LogUpdateBehaviour calls logging_update every frame, and it appends a Sample at most
 * every 500 ms. logging_complete ends the session; logging_upload writes the samples to a local
 * file, uploads it and drops the session. logging_generate draws the current samples as a texture.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using simple_json;


public class Log {
	public string user = string.Empty;
	public string project = string.Empty;
	public string media = string.Empty;
	public string date = string.Empty;
	public List<Sample> samples = new List<Sample> ();

	public int created_at = 0;

	/// <summary>
	/// The field initializer runs per instance, so every Log carries the device identifier.
	/// </summary>
	public string uuid = SystemInfo.deviceUniqueIdentifier;

	public ElsatorFile file;
	public bool streaming = false;

	static Log logging = new Log ();
	static bool is_logging_started = false;
	static int start_logged_time = 0;
	static int last_logged_time = -1;
	static int logging_interval = 500;

	public Log() {

	}

	static GameObject root_object;
	static GameObject head_object;
	static ElravexHead head_component = null;

	public static void logging_start(GameObject root_object, GameObject head_object, ElravexHead head_component, ElsatorMedia media) {
		Log.root_object = root_object;
		Log.head_object = head_object;
		Log.head_component = head_component;

		// Starting again while a session runs only replaces the tracked objects; the samples and
		// the start time already collected are kept.
		if (is_logging_started == false) {
			logging = new Log ();

			logging.user = media.user;
			logging.project = media.project;
			logging.media = media._id;
			logging.file = media.file;
			logging.streaming = media.streaming;
			logging.created_at = DateUtils.to_unixtime (System.DateTime.UtcNow);
			logging.date = DateUtils.to_compact_date_string (System.DateTime.UtcNow);

			start_logged_time = TimeUtils.now_in_milliseconds ();
			last_logged_time = TimeUtils.now_in_milliseconds ();

			is_logging_started = true;
		}
	}

	public static void logging_update() {
		if (is_logging_started == false) {
			return;
		}
		if (logging == null) {
			return;
		}
		// Unity's overloaded == also treats destroyed objects as null, so sampling pauses while
		// either object is gone.
		if (root_object == null || head_object == null) {
			return;
		}

		var elapsed_time = TimeUtils.elapsed_in_milliseconds (last_logged_time);
		if (elapsed_time >= logging_interval) {
			last_logged_time = TimeUtils.now_in_milliseconds ();

			if (head_component != null && head_component.target != null) {
				logging.samples.Add (new Sample (TimeUtils.elapsed_in_milliseconds (start_logged_time), root_object.transform, head_component.target));
			} else {
				logging.samples.Add (new Sample (TimeUtils.elapsed_in_milliseconds (start_logged_time), root_object.transform, head_object.transform));
			}
		}
	}

	public static void logging_complete() {
		is_logging_started = false;
		logging_upload ();
	}

	public static void logging_upload() {
		if (logging != null) {
			// An empty session is neither written nor uploaded, and it stays in place.
			if (logging.samples.Count > 0) {
				Debug.Log ("====logging_upload====");

				var now = System.DateTime.UtcNow;

				var safe_date_string = DateUtils.to_safe_string (now);
				var log_filename = "head_tracking_log_" + safe_date_string + ".txt";
				var local_pathname = file_io_unity.get_instance().get_unity_path(log_filename);	
				file_io_unity.get_instance().WriteText (local_pathname, JsonFill.instance_to_json_string (logging));

				var compact_date_string = DateUtils.to_compact_date_string(now);
				// The first six and the next two characters of the compact date become the top two
				// folder levels, followed by user and project.
				var first = compact_date_string.Substring(0, 6);
				var second = compact_date_string.Substring(6, 2);
				var upload_file_name = safe_date_string + "_" + logging.media + "_" + SystemInfo.deviceUniqueIdentifier + ".txt";
				var remote_pathname = Path.Combine (first, Path.Combine (second, Path.Combine (logging.user, Path.Combine (logging.project, upload_file_name))));

				Debug.Log (remote_pathname);

				AWSUtils.get_instance().upload(local_pathname, remote_pathname);

				// With the session cleared, logging_update stops sampling and logging_generate
				// returns null until logging_start builds a new session.
				logging = null;
			}
		}
	}

	/// <summary>
	/// Black 256x128 map with one white pixel per sample; v is flipped so v=0 maps to the top row,
	/// 127.
	/// </summary>
	public static Texture2D logging_generate() {
		if (logging != null) {
			if (logging.samples.Count > 0) {
				var w = 256;
				var h = 128;
				var y_offset = h - 1;

				var texture = new Texture2D (w, h);
				for (int y=0; y<texture.height; y++) {
					for (int x=0; x<texture.width; x++) {
						texture.SetPixel(x, y, Color.black);
					}
				}
				foreach (var sample in logging.samples) {
					// Example: u=0.5 and v=0.25 give x=128 and y=127-32=95.
					texture.SetPixel((int)(sample.head_u * w), y_offset - (int)(sample.head_v * h), Color.white);
				}
				texture.Apply();

				return texture;
			}
		}

		return null;
	}
}
