/*
 * Builds and sends incident reports about media problems. Each Incident captures the user,
 * project, platform and package hash from Core and ConfigManager when it is constructed. It also
 * takes a snapshot of the device's hardware and OS from Unity's SystemInfo. fill_file then adds
 * the affected file's metadata, and fill_error_message adds the error text. report_video assembles
 * one such incident, keeps it as latest_incident, can raise the on_incident_occurred event, and
 * posts the incident to the platform's incident report endpoint. The manager itself is a single,
 * lazily created shared instance.
 */
using UnityEngine;
using ElsatorAPI;
using simple_json;
using file_explorer;

public class IncidentManager
{
	public class Incident
	{
		public string incident_type = string.Empty;
		public string error_message;
		public string user;
		public string project;
		public string task;
		public string platform;
		public string package_hash;
		public bool is_dynamic;
		public string device_model;
		public string device_name;
		public string device_type;
		public string graphics_device_name;
		public string graphics_device_type;
		public string graphics_device_vendor;
		public string graphics_device_version;
		public int graphics_memory_size;
		public int graphics_shader_level;
		public int max_texture_size;
		public string npot_support;
		public string operating_system;
		public string operating_system_family;
		public int processor_count;
		public int processor_frequency;
		public int supported_render_target_count;
		public int system_memory_size;
		public string file;
		public string contents_path;
		public bool online;
		public bool download;
		public string element;
		public int width;
		public int height;
		public int bitrate;
		public int duration;
		public int size;
		public string format;
		public string video_format;
		public string video_profile;

		public Incident ()
		{
			user = Core.get_instance ().user_id;
			project = Core.get_instance ().project_id;
			platform = Core.get_instance ().platform;
			// package_hash stays null when the config fetch has not filled app_config.
			if (ConfigManager.get_instance ().app_config != null) {
				package_hash = ConfigManager.get_instance ().app_config.package_hash;
			}
				
			is_dynamic = Core.get_instance ().is_dynamic ();

			device_model = SystemInfo.deviceModel;
			device_name = SystemInfo.deviceName;
			device_type = SystemInfo.deviceType.ToString ();
			graphics_device_name = SystemInfo.graphicsDeviceName;
			graphics_device_type = SystemInfo.graphicsDeviceType.ToString ();
			graphics_device_vendor = SystemInfo.graphicsDeviceVendor;
			graphics_device_version = SystemInfo.graphicsDeviceVersion;
			// Unity reports graphicsMemorySize and systemMemorySize in megabytes, and
			// processorFrequency in MHz.
			graphics_memory_size = SystemInfo.graphicsMemorySize;
			graphics_shader_level = SystemInfo.graphicsShaderLevel;
			max_texture_size = SystemInfo.maxTextureSize;
			// Enum values are stored through ToString, so the serialised report carries their
			// names rather than their numbers.
			npot_support = SystemInfo.npotSupport.ToString ();
			operating_system = SystemInfo.operatingSystem;
			operating_system_family = SystemInfo.operatingSystemFamily.ToString ();
			processor_count = SystemInfo.processorCount;
			processor_frequency = SystemInfo.processorFrequency;
			supported_render_target_count = SystemInfo.supportedRenderTargetCount;
			system_memory_size = SystemInfo.systemMemorySize;
		}

		public void fill_error_message (string error_message)
		{
			this.error_message = error_message;
		}

		public void fill_file (ElsatorFile file)
		{
			this.file = file._id;
			this.contents_path = file.contents_path;
			// online is taken from the file's streaming flag.
			this.online = file.streaming;
			this.download = file.download;
			this.element = file.element;
			this.width = file.width;
			this.height = file.height;
			this.bitrate = file.bitrate;
			this.duration = file.duration;
			this.size = file.size;
			this.format = file.format;
			this.video_format = file.video_format;
			this.video_profile = file.video_profile;
		}

	}

	/// <summary>
	/// Each report_video call overwrites this, so only the most recent incident is kept.
	/// </summary>
	public IncidentManager.Incident latest_incident;
	protected static IncidentManager instance = null;


	private IncidentManager ()
	{

	}

	public void report_video (ElsatorFile file, string incident_type, string error_message = "", bool notify_user = true)
	{

		IncidentManager.Incident incident = new IncidentManager.Incident ();
		incident.incident_type = incident_type;

		// With a null file, the file fields keep their defaults: null strings, zero numbers and
		// false flags.
		if (file != null) {
			incident.fill_file (file);
		}

		incident.fill_error_message (error_message);

		latest_incident = incident;

		// Listeners are told before the network post is made, whatever its outcome.
		if (notify_user) {
			EventManager.get_instance ().execute ("on_incident_occurred", latest_incident);
		}
		// The server's reply is passed to an empty callback and discarded.
		ApiManager.get_instance ().post_object ("api/platform/incident_report", incident, (string data) => {

		});
	}

	public static IncidentManager get_instance ()
	{
		if (instance == null) {
			instance = new IncidentManager ();
		}

		return instance;
	}
}
