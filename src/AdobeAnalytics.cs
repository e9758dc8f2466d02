using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Lazily created singleton for page views; sent like GoogleAnalytics (Local mode only).
/// </summary>
public class AdobeAnalytics {
	protected static AdobeAnalytics instance = null;

	private AdobeAnalytics () {
	}

	public void LogScreen (string page, string id) {
		var hit = new Dictionary<string, string> ();
		hit ["page"] = page;
		hit ["id"] = id;
		hit ["uuid"] = SystemInfo.deviceUniqueIdentifier;
		GoogleAnalytics.send ("api/analytics/adobe", hit);
	}

	public static AdobeAnalytics get_instance () {
		if (instance == null) {
			instance = new AdobeAnalytics ();
		}
		return instance;
	}
}
