using System;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Plays videos through AVProVideoManager and copies packaged videos out of the app package into
/// the persistent folder.
/// </summary>
public class VideoManager {

	protected static VideoManager instance = null;

	// started: an extraction is running; completed: the last one has finished.
	public bool extract_zip_started = false;
	public bool extract_zip_completed = false;

	Task extract_task = null;
	Action extract_callback = null;

	private VideoManager()
	{
	}

	public GameObject load_and_play(string path, bool loop = true, bool autoplay = true, GameObject target = null, bool white = false, bool use_spatial = false)
	{
		return AVProVideoManager.get_instance ().load_and_play (path, loop, autoplay, target, white, use_spatial);
	}

	/// <summary>
	/// Copies one entry of the package (an Android package keeps it under assets/; a plain
	/// streaming-assets folder holds it as a file) to dest_dir on a background task. The copy is
	/// renamed into place only when whole. on_done runs from extract_zip_update on the main thread;
	/// a second call while one runs queues behind it.
	/// </summary>
	public void extract_zip(string zip_path, string entry_name, string dest_dir, Action on_done)
	{
		Debug.Log ("extract_zip: " + zip_path + " " + entry_name + " -> " + dest_dir);
		extract_zip_started = true;
		extract_zip_completed = false;
		extract_callback += on_done;
		extract_task = (extract_task ?? Task.CompletedTask).ContinueWith (t => {
			string dest_path = Path.Combine (dest_dir, entry_name);
			string part_path = dest_path + ".part";
			Directory.CreateDirectory (dest_dir);
			if (Directory.Exists (zip_path)) {
				File.Copy (Path.Combine (zip_path, entry_name), part_path, true);
			} else {
				using (ZipArchive zip = ZipFile.OpenRead (zip_path)) {
					ZipArchiveEntry entry = zip.GetEntry ("assets/" + entry_name) ?? zip.GetEntry (entry_name);
					if (entry == null) {
						throw new FileNotFoundException ("no entry " + entry_name + " in " + zip_path);
					}
					entry.ExtractToFile (part_path, true);
				}
			}
			File.Move (part_path, dest_path, true);
		});
	}

	/// <summary>
	/// Per-frame pump: once the extraction has finished, marks it completed and runs the callback.
	/// </summary>
	public void extract_zip_update()
	{
		if (extract_task == null || !extract_task.IsCompleted) {
			return;
		}
		Task task = extract_task;
		Action callback = extract_callback;
		extract_task = null;
		extract_callback = null;
		extract_zip_started = false;
		extract_zip_completed = true;

		if (task.Exception != null) {
			Debug.LogError ("extract_zip failed: " + task.Exception.GetBaseException ().Message);
		} else if (callback != null) {
			callback ();
		}
	}

	public static VideoManager get_instance()
	{
		if (instance == null) {
			instance = new VideoManager ();
		}
		return instance;
	}
}
