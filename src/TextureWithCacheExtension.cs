/*
 * Loads a set of cached files onto a GameObject, a RawImage or an AudioSource. Each extension
 * method adds a CacheFileLoader, sets its target and callback, and calls apply. apply builds
 * cache_files in url_maps order, reusing ready entries from the shared cache manager and creating
 * new ones for the rest. When online and the last entry still needs downloading, it starts a
 * download chain that handles one file at a time. Each frame Update applies files as they become
 * ready; once the last one is ready, it applies that file and removes the loader.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CacheFileLoader : MonoBehaviour {
	public Dictionary<string, ElsatorFile> url_maps = new Dictionary<string, ElsatorFile>();
	public List<CacheFile> cache_files = new List<CacheFile>();

	/// <summary>
	/// Position of the next entry in the download chain; download's continuation advances it.
	/// </summary>
	public int index = 0;

	public GameObject target_gameobject = null;
	public RawImage target_rawimage = null;
	public AudioSource target_audiosource = null;

	public string target_element = string.Empty;

	public System.Action<GameObject> action_gameobject = null;
	public System.Action<RawImage> action_rawimage = null;
	public System.Action<AudioSource, AudioClip> action_audiosource = null;

	bool last_assignment_started = false;


	public void apply() {
		cache_files.Clear();
		foreach(KeyValuePair<string, ElsatorFile> entry in url_maps) {
			var url = entry.Key;
			var file = entry.Value;

			// If the shared manager holds several entries for the same URL, LastOrDefault takes
			// the most recently added one.
			var cache_file = Core.get_instance().cache_file_manager.cache_files.LastOrDefault(c => c.url == url);
			if(cache_file == null || cache_file.require_download()){
				// Externally hosted files download from their external URL but are stored at the
				// same copied path.
				if(file.is_external_hosted()){
					cache_files.Add(new CacheFile(file.external_download_url, file.get_copied_path(), file));
				}
				else{
					cache_files.Add(new CacheFile(url, file.get_copied_path(), file));
				}
			}
			else{
				// The reused entry's flag is cleared so Update can attach it to this target again.
				cache_file.reset_texture_assignment();
				cache_files.Add(cache_file);
			}
		}

		// Only the last entry decides whether downloading starts; if it is already ready, the
		// chain does not start even when earlier entries still need downloading.
		if (Core.get_instance ().cache_file_manager.is_online () && cache_files.Last ().require_download ()) {
			download ();
		}
	}

	public bool cached_all() {
		var result = true;

		foreach (var file in cache_files) {
			if(file.require_download()){
				result = false;
			}
		}

		return result;
	}

	/// <summary>
	/// Each continuation advances index and calls download again, so files download one at a time
	/// in list order; entries that need no download are skipped right away.
	/// </summary>
	public void download() {
		if (cache_files.Count > index) {
			var download_file = cache_files [index];

			if (download_file.require_download ()) {
				download_file.download ().ContinueWith (
					t => {
						// Only successful downloads are registered with the shared manager, but a
						// failed one still moves the chain on to the next entry.
						if (download_file.is_ready_to_use) {
							Debug.Log ("download completed:" + download_file.url);
							download_file.is_ready_to_use = true;

							Core.get_instance ().cache_file_manager.add (download_file);
						}

						index += 1;
						download ();
					}
				);
			}
			else{
				// skip cachefile.is_ready_to_use == true
				index += 1;
				download ();
			}
		}
	}

	void Update() {
		var last_file = cache_files.Last ();

		// While the final file is still pending, earlier files are applied as soon as they are
		// ready, and the per-file flag stops any file from being applied twice.
		if (last_file.require_download ()) {
			// Destroy takes effect at the end of the frame, so the rest of this Update still runs.
			if (Core.get_instance ().cache_file_manager.is_online () == false) {
				Destroy(this);
			} 

			foreach (var cache_file in cache_files) {
				if (cache_file.is_ready_to_use == true) {		// elements download completed
					if (cache_file.is_texture_assignment_started() == false) {
						if (target_gameobject != null) {
							cache_file.apply (target_gameobject, target_element, action_gameobject);
						}
						if (target_rawimage != null) {
							cache_file.apply (target_rawimage, action_rawimage);
						}
						if (target_audiosource != null) {
							cache_file.apply (target_audiosource, action_audiosource);
						}
					}
				}
			}
		} 
		else {
			// The last file is applied only once and then the loader removes itself.
			if (last_assignment_started == false) {
				last_assignment_started = true;

				if (target_gameobject != null) {
					cache_files.Last ().apply (target_gameobject, target_element, action_gameobject);
				}
				if (target_rawimage != null) {
					cache_files.Last ().apply (target_rawimage, action_rawimage);
				}
				if (target_audiosource != null) {
					cache_files.Last ().apply (target_audiosource, action_audiosource);
				}

				GameObject.Destroy (this);
			}
		}
	}
	
}


public static class TextureWithCacheExtension{

	public static void load_from_urls_with_cache(this GameObject gameObject, string element, Dictionary<string, ElsatorFile> url_maps, System.Action<GameObject> action = null) {
		var cache_file_loader = gameObject.AddComponent<CacheFileLoader>();
		cache_file_loader.url_maps = url_maps;
		cache_file_loader.target_gameobject = gameObject;
		cache_file_loader.target_element = element;
		cache_file_loader.action_gameobject = action;

		cache_file_loader.apply ();
	}

	public static void load_from_urls_with_cache(this RawImage rawimage, Dictionary<string, ElsatorFile> url_maps, System.Action<RawImage> action = null) {
		var cache_file_loader = rawimage.gameObject.AddComponent<CacheFileLoader>();
		cache_file_loader.url_maps = url_maps;
		cache_file_loader.target_rawimage = rawimage;
		cache_file_loader.action_rawimage = action;

		cache_file_loader.apply ();
	}

	public static void load_from_urls_with_cache(this AudioSource audiosource, Dictionary<string, ElsatorFile> url_maps, System.Action<AudioSource, AudioClip> action = null) {
		var cache_file_loader = audiosource.gameObject.AddComponent<CacheFileLoader>();
		cache_file_loader.url_maps = url_maps;
		cache_file_loader.target_audiosource = audiosource;
		cache_file_loader.action_audiosource = action;

		cache_file_loader.apply ();
	}

}
