using System;
using System.Globalization;

public static class DateUtils {
	static readonly DateTime epoch = new DateTime (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	/// <summary>
	/// Digits and underscores only, safe in file names and query strings: 20160413_130726_123.
	/// </summary>
	public static string to_safe_string (DateTime date) {
		return date.ToString ("yyyyMMdd_HHmmss_fff", CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// yyyyMMdd; the first six and next two characters are used as two folder levels.
	/// </summary>
	public static string to_compact_date_string (DateTime date) {
		return date.ToString ("yyyyMMdd", CultureInfo.InvariantCulture);
	}

	public static string to_safe_date_string (DateTime date) {
		return date.ToString ("yyyy-MM-dd", CultureInfo.InvariantCulture);
	}

	public static int to_unixtime (DateTime date) {
		return (int)(date.ToUniversalTime () - epoch).TotalSeconds;
	}
}
