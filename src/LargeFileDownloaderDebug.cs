/*
 * Exercises LargeFileDownloadManager when the component starts. It creates the manager with
 * logging callbacks and queues two sample videos into persistent data, each named after its URL's
 * last path segment. The manager is disposed when the component is destroyed, so the static events
 * stop reaching it.
 */
using UnityEngine;

using System.Collections.Generic;

public class LargeFileDownloaderDebug : MonoBehaviour
{
    private LargeFileDownloadManager manager;

    private void Start () {
        manager = new LargeFileDownloadManager ();
        // init must run before start so that the complete and progress events of the queued items
        // reach the logging handlers.
        manager.init (on_complete, on_progress);

        var files = new List<LargeFileDownloaderInput> ();
        string url1 = "http://www.sample-videos.com/video/mp4/720/big_buck_bunny_720p_30mb.mp4";
        // GetFileName on the URL takes the text after the last slash, so the local file keeps the
        // video's name and extension.
        string dest_path1 = System.IO.Path.Combine (Application.persistentDataPath, System.IO.Path.GetFileName (url1));
        files.Add (new LargeFileDownloaderInput (url1, dest_path1));

        string url2 = "http://www.sample-videos.com/video/flv/720/big_buck_bunny_720p_30mb.flv";
        string dest_path2 = System.IO.Path.Combine (Application.persistentDataPath, System.IO.Path.GetFileName (url2));
        files.Add (new LargeFileDownloaderInput (url2, dest_path2));

        manager.start (files);
    }

    // The static download events hold the manager; they are let go with this component.
    private void OnDestroy () {
        if (manager != null)
            manager.dispose ();
    }

    private void on_complete(LargeFileDownloader.DownloadEvent e) {
        Debug.Log ("Download completed: " + e.fileURL);
        // A failed download arrives as a completion event too; its non-null error is logged after
        // the URL.
        if (e.error != null)
            Debug.Log (e.error);
    }

    private void on_progress(LargeFileDownloader.DownloadEvent e) {
        // Fires repeatedly per download, so every progress update adds a log line.
        Debug.Log ("Downloading: " + e.progress);
    }
}
