/*
 * Movie holds one video record's metadata plus a cached MovieUI that turns it into display
 * strings. get_ui_instance creates the MovieUI on first use and re-syncs it on each call. sync
 * does no work once updated is set, unless the UI is dirty or the caller forces it.
 * check_valid_url rejects paths that have a port, a loopback address or a dotted IPv4-style host.
 * The static paging fields are shared by every Movie.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using System.Linq;

using Parse;
using System.Text.RegularExpressions;


[ParseClassName("Movie")]
public class Movie : ParseModelBase {
	public static List<Movie> instances = new List<Movie>();
	private static int limit = 30;
	private static int skip = 0;
	public static bool in_communication = false;	
	
	public string name = string.Empty;
	
	public string mode = string.Empty;
	public float width;
	public float height;
	public float duration;
	
	public string path = string.Empty;
	public string s3_path = string.Empty;
	
	public bool valid_url;
	
	private MovieUI ui_instance;
	
	public MovieUI get_ui_instance () {
		if (ui_instance == null) {
			ui_instance = new MovieUI();
		}
		
		ui_instance.sync (this);
		
		return ui_instance;
	}
	
	public static void get_movies (System.Action action, bool clear = false) {
		if (clear) {
			skip = 0;
		}
		in_communication = true;
	}

	public bool check_valid_url () {
		if (valid_url) {
			return true;
		}
		
		if (!path.StartsWith ("http")) {
			return false;
		}
		
		if (!path.Contains ("://")) {
			return false;
		}
		
		string without_scheme = path.Replace ("http://", string.Empty).Replace ("https://", string.Empty);
		string host = without_scheme.Split ('/').FirstOrDefault ();
		if (host.Contains (":")) {
			return false;
		}
		
		if (host.Contains ("127.0.0.1")) {
			return false;
		}
		
		// Four 1-3 digit groups split by dots (an IP address) anywhere in the host.
		if (Regex.IsMatch (host, "[0-9]{1,3}\\.[0-9]{1,3}\\.[0-9]{1,3}\\.[0-9]{1,3}")) {
			return false;
		}
		
		return true;
	}
	
	public VRUtils.VRType get_mode () {
		return VRUtils.get_vr_mode_from_string (mode);
	}
	
	public string get_mode_string () {
		return VRUtils.get_vr_mode_icon_path (VRUtils.get_vr_mode_from_string (mode));
	}
}

public class MovieUI : InstanceUI {
	public bool updated;
	
	public string name_text = string.Empty;
	public string duration_text = string.Empty;
	public string createdat_text = string.Empty;
	
	public string mode_rawimage = string.Empty;
	
	/// <summary>
	/// Clearing updated when the UI is dirty or forced is the only way a synced UI gets refreshed.
	/// </summary>
	public void sync (Movie instance, bool force_dirty = false) {
		if (dirty || force_dirty) {
			updated = false;
		}
		if (updated) {
			return;
		}
		
		name_text = InstanceUIExtension.SetWithDirtyCheck (name_text, instance.name, this);
		mode_rawimage = InstanceUIExtension.SetWithDirtyCheck (mode_rawimage, instance.get_mode_string(), this);
		createdat_text = InstanceUIExtension.SetWithDirtyCheck (createdat_text, instance.parse_object.CreatedAt.ToString(), this);
		
		// The cast binds before the division, so duration is truncated and then divided as
		// milliseconds, e.g. 125000 gives 125 s, shown as "02:05".
		int seconds = (int) instance.duration / 1000;
		int minute = seconds / 60;
		int second = seconds % 60;
		
		// More than 500 minutes shows "Unknown\nDuration" and is assigned directly, bypassing
		// SetWithDirtyCheck.
		if (minute > 500) {
			duration_text = "Unknown\nDuration";
		} else {
			duration_text = InstanceUIExtension.SetWithDirtyCheck (duration_text, minute.ToString("00") + ":" + second.ToString ("00"), this);
		}
		
		updated = true;
	}
}
