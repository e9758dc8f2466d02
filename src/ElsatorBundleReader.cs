/*
 * Top-level bundle record: its _id, three version strings and the per-type lists in data.
 */
using Google.ProtocolBuffers;
using UnityEngine;

public class ElsatorBundleReader 
{
    public ElsatorBundleDataReader data;

    public string _id = string.Empty;

    public string version_timestamp = string.Empty;
	public string version_viewer = string.Empty;
	public string version_app = string.Empty;

	/// <summary>
	/// Static, so one raw_result string is shared by all bundle readers.
	/// </summary>
	public static string raw_result = string.Empty;
}
