using UnityEngine;
using System.Collections.Generic;
using simple_json;

/// <summary>
/// Lazily created singleton for screen views. In Local mode each hit is posted to the API
/// address; otherwise nothing is sent.
/// </summary>
public class GoogleAnalytics {
	protected static GoogleAnalytics instance = null;

	private GoogleAnalytics () {
	}

	public void LogScreen (string screen, string tracking_id, string category, string label, string app_version) {
		var hit = new Dictionary<string, string> ();
		hit ["screen"] = screen;
		hit ["tracking_id"] = tracking_id;
		hit ["app_version"] = app_version;
		hit ["uuid"] = SystemInfo.deviceUniqueIdentifier;
		send ("api/analytics/google", hit);
	}

	/// <summary>
	/// Shared with AdobeAnalytics.
	/// </summary>
	public static void send (string path, Dictionary<string, string> hit) {
		if (!Core.get_instance ().is_local_mode ()) {
			return;
		}
		HttpTask.post_json_async (Core.get_instance ().api_url + path, JsonFill.instance_to_json_string (hit)).ContinueWith (t => {
			if (t.Exception != null) {
				Debug.Log ("analytics: " + t.Exception.GetBaseException ().Message);
			}
		});
	}

	public static GoogleAnalytics get_instance () {
		if (instance == null) {
			instance = new GoogleAnalytics ();
		}
		return instance;
	}
}
