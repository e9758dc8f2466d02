// Stand-in for the Unity engine (UnityEngine): WWW downloads over file:// paths and http(s).
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine {

public class WWW : IDisposable {
    static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(100) };
    volatile bool done;
    string err;
    byte[] data;
    Texture2D tex;
    public string url { get; }

    public WWW(string url) {
        this.url = url;
        if (url == null) { fail("URL is null"); return; }
        if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            Task.Run(fetch);
        else read_file();
    }

    void fail(string e) { err = e; data ??= Array.Empty<byte>(); done = true; }

    void read_file() {
        string p = url;
        if (p.StartsWith("jar:", StringComparison.OrdinalIgnoreCase)) p = p.Substring(4);
        if (p.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) p = Uri.UnescapeDataString(p.Substring(7));
        try { data = File.ReadAllBytes(p); done = true; }
        catch (Exception) { fail("Couldn't open file " + p); }
    }

    async Task fetch() {
        try {
            using var resp = await http.GetAsync(url).ConfigureAwait(false);
            data = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
            if (!resp.IsSuccessStatusCode) err = (int)resp.StatusCode + " " + resp.ReasonPhrase;
        } catch (Exception e) {
            err = e is TaskCanceledException ? "Request timeout" : (e.InnerException ?? e).Message;
            data ??= Array.Empty<byte>();
        }
        done = true;
    }

    public bool isDone => done;
    public string error => done ? err : null;
    public string text {
        get {
            if (!done || data == null) return "";
            int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
            return Encoding.UTF8.GetString(data, skip, data.Length - skip);
        }
    }
    public Texture2D texture {
        get {
            // Caches one texture; Unity allocates a new Texture2D on each read of texture.
            if (tex != null) return tex;
            tex = new Texture2D(2, 2);
            if (done && data != null && data.Length > 0) tex.LoadImage(data);
            tex.name = Path.GetFileNameWithoutExtension(strip_query(url));
            return tex;
        }
    }
    public AudioClip GetAudioClip() => GetAudioClip(true);
    /// <summary>
    /// threeD is ignored here.
    /// </summary>
    public AudioClip GetAudioClip(bool threeD) => done && data != null && data.Length > 0 ? AudioClip.from_wav(Path.GetFileNameWithoutExtension(strip_query(url)), data) : null;
    static string strip_query(string u) { if (u == null) return ""; int q = u.IndexOfAny(new[] { '?', '#' }); return q < 0 ? u : u.Substring(0, q); }
    public void Dispose() { }
}
}
