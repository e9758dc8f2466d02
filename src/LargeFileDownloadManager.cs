/*
 * Wraps one LargeFileDownloader.FileDownloader. start queues each URL and destination pair and
 * reports the queue size, and cancel_all cancels through the same downloader. init subscribes this
 * instance to the downloader's static complete and progress events, but only for callbacks that
 * are non-null. dispose removes those subscriptions, because static events keep the instance
 * reachable. The private handlers pass each event on to the stored callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LargeFileDownloadManager
{
	private LargeFileDownloader.FileDownloader downloader;

    private Action<LargeFileDownloader.DownloadEvent> on_complete;

    private Action<LargeFileDownloader.DownloadEvent> on_progress;

	public LargeFileDownloadManager() {
		this.downloader = new LargeFileDownloader.FileDownloader ();
	}

    public void init(Action<LargeFileDownloader.DownloadEvent> on_complete,
                        Action<LargeFileDownloader.DownloadEvent> on_progress) {

        this.on_complete = on_complete;
        // A null callback leaves its event unsubscribed, and dispose checks the same fields, so it
        // removes exactly the handlers that init added.
        if (this.on_complete != null)
            LargeFileDownloader.FileDownloader.onComplete += OnDownloadComplete;

        this.on_progress = on_progress;
        if (this.on_progress != null)
            LargeFileDownloader.FileDownloader.onProgress += OnProgress;
    }

    public void dispose() {
        
        if (on_complete != null) {
            LargeFileDownloader.FileDownloader.onComplete -= OnDownloadComplete;
            on_complete = null;
        }

        if (on_progress != null) {
            LargeFileDownloader.FileDownloader.onProgress -= OnProgress;
            on_progress = null;
        }  
    }

	/// <summary>
	/// Returns -1 without a downloader. Otherwise it returns ItemsInQueue after queuing, which can
	/// include items queued by earlier calls. An empty list just returns the current count.
	/// </summary>
	public int start(List<LargeFileDownloaderInput> requests) {
        if (downloader == null)
            return -1;
		foreach (var r in requests) {
			downloader.DownloadInQueue(r.url, r.dest_path);
		}
		return downloader.ItemsInQueue;
	}

    public void cancel_all() {
        if (downloader != null) {
            downloader.CancelAll ();
        }
    }

	/// <summary>
	/// After dispose the callback is null, so late events are dropped.
	/// </summary>
	private void OnDownloadComplete(LargeFileDownloader.DownloadEvent e) {
		if (on_complete != null)
			on_complete (e);
	}

	private void OnProgress(LargeFileDownloader.DownloadEvent e) {
		if (on_progress != null)
			on_progress (e);
	}
}

/// <summary>
/// Holds one download: the source URL and the local file path to write to.
/// </summary>
public class LargeFileDownloaderInput {
	public LargeFileDownloaderInput(string url, string dest_path) {
		this.url = url;
		this.dest_path = dest_path;
	}

	public string url { get; set; }
	public string dest_path { get; set; }
}
