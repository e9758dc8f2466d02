using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The files one press or one screen needs: their URLs, whether any is still to be fetched and
/// the byte total shown in the mobile-data dialog.
/// </summary>
public class CacheFileRequest {
	public Dictionary<string, ElsatorFile> url_maps = new Dictionary<string, ElsatorFile>();
	public bool required = false;
	public int total = 0;
	public System.Action next_callback = null;
	public System.Action cancel_callback = null;

	public CacheFileRequest() {
	}

	public void merge(ElsatorFile file, bool require_original, bool force) {
		if (file != null) {
			merge (file.is_ready (require_original, force));
		}
	}

	/// <summary>
	/// Joins the maps, ORs required and sums the totals; the callbacks of this request stay.
	/// </summary>
	public void merge(CacheFileRequest request) {
		foreach (KeyValuePair<string, ElsatorFile> entry in request.url_maps) {
			url_maps [entry.Key] = entry.Value;
		}
		required = required || request.required;
		total += request.total;
	}

	public string debug_print() {
		return "required: " + required + " total: " + total + " urls(" + url_maps.Count + "): " + string.Join (", ", url_maps.Keys.ToArray ());
	}
}
