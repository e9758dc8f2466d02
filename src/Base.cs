/*
 * Loads a project bundle (from the CDN when the device has network, otherwise from a cached text
 * file) and hands its raw text to DataManager, which builds the project's customizations from it.
 * ElsatorBundle keeps the bundle state in static fields: raw_result holds the latest text and
 * updating guards a reload that on_update finishes once DataManager reports it is initialized.
 * ElsatorFile chooses where each media file comes from: a copy in the persistent data path,
 * Resources, streaming assets, external storage, or CDN URLs. ElsatorEffect and ElsatorFolder
 * build on their base classes to play effect audio and to start media from a folder.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

/// <summary>
/// Instance fields mirror one bundle record; the static members hold the one process-wide bundle
/// that is loaded, cached and reloaded.
/// </summary>
public class ElsatorBundle
{
    public string _id = string.Empty;
    public string version_timestamp = string.Empty;
    public string version_viewer = string.Empty;
    public string version_app = string.Empty;
    public string user = string.Empty;
    public string project = string.Empty;
    public int user_grade = 0;
    public string app_id = string.Empty;
    public string package_hash = string.Empty;
    public string project_hash = string.Empty;
    public string mode = "Production";
    public bool no_watermark = false;
    public ElsatorBundleData data;

    /// <summary>
    /// Set while a reload from update_with_latest_online_bundle is in flight; a second call is
    /// ignored until on_update or a null response clears it.
    /// </summary>
    public static bool updating = false;
    /// <summary>
    /// Latest bundle text, from the CDN download or the cache file; update_with_dynamic passes it
    /// to DataManager as it is.
    /// </summary>
    public static string raw_result = string.Empty;
    public static string bundle_hash = string.Empty;
    /// <summary>
    /// Name under file_io_unity where the last downloaded bundle text is written and read back
    /// offline.
    /// </summary>
    private static string bundle_cache_name = "bundle.txt";

    /// <summary>
    /// The hash is stored before branching because to_url reads it from the static field. The Task
    /// that update_online returns is not awaited, so this returns before the download finishes.
    /// </summary>
    public static void update_with_using_cache(string bundle_hash)
    {
        ElsatorBundle.bundle_hash = bundle_hash;

        Debug.Log(Application.internetReachability);

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            update_offline();
        }
        else
        {
            update_online();
        }
    }

    public static string to_url()
    {
        // The current UTC time is appended as a query string, so each request URL differs from the
        // last even for the same bundle hash.
        return Core.get_instance().get_cdn_url() + "/bundles/" + bundle_hash + "?" + DateUtils.to_safe_string(System.DateTime.UtcNow);
    }

    static System.Func<System.Threading.Tasks.Task<string>, System.Threading.Tasks.Task<string>> os;
    static System.Action<string> ot;

    /// <summary>
    /// Both branches set ready_to_initialize, so initialization goes ahead whether or not the
    /// download worked. On success the text is cached first, so a later offline start can use it.
    /// </summary>
    private static System.Threading.Tasks.Task<string> update_online()
    {
        string url = ElsatorBundle.to_url();
        return HttpTask.get_async(url).ContinueWith((t) =>
        {
            Debug.Log(t);
            // A failed download marks the core offline; raw_result is left as it was and nothing
            // is saved.
            if (t.Exception != null)
            {
                Core.get_instance().offline = true;
                DataManager.get_instance().ready_to_initialize = true;
                Debug.Log(t.Exception.ToString());
            }
            else
            {
                ElsatorBundle.raw_result = t.Result;
                Debug.Log("save_to_cache: dynamic ");
                ElsatorBundle.save_to_cache();
                DataManager.get_instance().ready_to_initialize = true;
            }
            // The continuation returns the original Task<string>, so ContinueWith yields a nested
            // task and Unwrap flattens it back to Task<string>.
            return t;
        }
        ).Unwrap();
    }

    /// <summary>
    /// These three helpers share bundle_cache_name, so save_to_cache followed later by
    /// load_from_cache brings back the same raw_result.
    /// </summary>
    public static void save_to_cache()
    {
        file_io_unity.get_instance().WriteText(bundle_cache_name, raw_result);
    }

    public static void load_from_cache()
    {
        raw_result = file_io_unity.get_instance().ReadText(bundle_cache_name);
    }

    public static bool cache_exist()
    {
        return file_io_unity.get_instance().Exists(bundle_cache_name);
    }

    /// <summary>
    /// With a cache, the stored text is applied as if freshly downloaded. Without one, DataManager
    /// falls back to init_customizes, and "on_home" fires unless the caller passes false.
    /// </summary>
    public static void update_offline(bool transition_to_home = true)
    {
        if (cache_exist())
        {
            Debug.Log("cache_exist");
            load_from_cache();
            update_with_dynamic();
        }
        else
        {
            Debug.Log("no cache and no streaming ");
            // No bundle text exists here, so raw_result stays as it was and customizations come
            // only from DataManager.
            DataManager.get_instance().init_customizes();
            if (transition_to_home)
            {
                EventManager.get_instance().execute("on_home", null);
            }
        }
    }

    /// <summary>
    /// Offline re-reads the cache through update_offline; online reuses the raw_result already in
    /// memory from the last download.
    /// </summary>
    public static void init_customizes()
    {
        if (Core.get_instance().is_offline())
        {
            update_offline();
        }
        else
        {
            update_with_dynamic();
        }
    }

    /// <summary>
    /// Passes whatever raw_result holds at call time, including an empty string if nothing has been
    /// loaded.
    /// </summary>
    static void update_with_dynamic()
    {
        DataManager.get_instance().init_customizes_with_bundle(raw_result);
    }

    /// <summary>
    /// Starts a reload of the newest bundle for a project through the API. Completion is not
    /// handled here: on_update finishes the update once DataManager sets initialized.
    /// </summary>
    public static void update_with_latest_online_bundle(string project_id)
    {
		Debug.Log ("update_with_latest_online_bundle " + updating.ToString ());
        if (!updating)
        {
            updating = true;
            // Cleared before the request so that on_update cannot act on the state from the
            // previous bundle while the new one is still loading.
            DataManager.get_instance().initialized = false;

            Dictionary<string, string> fields = new Dictionary<string, string>();
            fields["project_id"] = project_id;

            ApiManager.get_instance().post("api/bundle/get_latest", fields, (bundle) =>
            {
                // A null response leaves initialized false, so on_update never completes this
                // update; updating is cleared so that a later call can try again.
                if (bundle != null)
                {
                    Debug.Log("Done: " + bundle);
                    DataManager.get_instance().init_customizes_with_bundle(bundle);
                }
                else
                {
                    updating = false;
                }
            });
        }
    }

    /// <summary>
    /// Does nothing unless a reload is in flight and DataManager is initialized again; it then
    /// clears updating, so the follow-up steps run once for each reload.
    /// </summary>
    public static void on_update()
    {
        if (updating && DataManager.get_instance().initialized)
        {
            Debug.Log("DataManager.get_instance ().initialized ");
            updating = false;
            DataManager.get_instance().ensure_files();
            // With an active cinema, the cinema adds a link to its first media; otherwise the app
            // returns home.
            if (elsator_cinema.active != null)
            {
                elsator_cinema.active.add_link_to_first_media();
            }
            else
            {
                Core.get_instance().to_home(false);
            }
        }
    }
}


/// <summary>
/// Holds the bundle's collections; each list starts empty, so code can iterate over one that was
/// never filled.
/// </summary>
public class ElsatorBundleData
{
    public List<ElsatorTask> tasks = new List<ElsatorTask>();
    public List<ElsatorMedia> medias = new List<ElsatorMedia>();
    public List<ElsatorHotspot> hotspots = new List<ElsatorHotspot>();
    public List<ElsatorLink> links = new List<ElsatorLink>();
    public List<ElsatorAction> actions = new List<ElsatorAction>();
    public List<ElsatorInput> inputs = new List<ElsatorInput>();
    public List<ElsatorBranding> brandings = new List<ElsatorBranding>();
    public List<ElsatorFile> files = new List<ElsatorFile>();
    public List<ElsatorFolder> folders = new List<ElsatorFolder>();
    public List<ElsatorEffect> effects = new List<ElsatorEffect>();
    public List<ElsatorQuestion> questions = new List<ElsatorQuestion>();
}



/// <summary>
/// Effect whose apply plays its audio0 file when one is set.
/// </summary>
public class ElsatorEffect : ElsatorBase3d
{
    public override string get_class_name()
    {
        return "input";
    }

    /// <summary>
    /// Virtual so subclasses can add to the effect; with no audio0, nothing happens here.
    /// </summary>
    public virtual void apply()
    {
        if (audio0 != null)
        {
            audio0.play_audio();
        }
    }

    /// <summary>
    /// When a destination is set, its download needs stand for this effect's; otherwise the base
    /// class decides.
    /// </summary>
    public override CacheFileRequest download_required(bool force = false)
    {
        Debug.Log("input: download_required() ");
        if (destination != null)
        {
            return destination.download_required(force);
        }

        return base.download_required(force);
    }
}

/// <summary>
/// Describes one media file and resolves where to load it from: a copy in the persistent data path,
/// Resources (under its hash), streaming assets, external storage or CDN URLs. streaming and
/// download choose between those sources.
/// </summary>
public class ElsatorFile
{
    public string _id = string.Empty;
    public string hash = string.Empty;
    public string name = string.Empty;
    public string safe_name = string.Empty;
    public string contents_path = string.Empty;
    public string thumbnail_path = string.Empty;
    public string preview_path = string.Empty;
    public string element = string.Empty;
    public string extension = string.Empty;
    /// <summary>
    /// -1 stays until a size is assigned; should_be_extracted compares it against 1,000,000,000 and
    /// is_ready reports it as the request total.
    /// </summary>
    public int size = -1;
    public string file_type = string.Empty;
    public bool streaming = false;
    public int last_modified = -1;
    public int width = 0;
    public int height = 0;
    public bool download = true;
    public int bitrate = 0;
    public int duration = 0;
    public string format = null;
    public string parent = string.Empty;
    public string video_format = null;
    public string video_profile = null;
    public string rendition_id = string.Empty;

    /// <summary>
    /// "external" here, together with a non-empty external_download_url, makes is_external_hosted
    /// true and get_urls use the external URL.
    /// </summary>
    public string resolution_video = "best";
    public string external_download_url = string.Empty;
    public string external_streaming_url = string.Empty;

    /// <summary>
    /// Builds a CDN URL for a rendition. Example: for contents_path ".../content/a/b.mp4" the
    /// extension ".mp4" is cut off to give ".../content/a/b/", and "best" then adds
    /// "hls_12M_2048-1536.m3u8".
    /// </summary>
    public string get_streaming_path(string rendition = "best", string external_path = "")
	{
        string extension = Path.GetExtension(contents_path);
        // Strips the trailing extension (if any) from the contents path and adds a slash, giving a
        // folder that holds the HLS renditions.
        string path = to_cdn(contents_path.Substring(0, contents_path.Length - extension.Length) + "/");
        // Only paths on the dev and production CDN hosts have their content segment rewritten to
        // movie; other hosts pass through unchanged.
        path = path.Replace("dev-cdn.media.example/content", "dev-cdn.media.example/movie");
        path = path.Replace("cdn.media.example/content", "cdn.media.example/movie");

        string final_path = string.Empty;

        switch (rendition)
        {
            // "original" skips the rendition folder and returns the contents path itself,
            // rewritten only by to_cdn.
            case "original":
			    final_path = this.to_cdn(this.contents_path);
                break;
            case "best":
                final_path = path + "hls_12M_2048-1536.m3u8";
                break;
            case "safe":
                final_path = path + "hls_2M.m3u8";
                break;
            case "external":
                final_path = external_path;
                break;
            default:
                final_path = path + "hls_12M_2048-1536.m3u8";
                break;
        }

		return final_path;
	}

	/// <summary>
	/// Example: hash "h1" with safe_name empty and name "clip.mp4" gives "h1_clip.mp4"; a non-empty
	/// safe_name takes the place of name.
	/// </summary>
	public string get_safe_name()
	{
		string final_name = hash + "_";
		if (this.safe_name != null && this.safe_name != string.Empty)
		{
            final_name += this.safe_name;
		}
		else
		{
			final_name += this.name;
		}

		return final_name;
	}

	/// <summary>
	/// Example: "h1_clip.mp4" with extension ".mp4" becomes "h1_clip"; Replace removes every match
	/// of the extension text, not only a trailing one.
	/// </summary>
	public string get_safe_basename()
	{
        if (extension != null && extension != string.Empty)
		{
			return this.get_safe_name().Replace(extension, string.Empty);
		}
		else
		{
			return this.get_safe_name();
		}
	}

	/// <summary>
	/// Example: hash "h1" and extension ".mp4" give "h1.mp4", the file name used in persistent
	/// data, streaming assets and external storage.
	/// </summary>
	public string get_short_name()
	{
		return this.hash + this.extension;
	}

	public string get_short_name_without_extension()
	{
		return this.hash;
	}

	/*
	* Assign Resources
	*/

	public void assign_image(GameObject target, bool require_original = false, System.Action<GameObject> callback = null, bool use_caching = false)
	{
		// Packaged files are tried in order: a copy in the persistent data path, then a Resources
		// texture, then the streaming assets file. Streaming files go through the URL cache using
		// get_urls.
		if (!this.streaming)
		{
            if (is_copied_path_available ())
            {
                string final_path = "file://" + get_copied_path();
                Debug.Log("final_path: " + final_path);
                target.load_from_url(final_path, ()=>
                {
                    if (callback != null)
                    {
                        callback(target);
                    }
                });
            }
            else
            {
				// Loads the texture without caching; a null result means no Texture2D exists at
				// resource_path.
				Texture2D texture = this.resource_load_as_texture_2d();
				if (texture != null)
				{
					target.GetComponent<Renderer>().material.mainTexture = texture;

					if (callback != null)
					{
						callback(target);
					}
				}
				else
				{
                    
                    // The call with no arguments binds to the parameterless overload, so this is
                    // the streaming assets path, not a CDN rendition.
                    string final_path = this.get_streaming_path();
                    Debug.Log("texture is not in resources. try final_path: " + final_path);
                    target.load_from_url(final_path, ()=>
                    {
                        if (callback != null)
                        {
                            callback(target);
                        }
                    });
				}
			}
		}
		else
		{
            // require_original picks the contents URL instead of the preview, unless the file is
            // external hosted.
            target.load_from_urls_with_cache("image", this.get_urls(require_original), callback);
        }
	}

    /// <summary>
    /// Same source order as the GameObject overload, but the texture is set on the RawImage
    /// directly.
    /// </summary>
    public void assign_image(UnityEngine.UI.RawImage target, bool require_original = false, System.Action<UnityEngine.UI.RawImage> callback = null)
    {
        if (!this.streaming)
        {
            if (is_copied_path_available ())
            {
                string final_path = "file://" + get_copied_path();
                Debug.Log("is_copied_path_available final_path: " + final_path);
                target.load_from_url(final_path, ()=>
                {
                    if (callback != null)
                    {
                        callback(target);
                    }
                });
            }
            else
            {
				Texture2D texture = this.resource_load_as_texture_2d();
				if (texture != null)
				{
                    target.texture = texture;

					if (callback != null)
					{
						callback(target);
					}
				}
				else
				{
                    string final_path = this.get_streaming_path();
                    Debug.Log("texture is not in resources. try final_path: " + final_path);
                    target.load_from_url(final_path, ()=>
                    {
                        if (callback != null)
                        {
                            callback(target);
                        }
                    });
				}
			}
		}
		else
		{
            target.load_from_urls_with_cache(this.get_urls(require_original), callback);
		}
	}

    public string get_external_storage_path ()
    {
        string external_storage_path = file_io_unity.get_instance().get_external_storage_path();
        string ext_root_path = Path.Combine(external_storage_path, Core.get_instance().app_id);
        string ext_config_file_path = Path.Combine(ext_root_path, "config.txt");

        string final_media_root_path = ext_root_path;
        Debug.Log("ElsaTor default_root_path: " + final_media_root_path);

        string specified_root_path = ElsatorBranding.get_text(deficiency.BRANDING_EXTERNAL_STORAGE_PATH);
        if (specified_root_path != string.Empty)
        {
            final_media_root_path = specified_root_path;
            Debug.Log("ElsaTor specified_root_path: " + final_media_root_path);
        }

        Debug.Log("ElsaTor config_file_path: " + ext_config_file_path);
        // config.txt is looked up only under the default app folder, even when branding names
        // another root.
        if (Directory.Exists(ext_root_path)
        && File.Exists(ext_config_file_path))
        {
            //external hosted storage.
            Debug.Log("ElsaTor config_file exists.");
            string config_media_root_path = File.ReadAllText(ext_config_file_path);

            // Newline characters are removed so that a file ending with a line break still forms a
            // usable path.
            config_media_root_path = config_media_root_path.Replace("\n", string.Empty);

            if (config_media_root_path != string.Empty)
            {
                final_media_root_path = config_media_root_path;
                Debug.Log("ElsaTor config_media_root_path: " + final_media_root_path);
            }
        }
        Debug.Log("ElsaTor final_media_root_path:" + final_media_root_path);
        return "file://" + Path.Combine(final_media_root_path, this.get_short_name());
    }

    /// <summary>
    /// Example: "jar:file:/data/app/x.apk!/assets" loses "!/assets" and then "jar:file:", leaving
    /// "/data/app/x.apk".
    /// </summary>
    public string get_apk_path ()
    {
        string apk_path = Core.get_instance().streaming_assets_path.Replace("!/assets", string.Empty).Replace("jar:file:", string.Empty);
        Debug.Log("apk_path: " + apk_path);

        return apk_path;
    }

    /// <summary>
    /// Files larger than this are played from an extracted copy in the persistent data path instead
    /// of in place.
    /// </summary>
    public bool should_be_extracted ()
    {
        if (size > 1000000000)
        {
            return true;
        }
        return false;
    }

    public bool is_copied_path_available ()
    {
        return System.IO.File.Exists(get_copied_path());
    }

    /// <summary>
    /// Built with "/" rather than Path.Combine, under persistent_data_path, using the short name.
    /// </summary>
    public string get_copied_path ()
    {
        return Core.get_instance().persistent_data_path + "/" + get_short_name();
    }

    /// <summary>
    /// Used by assign_image, assign_text, ensure_existence and assign_video's packaged checks,
    /// whenever they call get_streaming_path with no arguments.
    /// </summary>
    public string get_streaming_path ()
    {
        return Path.Combine(Core.get_instance().streaming_assets_path, get_short_name());
    }

    /// <summary>
    /// Removes only the persistent copy; returns false when there is none to delete.
    /// </summary>
    public bool delete()
    {
        Debug.Log("Delete file");
        string path = get_copied_path();

        if (System.IO.File.Exists(path))
        {
            System.IO.File.Delete(path);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Extracts the short-name entry from the archive at get_apk_path into the persistent data
    /// path, then runs callback.
    /// </summary>
    public void copy_from_apk(System.Action callback)
    {
        VideoManager.get_instance().extract_zip(get_apk_path(), get_short_name(), Core.get_instance().persistent_data_path, callback);
    }

    /// <summary>
    /// Packaged videos start from the short name or external storage, but an extracted or copied
    /// file in persistent data wins. Streaming videos use the downloaded copy when download is set,
    /// otherwise a CDN rendition or the external URL.
    /// </summary>
    public void assign_video(GameObject target, System.Action<GameObject> callback = null, bool loop = true, bool autoplay = true, bool white = false, string resolution = "best", bool use_spatial = false)
    {
        if (!streaming)
        {
            string final_path = get_short_name();
            Debug.Log("has_external_storage: " + Core.get_instance().has_external_storage());
            //Check external storage.
            if (Core.get_instance().has_external_storage())
            {
                final_path = get_external_storage_path();
            }
                // Extraction overrides the external storage path; for large files the persistent
                // copy is always the one played.
                if (should_be_extracted())
                {
                    final_path = "file://" + get_copied_path();
                    if (!is_copied_path_available())
                    {
                        // Extraction runs first, and playback and the callback happen only when it
                        // finishes.
                        copy_from_apk(() =>
                        {
                            VideoManager.get_instance().load_and_play(final_path, loop, autoplay, target, white, use_spatial);

                            if (callback != null)
                            {
                                callback(target);
                            }
                        });
                        // Returning here keeps the playback below from also starting before the
                        // extracted file exists.
                        return;
                    }
                }
                else if (is_copied_path_available())
                {
                    final_path = "file://" + get_copied_path();
                }
       
            Debug.Log("Final: " + final_path);
            VideoManager.get_instance().load_and_play(final_path, loop, autoplay, target, white, use_spatial);

            if (callback != null)
            {
                callback(target);
            }
        }
        else
        {
            string final_path = string.Empty;
            // Assumes the file was already downloaded to the persistent path, for example after
            // is_ready reported it as required.
            if (download)
            {
                final_path = "file://" + get_copied_path();
                Debug.Log("download: " + final_path);
            }
            else
            {
                // The rendition decides the URL; external_streaming_url is used only when
                // resolution is "external".
                final_path = get_streaming_path(resolution, external_streaming_url);
            
                Debug.Log("Streaming: " + resolution + " " + final_path);
            }
            VideoManager.get_instance().load_and_play(final_path, loop, autoplay, target, white, use_spatial);

            if (callback != null)
            {
                callback(target);
            }
        }
    }

    /// <summary>
    /// Packaged audio comes from Resources at once; streaming audio arrives through the URL cache
    /// and the same callback.
    /// </summary>
    public void assign_audio(AudioSource target)
    {
        Debug.Log("assign_audio");
        if (!streaming)
        {
            AudioClip clip = this.resource_load_as_audio_clip();
            this.assign_audio_callback(target, clip);
        }
        else
        {
            Debug.Log("assign_audio streaming");
            target.load_from_urls_with_cache(this.get_urls(true), this.assign_audio_callback);
        }
    }

    /// <summary>
    /// Streaming files are ignored here; the clip plays once at the world origin.
    /// </summary>
    public void play_audio()
    {
        Debug.Log("play_audio");
        if (!this.streaming)
        {
            AudioClip clip = this.resource_load_as_audio_clip();
            AudioSource.PlayClipAtPoint(clip, Vector3.zero);
        }
    }

    /// <summary>
    /// A null clip stops the source; the same clip again does nothing, so a playing track is not
    /// restarted; a new clip starts only if the source is idle.
    /// </summary>
    void assign_audio_callback(AudioSource target, AudioClip clip)
    {
        if (clip == null)
        {
            target.Stop();
        }
        else if (target.clip != clip)
        {
            target.clip = clip;
            if (!target.isPlaying)
            {
                target.Play();
            }
        }
    }
    /// <summary>
    /// Shared by all files, so the engine prefab is created once for the process.
    /// </summary>
    public static GameObject tb_audio_engine_object = null;

    /// <summary>
    /// Unity's null comparison is also true for a destroyed object, so the engine is instantiated
    /// again after it has been destroyed.
    /// </summary>
    public void init_tb_audio_engine_object()
    {
        if (tb_audio_engine_object == null)
        {
            GameObject prefab = Resources.Load("Prefabs/TBAudioEngine") as GameObject;
            tb_audio_engine_object = GameObject.Instantiate(prefab);
        }
    }

    GameObject spatial_audio_object;
    TBE.TBSpatDecoder decoder;

    /// <summary>
    /// The listener is added to the cinema's head object only if it has none, and root is set only
    /// when the listener is new.
    /// </summary>
    void add_spatial_audio_listener(elsator_cinema cinema)
    {
        TBE.SpatialAudioListener listener = cinema.head_object.GetComponent<TBE.SpatialAudioListener>();
        if (listener == null)
        {
            listener = cinema.head_object.AddComponent<TBE.SpatialAudioListener>();
            listener.root = cinema.spatial_audio_root_object;
        }
    }

    public void play_spatial_audio_ready()
    {
        if (decoder != null)
        {
            decoder.play();
        }
    }

    /// <summary>
    /// Drives the decoder from an outside clock in milliseconds; it has no effect until
    /// assign_spatial_audio has created a decoder.
    /// </summary>
    public void sync_spatial_audio(float time_in_ms)
    {
        Debug.Log("sync_spatial_audio: " + time_in_ms);
        if (decoder != null)
        {
            decoder.setExternalClockInMs(time_in_ms);
        }
    }

    /// <summary>
    /// Each packaged call makes a new "spatial_audio" object and decoder that load on Start; the
    /// fields then point at the newest one.
    /// </summary>
    public GameObject assign_spatial_audio(bool wait = false)
    {
        init_tb_audio_engine_object();
        if (!streaming)
        {
            string final_audio_path = get_short_name();
            Debug.Log("assign_spatial_audio" + final_audio_path);

			spatial_audio_object = new GameObject("spatial_audio");
			decoder = spatial_audio_object.AddComponent<TBE.TBSpatDecoder>();
			decoder.streamingAsset = final_audio_path;
			decoder.loadTriggerType = TBE.TriggerType.Start;

            // With wait, the decoder loads but does not play until play_spatial_audio_ready is
            // called.
            if (!wait)
            {
				decoder.playTriggerType = TBE.TriggerType.Start;
            }
            else
            {
				decoder.playTriggerType = TBE.TriggerType.None;
            }
		}
		else
		{
            // No decoder is built for streaming files; the returned object is whatever an earlier
            // call left, possibly null.
            Debug.Log("assign_spatial_audio is not support streaming");
		}

		return spatial_audio_object;
    }

    public void destroy_spatial_audio()
    {
        Debug.Log("destroy_spatial_audio");
        if (spatial_audio_object != null)
        {
            GameObject.Destroy(spatial_audio_object);
        }
    }

    /// <summary>
    /// Text is read from the persistent copy, Resources, or the streaming assets file, or for
    /// streaming files from the first URL in get_urls. A new GameObject is created for each URL
    /// load.
    /// </summary>
    public void assign_text(System.Action<string> callback)
    {
        Debug.Log("assign_text");
        if (!this.streaming)
        {
            if (is_copied_path_available ())
            {
                Debug.Log("is_copied_path_available");
                string final_path = "file://" + get_copied_path();
                GameObject go = new GameObject();
                StringExtension.load_string_from_url(go, final_path, callback);
            }
            else
            {
                Debug.Log("Resources.Load()");
                TextAsset textObj = Resources.Load(this.resource_path()) as TextAsset;
				if (textObj != null)
                {
					if (callback != null)
					{
						callback(textObj.text);
					}
				}
				else
				{
                    Debug.Log("is_streaming_path_available");
                    string final_path = "file://" + get_streaming_path();
                    GameObject go = new GameObject();
                    StringExtension.load_string_from_url(go, final_path, callback);
				}
			}
		}
		else
		{
            Debug.Log("load_string_from_url");
			// get_urls always returns exactly one entry, so this key is the contents URL or the
			// external download URL.
			KeyValuePair<string, ElsatorFile> url_map = this.get_urls(true).FirstOrDefault();
			string streaming_path = url_map.Key;
            GameObject go = new GameObject();
            StringExtension.load_string_from_url(go, streaming_path, callback);
		}
	}

	/*
	 * Preloading
	 */

    public void preload()
    {
		this.resource_load_as_texture_2d(true);
    }

    /// <summary>
    /// Calls action with index + 1 once caching finishes, so callers can chain files by index;
    /// streaming files skip caching and continue at once.
    /// </summary>
    public void preload_async (System.Action<int> action, int index  = 0)
    {
        if (!this.streaming)
        {
            Debug.Log("add_caching : " + this.resource_path());
            ElsatorResourceManager.get_instance().cache_texture_async(this.resource_path(), () =>
            {
				action(index + 1);
            });
        }
        else
        {
            if (action != null)
            {
				action(index + 1);
            }
        }
    }

	/// <summary>
	/// With use_caching the texture comes from ElsatorResourceManager, which preload and
	/// preload_async fill; otherwise from Resources directly.
	/// </summary>
	public Texture2D resource_load_as_texture_2d(bool use_caching = false)
	{
        if (use_caching)
        {
            Debug.Log("use_caching  : " + this.resource_path());
            return ElsatorResourceManager.get_instance().load_texture(this.resource_path());
        }
        return Resources.Load(this.resource_path()) as Texture2D;
    }

	public AudioClip resource_load_as_audio_clip()
	{
        return Resources.Load(this.resource_path()) as AudioClip;
    }

	/*
	* Streaming
	*/

	public Dictionary<string, ElsatorFile> get_urls(bool require_original)
	{
        // Precedence: the preview URL, replaced by the contents URL when require_original is set,
        // replaced by the external download URL when external hosted. Each key maps back to this
        // file.
        Dictionary<string, ElsatorFile> result;
		result = new Dictionary<string, ElsatorFile> { {this.to_cdn(this.to_cdn(this.preview_path)), this} };
		if (require_original)
		{
			result.Clear();
			result[this.to_cdn(this.contents_path)] = this;
		}

        // The external check comes last, so it wins over require_original.
        if (is_external_hosted())
        {
            result.Clear();
            result[this.external_download_url] = this;
        }

		return result;
	}

	/// <summary>
	/// Packaged resources are keyed by hash alone, so files that share a hash resolve to the same
	/// resource.
	/// </summary>
	public string resource_path()
	{
        return "files/nofilter/" + this.hash;
	}

	/*
	 * Utils
	 */
	string to_cdn(string path)
	{
        // Rewrites the dev and production storage bucket prefixes to their CDN hosts; any other
        // path is returned unchanged.
        path = path.Replace("https://s3.amazonaws.com/dev.media-storage.vrbuilder", "http://dev-cdn.media.example");
        path = path.Replace("https://s3.amazonaws.com/media-storage.vrbuilder", "http://cdn.media.example");

        return path;
    }

    /// <summary>
    /// required is set only for streaming files with download enabled, or when force is set;
    /// otherwise the request keeps its defaults.
    /// </summary>
    public CacheFileRequest is_ready(bool require_original = true, bool force = false)
    {
        CacheFileRequest request = new CacheFileRequest();
        if (streaming || force)
        {
            if (download || force)
            {
                request.url_maps = get_urls(require_original);

                // required is true when the cache file manager does not report the URLs as ready;
                // total reports size, which is -1 if never set.
                request.required = !Core.get_instance().cache_file_manager.is_ready(get_urls(require_original));

                request.total = this.size;
            }
        }
        else
        {
            Debug.Log("is_ready: " + this.get_safe_basename() + "is not stereaming");
        }

        Debug.Log("request.required: " + request.required + " -> " + this.get_safe_basename());

        return request;
    }

    /// <summary>
    /// Packaged files that are missing are switched to streaming so that later loads fetch them
    /// remotely. Videos are checked in streaming assets by short name, and other files through
    /// Resources.
    /// </summary>
    public void ensure_existence ()
    {
        // existence is only logged; the change that matters is streaming being switched to true.
        bool existence = true;
        if (!streaming)
        {
            if (this.element == "video")
            {
                string streaming_path = get_streaming_path();
                if (!File.Exists(streaming_path))
                {
                    existence = false;
                    streaming = true;
                }
            }
            else
            {
                UnityEngine.Object obj = Resources.Load(resource_path());
                if (obj == null)
                {
                    existence = false;
                    streaming = true;
                }
            }
        }
        else
        {
            existence = false;
        }

        Debug.Log(existence + " -Ensure-" + get_safe_name());
    }

    /// <summary>
    /// Both conditions are needed: a download URL alone does not make the file external hosted.
    /// </summary>
    public bool is_external_hosted ()
    {
        return external_download_url != string.Empty && resolution_video == "external";
    }
}

/// <summary>
/// Folder whose own file drives downloads and whose focus button starts playback from the first
/// media.
/// </summary>
public class ElsatorFolder : ElsatorBase
{
    public string parent = string.Empty;
    public string label = string.Empty;
    public string text = string.Empty;
    public int order = -1;
    public bool active = false;

    public string file_thumbnail_path = string.Empty;
    public string file_contents_path = string.Empty;
    public string file_preview_path = string.Empty;
    public string file_name = string.Empty;
    public string file_safe_name = string.Empty;

    /// <summary>
    /// Static, so one folder is active at a time for the whole app.
    /// </summary>
    public static ElsatorFolder active_folder = null;

	ElsatorFolderUI ui_instance;

	/// <summary>
	/// The UI object is created once and re-synced on every call, so callers always get current
	/// values.
	/// </summary>
	public ElsatorFolderUI get_ui_instance ()
	{
		if (this.ui_instance == null)
		{
			this.ui_instance = new ElsatorFolderUI ();
		}

		this.ui_instance.sync (this, false);
		return this.ui_instance;
	}

    /// <summary>
    /// Only the folder's file is merged; a folder with no file returns an empty request.
    /// </summary>
    public override CacheFileRequest download_required(bool force = false)
    {
        CacheFileRequest request = new CacheFileRequest();
        if (this.file != null)
        {
            request.merge(this.file, true, force);
        }

        return request;
    }

    /// <summary>
    /// When home is skipped, the first media is set active and the next branding step runs;
    /// otherwise ElsatorMedia.start begins from the first media.
    /// </summary>
    public void on_focus_button_pressed (GameObject go)
    {
        active_folder = this; //Important.

        if (Core.get_instance().skip_home_enabled())
        {
            ElsatorMedia.active_media = ElsatorMedia.get_first();

            //on_next_branding.
            ElsatorBranding.on_next_branding();
        }
        else
        {
            //start and move.
            ElsatorMedia.start(
                ElsatorMedia.get_first()
            );
        }
    }
}
