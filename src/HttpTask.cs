using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// HTTP calls as tasks. Failures fault the task (never a synchronous throw); callers continue on a
/// worker thread.
/// </summary>
public static class HttpTask {
	internal static readonly HttpClient client = new HttpClient ();

	/// <summary>
	/// Progress 0..1 of the current download.
	/// </summary>
	public static float active_progress = 0f;

	static ConcurrentDictionary<string, CancellationTokenSource> cancellations = new ConcurrentDictionary<string, CancellationTokenSource> ();

	static CancellationTokenSource begin (string url) {
		var cts = new CancellationTokenSource ();
		cancellations [url] = cts;
		return cts;
	}

	static void end (string url, CancellationTokenSource cts) {
		((System.Collections.Generic.ICollection<System.Collections.Generic.KeyValuePair<string, CancellationTokenSource>>)cancellations)
			.Remove (new System.Collections.Generic.KeyValuePair<string, CancellationTokenSource> (url, cts));
		cts.Dispose ();
	}

	public static async Task<string> get_async (string url) {
		var cts = begin (url);
		try {
			using (var response = await client.GetAsync (url, cts.Token)) {
				response.EnsureSuccessStatusCode ();
				return await response.Content.ReadAsStringAsync (cts.Token);
			}
		} finally {
			end (url, cts);
		}
	}

	public static async Task<string> post_json_async (string url, string json) {
		var cts = begin (url);
		try {
			using (var content = new StringContent (json, Encoding.UTF8, "application/json"))
			using (var response = await client.PostAsync (url, content, cts.Token)) {
				response.EnsureSuccessStatusCode ();
				return await response.Content.ReadAsStringAsync (cts.Token);
			}
		} finally {
			end (url, cts);
		}
	}

	/// <summary>
	/// Streams the URL into a temporary file moved to local_path once complete, so local_path
	/// exists only for a whole file. Returns local_path.
	/// </summary>
	public static async Task<string> download_async (string url, string local_path) {
		var cts = begin (url);
		// Each download has its own part file: the same file may be fetched twice at once.
		string part_path = local_path + "." + Guid.NewGuid ().ToString ("N") + ".part";
		try {
			Directory.CreateDirectory (Path.GetDirectoryName (local_path));
			active_progress = 0f;
			using (var response = await client.GetAsync (url, HttpCompletionOption.ResponseHeadersRead, cts.Token)) {
				response.EnsureSuccessStatusCode ();
				long total = response.Content.Headers.ContentLength ?? -1;
				using (Stream input = await response.Content.ReadAsStreamAsync (cts.Token))
				using (Stream output = File.Create (part_path)) {
					byte[] buffer = new byte[81920];
					long done = 0;
					int read;
					while ((read = await input.ReadAsync (buffer, 0, buffer.Length, cts.Token)) > 0) {
						await output.WriteAsync (buffer, 0, read, cts.Token);
						done += read;
						if (total > 0) {
							active_progress = Math.Min (1f, (float)done / total);
						}
					}
				}
			}
			File.Move (part_path, local_path, true);
			active_progress = 1f;
			return local_path;
		} catch {
			if (File.Exists (part_path)) {
				File.Delete (part_path);
			}
			throw;
		} finally {
			end (url, cts);
		}
	}

	/// <summary>
	/// Aborts the request in flight for that URL, if any.
	/// </summary>
	public static void cancel (string url) {
		CancellationTokenSource cts;
		if (url != null && cancellations.TryRemove (url, out cts)) {
			try {
				cts.Cancel ();
			} catch (ObjectDisposedException) {
			}
		}
	}
}
