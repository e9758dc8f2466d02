using UnityEngine;
using System;
using System.IO;

/// <summary>
/// Lazily created singleton for text files. Relative names live under persistentDataPath; absolute
/// paths are used as they are.
/// </summary>
public class file_io_unity {
	protected static file_io_unity instance = null;

	private file_io_unity () {
	}

	public string get_unity_path (string file_name) {
		if (Path.IsPathRooted (file_name)) {
			return file_name;
		}
		return Path.Combine (Application.persistentDataPath, file_name);
	}

	public bool Exists (string name) {
		return File.Exists (get_unity_path (name));
	}

	public string ReadText (string name) {
		return File.ReadAllText (get_unity_path (name));
	}

	public void WriteText (string name, string text) {
		string path = get_unity_path (name);
		string dir = Path.GetDirectoryName (path);
		if (!string.IsNullOrEmpty (dir)) {
			Directory.CreateDirectory (dir);
		}
		File.WriteAllText (path, text);
	}

	/// <summary>
	/// The device's external storage: EXTERNAL_STORAGE as Android sets it, else "external" under
	/// persistentDataPath.
	/// </summary>
	public string get_external_storage_path () {
		string path = Environment.GetEnvironmentVariable ("EXTERNAL_STORAGE");
		if (string.IsNullOrEmpty (path)) {
			path = Path.Combine (Application.persistentDataPath, "external");
		}
		return path;
	}

	public static file_io_unity get_instance () {
		if (instance == null) {
			instance = new file_io_unity ();
		}
		return instance;
	}
}
