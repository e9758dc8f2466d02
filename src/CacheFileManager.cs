using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Registry of downloaded files and the downloader behind the download dialogs, the progress
/// overlay and canvas_download_or_streaming. Every callback of start() runs on the main thread,
/// through parse_base.run_on_main_thread.
/// </summary>
public class CacheFileManager {
	List<CacheFile> files = new List<CacheFile> ();
	// url -> ends the start() job that fetches it.
	Dictionary<string, Action> active_jobs = new Dictionary<string, Action> ();
	List<LargeFileDownloadManager> large_file_managers = new List<LargeFileDownloadManager> ();
	bool career_network_accepted = false;
	string index_path;

	public CacheFileManager () {
		// Files fetched in earlier sessions are listed in the index, one "url<TAB>path" a line.
		index_path = Path.Combine (Application.persistentDataPath, "cache_files.txt");
		if (File.Exists (index_path)) {
			foreach (string line in File.ReadAllLines (index_path)) {
				string[] parts = line.Split ('\t');
				if (parts.Length == 2 && File.Exists (parts [1])) {
					files.Add (new CacheFile (parts [0], parts [1], null) { is_ready_to_use = true });
				}
			}
		}
	}

	/// <summary>
	/// Downloads go ahead without asking on Wi-Fi/LAN, or once mobile data was accepted.
	/// </summary>
	public bool allow_career_network {
		get { return career_network_accepted || Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork; }
	}

	public void accept_career_network () {
		career_network_accepted = true;
	}

	public bool is_online () {
		return Application.internetReachability != NetworkReachability.NotReachable;
	}

	/// <summary>
	/// A snapshot, so callers can search it while downloads add to the registry.
	/// </summary>
	public List<CacheFile> cache_files {
		get { lock (files) { return new List<CacheFile> (files); } }
	}

	/// <summary>
	/// Thread-safe: download continuations call it.
	/// </summary>
	public void add (CacheFile cache_file) {
		lock (files) {
			files.Add (cache_file);
			try {
				File.AppendAllText (index_path, cache_file.url + "\t" + cache_file.local_path () + "\n");
			} catch (Exception e) {
				Debug.Log ("cache index: " + e.Message);
			}
		}
	}

	public bool is_ready (Dictionary<string, ElsatorFile> url_maps) {
		return url_maps.Keys.All (url => is_ready (url));
	}

	bool is_ready (string url) {
		CacheFile cache_file = cache_files.LastOrDefault (c => c.url == url);
		return cache_file != null && !cache_file.require_download ();
	}

	/// <summary>
	/// Fetches every URL of the request that is not cached yet, one file after another (through
	/// the LargeFileDownloadManager queue when branding 300 is on), and returns how many it will
	/// fetch. Progress is (url, file 0..1, total 0..1); the total is weighted by bytes when every
	/// size is known, else by file count. A failure or a cancel ends the job with on_failed or
	/// on_canceled instead of on_all_completed. Nothing to fetch: on_all_completed at once.
	/// </summary>
	public int start (CacheFileRequest request, Action<string> on_file_completed, Action<string, float, float> on_progress, Action on_all_completed, Action<string, CacheFile> on_failed, Action on_canceled) {
		List<CacheFile> pending = new List<CacheFile> ();
		foreach (KeyValuePair<string, ElsatorFile> entry in request.url_maps) {
			if (!is_ready (entry.Key)) {
				pending.Add (new CacheFile (entry.Key, entry.Value.get_copied_path (), entry.Value));
			}
		}
		long total = pending.All (c => c.file.size > 0) ? pending.Sum (c => (long)c.file.size) : 0;
		long done = 0;
		int count = 0;
		bool finished = false;
		object sync = new object ();
		LargeFileDownloadManager large = pending.Count > 0 && ElsatorBranding.get_bool (ElsatorBranding.enable_large_file_manager, false) ? new LargeFileDownloadManager () : null;

		Action<CacheFile, float> progress = (c, p) => {
			if (on_progress != null && !finished) {
				float all = total > 0 ? (done + p * c.file.size) / (float)total : (count + p) / pending.Count;
				parse_base.run_on_main_thread (() => on_progress (c.url, p, all));
			}
		};
		// The first end wins; whatever arrives for the job afterwards is dropped.
		Action<Action> end = (callback) => {
			lock (sync) {
				if (finished) {
					return;
				}
				finished = true;
			}
			lock (active_jobs) {
				foreach (CacheFile c in pending) {
					active_jobs.Remove (c.url);
				}
				large_file_managers.Remove (large);
			}
			if (large != null) {
				// A failed or cancelled job leaves nothing queued behind it.
				if (count < pending.Count) {
					large.cancel_all ();
				}
				large.dispose ();
			}
			parse_base.run_on_main_thread (callback);
		};
		Action<CacheFile> fetch = null;
		Action<CacheFile, string> file_done = (c, error) => {
			if (finished) {
				return;
			}
			if (error != null || !c.is_ready_to_use) {
				string message = "download failed: " + c.url + " " + error;
				Debug.Log (message);
				end (on_failed == null ? null : (Action)(() => on_failed (message, c)));
				return;
			}
			add (c);
			progress (c, 1f);
			lock (sync) {
				done += Math.Max (c.file.size, 0);
				count += 1;
			}
			if (on_file_completed != null) {
				parse_base.run_on_main_thread (() => on_file_completed (c.url));
			}
			if (count == pending.Count) {
				end (on_all_completed);
			} else if (large == null) {
				fetch (pending [count]);
			}
		};
		fetch = (c) => {
			c.download ().ContinueWith (t => file_done (c, t.Exception == null ? null : t.Exception.GetBaseException ().Message));
		};
		// The downloader's events are static, so every manager hears every file: keep ours.
		Action<LargeFileDownloader.DownloadEvent, bool> large_event = (e, completed) => {
			CacheFile c = pending.FirstOrDefault (f => f.url == e.fileURL);
			if (c != null && !completed) {
				progress (c, Mathf.Clamp01 (e.progress));
			} else if (c != null) {
				c.is_ready_to_use = e.error == null && c.is_exist ();
				file_done (c, e.error);
			}
		};

		lock (active_jobs) {
			foreach (CacheFile c in pending) {
				active_jobs [c.url] = () => end (on_canceled);
			}
			if (large != null) {
				large_file_managers.Add (large);
			}
		}
		Debug.Log ("CacheFileManager.start: " + pending.Count + " of " + request.url_maps.Count + (large != null ? " (large file manager)" : ""));
		if (pending.Count == 0) {
			end (on_all_completed);
		} else if (large != null) {
			large.init (e => large_event (e, true), e => large_event (e, false));
			large.start (pending.Select (c => new LargeFileDownloaderInput (c.url, c.local_path ())).ToList ());
		} else {
			fetch (pending [0]);
			// HttpTask reports only the transfer in flight, so its progress is polled.
			if (on_progress != null) {
				Task.Run (async () => {
					while (!finished) {
						progress (pending [Math.Min (count, pending.Count - 1)], Mathf.Clamp01 (HttpTask.active_progress));
						await Task.Delay (100);
					}
				});
			}
		}
		return pending.Count;
	}

	public void cancel (List<string> urls) {
		foreach (string url in urls) {
			Action end_job = null;
			lock (active_jobs) {
				active_jobs.TryGetValue (url, out end_job);
			}
			// The job ends before the transfer is cut, so the cut is not reported as a failure.
			if (end_job != null) {
				end_job ();
			}
			HttpTask.cancel (url);
		}
	}

	/// <summary>
	/// Empties the large-file queues and cancels every other start() job as well, so the bulk
	/// download of canvas_download_or_streaming stops whichever way it runs.
	/// </summary>
	public void cancel_all_large_file_manager () {
		List<LargeFileDownloadManager> managers;
		List<string> urls;
		lock (active_jobs) {
			managers = new List<LargeFileDownloadManager> (large_file_managers);
			urls = active_jobs.Keys.ToList ();
		}
		foreach (LargeFileDownloadManager manager in managers) {
			manager.cancel_all ();
		}
		cancel (urls);
	}
}
