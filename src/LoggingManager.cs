/*
 * Collects viewer events into a batch for each viewing and posts them periodically, while also
 * polling a remote endpoint for instructions. init must run first, or execute ignores everything.
 * The start_viewer event calls start, which sets the time origin and creates a new LogStorage with
 * a fresh random viewing suffix. Each time update runs submit, which is at most once per second,
 * submit posts and clears the pending events. Every fifth submit also asks the remote API for
 * instructions and acts on the first one not used yet. question_answer posts a single answer right
 * away, outside the batch.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

using simple_json;


public class LoggingManager {
	protected static LoggingManager instance = null;

	bool initialized = false;
	List<string> event_type_list;

	string enduser_id = string.Empty;
	int start_time = -1;
	int last_updated_time = -1;
	int interval_time = 1000;
	int started_at = -1;

	/// <summary>
	/// execute accepts only these names, because init builds its lookup list from them.
	/// </summary>
	public enum event_types {
		start_viewer,
		exit_viewer,
		scene_object_loaded,
		scene_texture_loaded,
		scene_ready_completed,
		scene_blind_image_loaded,
		scene_blind_image_skip,
		scene_shown,
		scene_video_play,
		scene_video_playing,
		scene_video_ended,
		hotspot_selected,
		hotspot_video_play,
		hotspot_video_playing,
		hotspot_video_ended,
		link_selected,
		action_selected,
		vision_grid_changed,
	};

	public class LogDataVision {
		public string key = string.Empty;
		public int x_grid;
		public int y_grid;


		public LogDataVision(){}

		public LogDataVision(string key, int x_grid, int y_grid) {
			this.key = key;
			this.x_grid = x_grid;
			this.y_grid = y_grid;
		}
	}

	public class LogData {
		public string event_type = string.Empty;

		public string scene_id = string.Empty;
		public string scene_hash = string.Empty;

		public string marker_id = string.Empty;
		public string marker_hash = string.Empty;
		public string marker_type = string.Empty;

		public int elapsed_time = -1;
		public float video_time = -1;

		public LogDataVision vision;


		public LogData() {

		}

		public LogData(string event_type, ElsatorMedia media) {
			this.event_type = event_type;

			if (media != null) {
				scene_id = media._id;
				scene_hash = media.hash;
				elapsed_time = media.get_elapsed_time ();
				video_time = media.get_video_time ();
			}
		}

		public LogData(string event_type, ElsatorBase3d marker) {
			this.event_type = event_type;

			// Type name with "Elsator" stripped, so a ElsatorHotspot marker logs as "Hotspot".
			marker_type = marker.GetType().Name.Replace("Elsator", string.Empty);
			marker_id = marker._id;
			marker_hash = marker.hash;

			if (marker.media != null) {
				scene_id = marker.media._id;
				scene_hash = marker.media.hash;
				elapsed_time = marker.media.get_elapsed_time ();
				video_time = marker.media.get_video_time ();
			}
		}

		public LogData(string event_type, ElsatorMedia media, LogDataVision vision) {
			this.event_type = event_type;

			if (media != null) {
				scene_id = media._id;
				scene_hash = media.hash;
				elapsed_time = media.get_elapsed_time ();
				video_time = media.get_video_time ();
			}

			this.vision = vision;
		}


		public void debug_info() {
			var debug_string = "==> " + event_type + " ";
			if (vision != null) {
				debug_string += vision.key + " ";
			}
		}
	}

	public class RemoteOption {
		public string package_hash = string.Empty;
		public string viewing_id = string.Empty;
	}

	public class EnduserInstruction {
		public string _id = string.Empty;
		public bool active = true;

		public string user = string.Empty;
		public string project = string.Empty;
		public string package_hash = string.Empty;

		public string viewing_id = string.Empty;

		public string code = string.Empty;
		public string media = string.Empty;
	}

	public class QuestionAnswerOption {
		public string question_hash = string.Empty;
		public string timing = string.Empty;

		public string question_text = string.Empty;
		public string choice_key = string.Empty;
		public string choice_text = string.Empty;

		public string package_hash = string.Empty;
		public string viewing_id = string.Empty;
		public string enduser_id = string.Empty;
	}


	/// <summary>
	/// Wraps one event together with its offset from the session start, in milliseconds.
	/// </summary>
	public class Log {
		public string log_type = "event";
		public int elapsed_time = -1;
		public LogData data;
	}	

	public class LogStorage {
		public string package_hash = string.Empty;
		public string viewing_id = string.Empty;
		public string partial_viewing_id = string.Empty;
		public string enduser_id = string.Empty;
		public string user_id = string.Empty;

		public List<Log> log_list = new List<Log>();

		/// <summary>
		/// Each storage draws its own random suffix, so every start produces a new viewing id.
		/// </summary>
		public LogStorage() {
			partial_viewing_id = generate_viewing_id ();
		}

		public void add(Log log) {
			log_list.Add (log);
		}

		public void clear() {
			log_list.Clear ();
		}

		public bool submit_required() {
			if (log_list.Count > 0) 
				return true;
			else
				return false;
		}

		/// <summary>
		/// Ignored while no app config is loaded.
		/// </summary>
		public void set_enduser_id(string enduser_id) {
			if (ConfigManager.get_instance ().app_config == null) {
				return;
			}

			this.enduser_id = enduser_id;
		}

		public string generate_viewing_id() {
			// Ten characters from 36 symbols, each index drawn in 0..35.
			var new_viewing_id = create_random_string (10);
			Debug.Log ("==new_viewing_id: " + new_viewing_id);
			return new_viewing_id;
		}

		string create_random_string(int len) {
			var chars = "abcdefghijklmnopqrstuvwxyz0123456789";
			var char_arr = chars.ToCharArray();
			var charsLen = chars.Length;
			var random_str = string.Empty;
			for (var i = 0; i < len; i++) {
				random_str += char_arr [Random.Range (0, charsLen)];
			}
			return random_str;
		}
	}


	private LoggingManager() {
	}

	public void init() {
		event_type_list = new List<string>(System.Enum.GetNames (typeof(event_types)));
		initialized = true;
	}

	/// <summary>
	/// start_viewer is handled before the event is stored, so that entry is timed from the new
	/// origin and goes into the new storage.
	/// </summary>
	public void execute(string event_name, object data = null) {
		if (!initialized) {
			return;
		}

		if (event_name == "start_viewer") {
			start ();
		}

		if (event_type_list.Contains (event_name) == true) {
			// Data that is not a LogData (or none) is stored as the event name alone.
			store (data as LogData ?? new LogData (event_name, (ElsatorMedia)null));
		
		}
	}



	public void update_enduser_id(string enduser_id) {
		if (ConfigManager.get_instance ().app_config == null) {
			return;
		}

		this.enduser_id = enduser_id;
	}

	public void start() {
		start_time = TimeUtils.now_in_milliseconds ();
		last_updated_time = start_time;
		started_at = (int)System.DateTime.UtcNow.Ticks;

		storage = new LogStorage ();

		storage.set_enduser_id (enduser_id);

		// Locked because the instruction-polling continuation reads and adds to this list on a
		// thread-pool thread.
		lock (used_instruction_ids) {
			used_instruction_ids.Clear ();
		}
	}

	public void update() {
		// Does nothing until start has run; after that it submits whenever more than interval_time
		// (1000 ms) has passed since the last submit.
		if (start_time > -1) {
			if (TimeUtils.elapsed_in_milliseconds(last_updated_time) > interval_time) {
				last_updated_time = TimeUtils.now_in_milliseconds();
				submit ();
			}
		}
	}

	public void store(LogData log_data) {
		log_data.debug_info ();

		var log = new Log ();
		log.log_type = "event";
		// If start has not run, storage is null and the entry is dropped.
		log.elapsed_time = TimeUtils.elapsed_in_milliseconds (start_time);
		log.data = log_data;
		if(storage != null)
			storage.add (log);
	}

	public List<string> used_instruction_ids = new List<string>();

	public LogStorage storage;

	int submit_count = 0;
	public void submit() {
		// The count goes up before the config check, so calls made without a config still advance
		// the five-call cycle.
		submit_count++;

		if(ConfigManager.get_instance().app_config == null){
			return;
		}

		// When update drives this once per second, instructions are polled about every five
		// seconds.
		if (storage != null && submit_count % 5 == 0) {
			var request_option = new RemoteOption ();
			request_option.package_hash = Core.get_instance().package_hash;
			// The viewing id is the package hash, an underscore and the ten-character suffix; a
			// hash "abc" gives "abc_" followed by the suffix.
			request_option.viewing_id = request_option.package_hash + "_" + storage.partial_viewing_id;
			var json_string = JsonFill.instance_to_json_string (request_option);


			var call_task = HttpTask.post_json_async (ConfigManager.get_instance().app_config.remote_api_url, json_string);
			call_task.ContinueWith (
				t => {
					if(t.Exception != null) {
						Debug.Log(t.Exception.ToString());
						return;
					}

					// Each poll acts on at most one unhandled instruction. Its id is recorded even
					// when the code is not change_scene, so it is never handled again until start
					// clears the list.
					var instruction_list = JsonFill.create<List<EnduserInstruction>>(t.Result);
					if(instruction_list.Count > 0){
						lock (used_instruction_ids) {
							var instruction = instruction_list.FirstOrDefault( i => used_instruction_ids.Contains(i._id) == false);
							if(instruction == null){
								return;
							}
							Debug.Log ("instruction._id :" + instruction._id);
							used_instruction_ids.Add(instruction._id);

							if(instruction.code == "change_scene"){
								ElsatorMedia.navigate_remotely(instruction.media);
							}
						}
					}
				}
			);
		}

		if (storage != null && storage.submit_required ()) {
			storage.user_id = Core.get_instance ().user_id;
			storage.package_hash = Core.get_instance ().package_hash;
			storage.viewing_id = storage.package_hash + "_" + storage.partial_viewing_id;
			// The JSON is built before clear, so the batch is posted while storage is emptied at
			// once; a failed post is only logged and those events are not queued again.
			var json_string = JsonFill.instance_to_json_string (storage);
			storage.clear ();

			var call_task = HttpTask.post_json_async (ConfigManager.get_instance().app_config.logging_api_url, json_string);
			call_task.ContinueWith (
				t => {
					if(t.Exception != null) {
						Debug.Log(t.Exception.ToString());
						return;
					}
				}
			);
		}
	}

	public void question_answer(string question_hash, string question_text, string choice_key, string choice_text, string timing) {
		// Answers are sent only during a viewing, because the viewing id and the end-user id come
		// from the current storage.
		if (storage == null) {
			return;
		}

		var question_answer = new LoggingManager.QuestionAnswerOption ();
		question_answer.question_hash = question_hash;
		question_answer.timing = timing;
		question_answer.question_text = question_text;
		question_answer.choice_key = choice_key;
		question_answer.choice_text = choice_text;
		question_answer.package_hash = Core.get_instance ().package_hash;
		question_answer.viewing_id = question_answer.package_hash + "_" + storage.partial_viewing_id;
		question_answer.enduser_id = storage.enduser_id;
		var json_string = JsonFill.instance_to_json_string (question_answer);

		var call_task = HttpTask.post_json_async (ConfigManager.get_instance().app_config.answer_api_url, json_string);
		call_task.ContinueWith (
			t => {
				if(t.Exception != null) {
					Debug.Log(t.Exception.ToString());
					return;
				}
				Debug.Log(t.Result);

			}
		);

	}








	// Singleton stuff
	public static LoggingManager get_instance() {
	
		// Created on the first call; the constructor is private, so this is the only way to get an
		// instance.
		if (instance == null) {
			instance = new LoggingManager();
		}
		return instance;
	}

}
