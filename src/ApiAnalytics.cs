/*
 * Posts one activity record each time Log is called. The record is stamped with the current UTC
 * unix time, the compact date and the device identifier, serialized to JSON and sent
 * asynchronously. In local mode it goes to the core's api_url plus the activity path, otherwise to
 * the fixed endpoint. The continuation only logs the outcome and nothing is returned.
 */
using UnityEngine;
using simple_json;

public class ApiAnalytics {
	static string end_point = "https://analytics.example/v1/activity";

	public class ApiAnalyticsObject {
		/// <summary>
		/// Overwritten by the constructor with the current UTC unix time.
		/// </summary>
		public int created_at = 1460552846;
		public string date = string.Empty;
		public string project = string.Empty;
		public string uuid = string.Empty;
		public string category = string.Empty;
		public string action = string.Empty;

		public ApiAnalyticsObject() {
			created_at = DateUtils.to_unixtime (System.DateTime.UtcNow);
			date = DateUtils.to_compact_date_string (System.DateTime.UtcNow);
			uuid = SystemInfo.deviceUniqueIdentifier;
			category = string.Empty;
			action = string.Empty;
		}
	}


	public ApiAnalytics() {
	}

	public static void Log() {
		var analytics = new ApiAnalyticsObject ();

		var json_string = JsonFill.instance_to_json_string (analytics);

		var task = HttpTask.post_json_async (Core.get_instance ().is_local_mode () ? Core.get_instance ().api_url + "api/analytics/activity" : end_point, json_string);
		task.ContinueWith(
			t =>
			{
				if(t.Exception != null) {
					Debug.Log("Exception:" + t.Exception);
				}
				if(t.Status == System.Threading.Tasks.TaskStatus.RanToCompletion){
					Debug.Log("Success" + t.Result);
				}
			}
		);

	}
}
