// Stand-in for the LargeFileDownloader Unity asset (namespace LargeFileDownloader): real queued
// downloads (HttpClient; file:// copies), one at a time per downloader, written to <path>.part and
// moved to <path> when complete. Events are raised in the engine frame by a hidden object's Update
// (or from the download thread while a scene load has removed that object).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace LargeFileDownloader {

public class DownloadEvent {
    public string fileURL;
    public float progress;   // 0..1; 1 on completion
    public string error;     // null on success
}

public class FileDownloader {
    public static event Action<DownloadEvent> onComplete;
    public static event Action<DownloadEvent> onProgress;

    static readonly HttpClient http = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
    readonly Queue<(string url, string path)> queue = new Queue<(string, string)>();
    readonly object gate = new object();
    CancellationTokenSource current;
    bool running;

    public int ItemsInQueue { get { lock (gate) return queue.Count + (current != null ? 1 : 0); } }

    public void DownloadInQueue(string url, string path) {
        EventPump.ensure();
        lock (gate) {
            queue.Enqueue((url, path));
            if (running) return;
            running = true;
        }
        Task.Run(work);
    }

    // Drops the queue and cuts the transfer in flight; cancelled items raise no events.
    public void CancelAll() {
        lock (gate) { queue.Clear(); current?.Cancel(); }
    }

    async Task work() {
        while (true) {
            (string url, string path) item;
            CancellationTokenSource cts;
            lock (gate) {
                if (queue.Count == 0) { running = false; return; }
                item = queue.Dequeue();
                cts = current = new CancellationTokenSource();
            }
            string error = null;
            try { await fetch(item.url, item.path, cts.Token); }
            catch (OperationCanceledException) when (cts.IsCancellationRequested) { error = "canceled"; }
            catch (Exception e) { error = (e is AggregateException a ? a.GetBaseException() : e).Message; }
            lock (gate) current = null;
            if (cts.IsCancellationRequested) { try { File.Delete(item.path + ".part"); } catch (Exception) { } continue; }
            var ev = new DownloadEvent { fileURL = item.url, progress = error == null ? 1f : 0f, error = error };
            EventPump.post(() => onComplete?.Invoke(ev));
        }
    }

    async Task fetch(string url, string path, CancellationToken token) {
        string part = path + ".part";
        string dir = Path.GetDirectoryName(Path.GetFullPath(path));
        Directory.CreateDirectory(dir);
        HttpResponseMessage response = null;
        Stream src;
        long length;
        var uri = new Uri(url);
        if (uri.IsFile) { var fs = File.OpenRead(uri.LocalPath); src = fs; length = fs.Length; }
        else {
            response = await http.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead, token);
            if (!response.IsSuccessStatusCode) throw new Exception("HTTP " + (int)response.StatusCode + " " + response.ReasonPhrase);
            src = await response.Content.ReadAsStreamAsync(token);
            length = response.Content.Headers.ContentLength ?? -1;
        }
        try {
            using (var dst = File.Create(part)) {
                var buf = new byte[81920];
                long got = 0; float last = -1f;
                int n;
                while ((n = await src.ReadAsync(buf, 0, buf.Length, token)) > 0) {
                    await dst.WriteAsync(buf, 0, n, token);
                    got += n;
                    float p = length > 0 ? Math.Min(1f, got / (float)length) : 0f;
                    if (p - last >= 0.01f) {
                        last = p;
                        var ev = new DownloadEvent { fileURL = url, progress = p };
                        EventPump.post(() => onProgress?.Invoke(ev));
                    }
                }
            }
            File.Move(part, path, true);
        } finally { src.Dispose(); response?.Dispose(); }
    }
}

// Raises queued events on the engine's main thread, once per frame.
class EventPump : MonoBehaviour {
    static readonly ConcurrentQueue<Action> pending = new ConcurrentQueue<Action>();
    static readonly object drain_lock = new object();
    static volatile EventPump live;

    internal static void ensure() {
        if (live != null && live) return;
        var go = new GameObject("LargeFileDownloader");
        live = go.AddComponent<EventPump>();
    }

    internal static void post(Action a) {
        pending.Enqueue(a);
        var p = live;
        if (p == null || !p) drain();
    }

    static void drain() {
        lock (drain_lock) {
            while (pending.TryDequeue(out var a)) {
                try { a(); } catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    void Update() => drain();
    void OnDestroy() { if (live == this) live = null; }
}
}
