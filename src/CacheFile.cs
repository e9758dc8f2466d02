using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

public class CacheFile {
	public string url;
	public string temp_local_path = string.Empty;
	public string safename = string.Empty;
	public ElsatorFile file;
	public bool is_ready_to_use;

	bool is_texture_assignment_start = false;
	bool download_started = false;

	public CacheFile() {
	}
	
	public CacheFile(string url, string local_path, ElsatorFile file) {
		this.url = url;
		this.temp_local_path = local_path;
		this.file = file;
	}

	public System.Threading.Tasks.Task<string> download() {
		download_started = true;

		Debug.Log ("download: " + local_path ());

		// The continuation returns the original task, so Unwrap gives a Task<string> that finishes
		// only after is_ready_to_use has been set and carries the download's own result or fault.
		return HttpTask.download_async (url, local_path ()).ContinueWith (t => {
			if(t.Exception != null) {
				Debug.Log(t.Exception.ToString());
			} 
			else if(t.IsCompleted && this.is_exist()){
				is_ready_to_use = true;
			}
			return t;
		}).Unwrap();
	}

	public string local_path() {
		return temp_local_path;
	}

	public string local_url() {
		return "file://" + local_path ();
	}

	/// <summary>
	/// A file already on disk still counts as needing download until this instance has marked it
	/// ready.
	/// </summary>
	public bool require_download() {
		return (this.is_exist () == false || this.is_ready_to_use == false);
	}
	public bool is_exist() {
		return System.IO.File.Exists (local_path ());
	}

	public void apply(GameObject gameObject, string element, System.Action<GameObject> action_gameobject) {
		if (element == "image") {
			// The flag is set only when a loader is actually added, so a second call while a
			// loader is still running changes nothing.
			if (!gameObject.GetComponent<TextureLoadFromUrl>()) {
				var texture_load = gameObject.AddComponent<TextureLoadFromUrl> ();
				texture_load.url = local_url ();
				texture_load.action_gameobject = action_gameobject;

				is_texture_assignment_start = true;
			}
		} else if (element == "video") {
			// Video plays straight from the local URL and the callback fires at once, without
			// setting the assignment flag.
			Debug.Log ("local_url: " + local_url ());
			VideoManager.get_instance().load_and_play(local_url (), true, true, gameObject, false, false);
			action_gameobject (gameObject);
		}
	}

	public void apply(RawImage rawimage, System.Action<RawImage> action_rawimage = null) {
		if (!rawimage.gameObject.GetComponent<RawImageLoadFromUrl>()) {
			var rawimage_load = rawimage.gameObject.AddComponent<RawImageLoadFromUrl> ();
			rawimage_load.url = local_url ();
			rawimage_load.action_rawimage = action_rawimage;

			is_texture_assignment_start = true;
		}
	}

	public void apply(AudioSource target, System.Action<AudioSource, AudioClip> action_audiosource = null) {
		if (!target.gameObject.GetComponent<AudioClipLoadFromUrl>()) {
			var audio_load = target.gameObject.AddComponent<AudioClipLoadFromUrl> ();
			audio_load.url = local_url ();
			audio_load.action_audiosource = action_audiosource;

			is_texture_assignment_start = true;
		}
	}

	public bool is_texture_assignment_started() {
		return is_texture_assignment_start;
	}

	public void reset_texture_assignment() {
		is_texture_assignment_start = false;
	}

	public bool is_download_started() {
		return this.download_started;
	}

	public void cancel(){
		HttpTask.cancel (this.url);
	}
}
