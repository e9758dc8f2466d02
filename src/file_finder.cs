using System.Collections.Generic;
using System.IO;
using System.Linq;

/// <summary>
/// Files matching a pattern and the subfolders of the current folder. It starts in the last
/// folder visited (Core.current_finder_path), else the external storage, else persistentDataPath.
/// </summary>
public class file_finder {
	public string pattern;
	public IEnumerable<string> files = new List<string> ();
	public IEnumerable<string> directories = new List<string> ();

	public file_finder (string pattern) {
		this.pattern = pattern;
		string start = Core.get_instance ().current_finder_path;
		if (string.IsNullOrEmpty (start) || !Directory.Exists (start)) {
			start = file_io_unity.get_instance ().get_external_storage_path ();
		}
		if (!Directory.Exists (start)) {
			start = UnityEngine.Application.persistentDataPath;
		}
		find (start, false);
	}

	/// <summary>
	/// Enters dir; recursive also lists matching files of every subfolder.
	/// </summary>
	public void find (string dir, bool recursive) {
		if (!Directory.Exists (dir)) {
			return;
		}
		Core.get_instance ().current_finder_path = dir;
		files = Directory.GetFiles (dir, pattern, recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly).OrderBy (f => f).ToList ();
		directories = Directory.GetDirectories (dir).OrderBy (d => d).ToList ();
	}
}
