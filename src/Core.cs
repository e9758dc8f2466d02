using UnityEngine;
using System;
using System.Linq;

/// <summary>
/// Lazily created singleton holding the app-wide state. Creation keeps the engine paths, loads the
/// level tables and stored settings, registers the app's own events and loads the bundle.
/// </summary>
public class Core {
	protected static Core instance = null;

	public CacheFileManager cache_file_manager;
	public string api_url = "https://console.vrplayer.example/";
	public bool offline = false;

	// Viewer settings, persisted through CoreStorable.
	public bool dual_view = false;
	public VRUtils.VRHeadTrakingMode headtracking_mode = VRUtils.VRHeadTrakingMode.Rich;
	public bool use_distortion_correction = false;
	public bool use_sticky_screen = false;
	public float fov = 90f;
	public string current_finder_path = string.Empty;
	public bool gyro = false;
	public bool gyro_roll_killer = false;

	// Branding switches.
	public bool display_circle_by_default = true;
	public bool display_circle_center = false;
	public float stereo_distance = 0f;
	public bool enable_back_button = true;
	public bool enable_label_in_list = true;

	public FocusBehaviour focus_behaviour;
	public System.Action on_click_none_callback;

	// Shared display state read by the hotspot, overlay and subtitle behaviours.
	public bool english = true;
	public bool audio_commentary = true;
	public float hotspot_visibility = 0f;
	public string hotspot_text = string.Empty;
	public string hotspot_image = string.Empty;
	public string hotspot_audio = string.Empty;
	public float overlay_visibility = 0f;
	public string overlay_text = string.Empty;
	public string subtitle_text = string.Empty;
	public float subtitle_preferred_width = 0f;
	public float subtitle_preferred_height = 0f;

	public string persistent_data_path = string.Empty;
	public string streaming_assets_path = string.Empty;

	// From the bundle.
	public string app_id = string.Empty;
	public string user_id = string.Empty;
	public string project_id = string.Empty;
	public string package_hash = string.Empty;
	public string project_hash = string.Empty;
	public bool no_watermark = false;
	public int user_grade = 0;

	public string version_app = "1.0";
	public string platform = "cardboard";

	public string active_feedback_text = string.Empty;
	public string active_movie_path = string.Empty;
	public bool advertisement_supported = false;
	public bool active_shared_movie = false;

	CoreStorable storable;

	private Core () {
	}

	/// <summary>
	/// Runs once the instance is published, because everything it starts reads Core back.
	/// </summary>
	void setup () {
		persistent_data_path = Application.persistentDataPath;
		streaming_assets_path = Application.streamingAssetsPath;
		platform = read_platform ();

		cache_file_manager = new CacheFileManager ();
		LoggingManager.get_instance ().init ();
		DataManager.get_instance ().init ();
		storable = CoreStorable.load ();
		storable.populate ();

		init_events ();
		init ();
	}

	static string read_platform () {
		string[] args = Environment.GetCommandLineArgs ();
		int index = Array.IndexOf (args, "-platform");
		if (index >= 0 && index + 1 < args.Length) {
			return args [index + 1].ToLowerInvariant ();
		}
		return "cardboard";
	}

	void init_events () {
		EventManager.get_instance ().add_callback ("on_home", (d) => to_home (true));
		EventManager.get_instance ().add_callback ("on_back", (d) => on_back ());
		EventManager.get_instance ().add_callback ("on_cinema", (d) => Router.get_instance ().navigate ("elsator_cinema"));
		EventManager.get_instance ().add_callback ("on_intent", (d) => {
			active_movie_path = d as string;
			active_shared_movie = true;
			Router.get_instance ().navigate ("elsator_advertisement");
		});
		EventManager.get_instance ().add_callback ("on_path_changed", (d) => active_movie_path = d as string);
	}

	/// <summary>
	/// Loads the cached bundle, or the packaged Levels/bundle when nothing is cached, without going
	/// home.
	/// </summary>
	public void init () {
		ElsatorBundle.update_offline (false);
	}

	public void init_api (string base_url) {
		api_url = base_url;
	}

	public bool is_local_mode () {
		return api_url != null && api_url.StartsWith ("http://localhost");
	}

	/// <summary>
	/// CDN root without a trailing slash; in Local mode the API address itself.
	/// </summary>
	public string get_cdn_url () {
		if (is_local_mode ()) {
			return api_url.TrimEnd ('/');
		}
		if (api_url != null && api_url.Contains ("dev-console")) {
			return "http://dev-cdn.media.example";
		}
		return "http://cdn.media.example";
	}

	public void update_data () {
		ElsatorBundle.update_with_using_cache (package_hash);
	}

	/// <summary>
	/// Reads the branding switches Core stands for; an absent branding keeps the current value.
	/// </summary>
	public void post_init_data_manager_customizes () {
		dual_view = ElsatorBranding.get_bool (ElsatorBranding.enable_dualview_by_default, dual_view);
		use_distortion_correction = ElsatorBranding.get_bool (ElsatorBranding.enable_distortion_by_default, use_distortion_correction);
		enable_back_button = ElsatorBranding.get_bool (ElsatorBranding.enable_back_button, enable_back_button);
		enable_label_in_list = ElsatorBranding.get_bool (ElsatorBranding.enable_label_in_list, enable_label_in_list);
	}

	bool data_loaded () {
		return DataManager.get_instance ().brandings != null && DataManager.get_instance ().template_levels != null;
	}

	/// <summary>
	/// Skipped home: the first before-branding, else the first media. Otherwise the home template's
	/// scene, with the home branding active so the next branding follows it.
	/// </summary>
	public void to_home (bool transition) {
		if (skip_home_enabled ()) {
			ElsatorBranding first = DataManager.get_instance ().before_brandings.FirstOrDefault ();
			if (first != null) {
				ElsatorBranding.active_branding = first;
				first.navigate ();
			} else {
				start_first_media ();
			}
			return;
		}

		ElsatorTemplateLevel home = data_loaded () ? ElsatorTemplateLevel.get_home_template () : null;
		if (home == null || string.IsNullOrEmpty (home.scene_name)) {
			start_first_media ();
			return;
		}

		ElsatorBranding home_branding = ElsatorBranding.get (15);
		if (home_branding == null) {
			home_branding = new ElsatorBranding ();
			home_branding.branding_level_id = 15;
			home_branding.template_level_id = home.template_level_id;
		}
		ElsatorBranding.active_branding = home_branding;

		if (transition) {
			Router.get_instance ().navigate (home.scene_name);
		} else {
			Application.LoadLevel (home.scene_name);
		}
	}

	void start_first_media () {
		ElsatorMedia first = ElsatorMedia.get_first ();
		if (first == null) {
			// Nothing to show: the viewer opens empty (the editor's QR prompt).
			Router.get_instance ().navigate ("elsator_cinema");
			return;
		}
		ElsatorMedia.active_media = first;
		first.start_viewer ();
	}

	void on_back () {
		ElsatorBranding branding = ElsatorBranding.active_branding;
		if (branding != null && is_branding_shown (branding)) {
			branding.back ();
			return;
		}
		try {
			Router.get_instance ().back ();
		} catch (InvalidOperationException) {
			Debug.Log ("on_back: no previous screen");
		}
	}

	bool is_branding_shown (ElsatorBranding branding) {
		if (skip_home_enabled ()) {
			return ElsatorMedia.active_media != null && ElsatorMedia.active_media == branding.template_media;
		}
		ElsatorTemplateLevel level = branding.template_level ();
		return level != null && level.scene_name == Application.loadedLevelName;
	}

	public bool skip_home_enabled () {
		if (!data_loaded ()) {
			return false;
		}
		ElsatorTemplateLevel home = ElsatorTemplateLevel.get_home_template ();
		return home != null && home.app_3d;
	}

	/// <summary>
	/// Destroys every created marker (links, hotspots, actions, inputs); destroy() skips those
	/// never created.
	/// </summary>
	public void reset_link_and_hotspot () {
		DataManager data = DataManager.get_instance ();
		destroy_markers (data.links);
		destroy_markers (data.hotspots);
		destroy_markers (data.actions);
		destroy_markers (data.inputs);
	}

	static void destroy_markers<T> (System.Collections.Generic.List<T> markers) where T : ElsatorBase3d {
		foreach (T marker in markers) {
			marker.destroy ();
		}
	}

	public void init_hotspot () {
		// Below zero also stops hotspot audio.
		hotspot_visibility = -1f;
		hotspot_text = string.Empty;
		hotspot_image = string.Empty;
		hotspot_audio = string.Empty;
	}

	public void on_click_none (object data) {
		if (on_click_none_callback != null) {
			on_click_none_callback ();
		}
	}

	public void on_application_quit () {
		storable.save ();
		Log.logging_complete ();
	}

	public bool is_offline () {
		return offline || Application.internetReachability == NetworkReachability.NotReachable;
	}

	public bool is_dynamic () {
		return DataManager.get_instance ().brandings != null && ElsatorBranding.get_bool (ElsatorBranding.enable_dynamic_publishing, false);
	}

	public bool is_editor_mode () {
		return Application.isEditor;
	}

	public bool is_development () {
		return Debug.isDebugBuild;
	}

	public bool is_gearvr () {
		return platform == "gearvr";
	}

	public bool is_daydream () {
		return platform == "daydream";
	}

	public bool is_vive () {
		return platform == "vive";
	}

	public bool is_googlevr () {
		return platform == "googlevr";
	}

	/// <summary>
	/// Any headset; cardboard is the phone in a viewer with the app's own stereo.
	/// </summary>
	public bool is_vr () {
		return is_gearvr () || is_daydream () || is_vive () || is_googlevr ();
	}

	public bool vr_mode_enabled_platform () {
		return is_vr ();
	}

	public bool use_shader_dual () {
		return is_daydream () || is_vive ();
	}

	public bool is_android_or_ios () {
		return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer;
	}

	public bool gyro_supported () {
		return SystemInfo.supportsGyroscope;
	}

	/// <summary>
	/// True when the app's folder exists under the device's external storage.
	/// </summary>
	public bool has_external_storage () {
		if (string.IsNullOrEmpty (app_id)) {
			return false;
		}
		return System.IO.Directory.Exists (System.IO.Path.Combine (file_io_unity.get_instance ().get_external_storage_path (), app_id));
	}

	public static Core get_instance () {
		if (instance == null) {
			instance = new Core ();
			instance.setup ();
		}
		return instance;
	}
}
