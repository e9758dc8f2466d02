/*
 * Fetches the app's remote configuration and hands it out through one lazily created shared
 * instance. init posts the current package hash to the platform config endpoint, fills app_config
 * from the data object of the JSON reply, and then runs the optional callback. get_app_config
 * returns the fetched config, or the built-in defaults that init sets up.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using simple_json;

public class ConfigManager
{
	public class AppConfigReader
	{
		public AppConfig data;

	}

	public class AppConfig
	{
		public string logging_api_url = string.Empty;
		public string answer_api_url = string.Empty;
		public string remote_api_url = string.Empty;
		public string package_hash = string.Empty;
		public bool enable_event_tracking = false;
		public bool force_no_request = false;
		public bool force_downgrade = false;
		public int grade = 10;
		public bool max_enduser = false;
		public bool max_datapoint = false;
		public bool max_prediction = false;
		public bool max_local_file_access = false;
	}

	protected static ConfigManager instance = null;
	public ConfigManager.AppConfig app_config;
	protected ConfigManager.AppConfig default_app_config;

	private ConfigManager ()
	{

	}

	public void init (Action after_callback = null)
	{
		Debug.Log ("ConfigManager.init");
		// default_app_config is only created here, so get_app_config returns null if it is called
		// before init and no config has been fetched.
		default_app_config = new ConfigManager.AppConfig ();

		Dictionary<string, string> data = new Dictionary<string, string> ();
		data ["package_hash"] = Core.get_instance ().package_hash;
		ApiManager.get_instance ().post ("api/platform/app_config", data, (result) => {
			if (result != null) {
				AppConfigReader reader = JsonFill.create<AppConfigReader> (result);
				if (reader != null) {
					// A reply that parses to a reader with no data sets app_config to null, which
					// sends get_app_config back to the defaults.
					app_config = reader.data;
				}
				Debug.Log ("ConfigManager: " + result);
				if (app_config != null) {
					Debug.Log ("app_config: " + app_config.logging_api_url);
				}
			}

			// The callback runs even when the request gave back null, so callers go on using the
			// defaults.
			if (after_callback != null) {
				after_callback ();
			}
			
		});
	}

	public ConfigManager.AppConfig get_app_config (bool return_default_if_null = true)
	{
		if (app_config != null) {
			return app_config;
		} else {
			return default_app_config;
		}
	}

	public static ConfigManager get_instance ()
	{
		if (instance == null) {
			instance = new ConfigManager ();
		}

		return instance;
	}
}
