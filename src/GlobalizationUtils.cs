using System;

public static class GlobalizationUtils {
	/// <summary>
	/// The device's offset from UTC in hours, e.g. 9 or -3.5.
	/// </summary>
	public static float get_timezone_value () {
		return (float)TimeZoneInfo.Local.GetUtcOffset (DateTime.Now).TotalHours;
	}
}
