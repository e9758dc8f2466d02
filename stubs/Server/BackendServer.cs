// Stand-in for the tour backend: the API (app config, latest bundle, logging, answers, remote
// instructions, incident reports, analytics), the CDN (bundles and media files) and the S3-style
// storage (PUT <bucket>/<key>), as a small HttpListener program on 127.0.0.1. One data folder:
//   DIR/<path>                      GET/HEAD, the CDN (DIR/bundles/<hash>, media files)
//   DIR/bundles/*                   the bundles api/bundle/get_latest picks from
//   DIR/remote/<package_hash>.json  the instructions api/remote answers with ("[]" when none)
//   DIR/received/...                every post and upload the app sends
// Start: dotnet run --project stubs/Server -- --port 1337 --data DIR   (one log line a request)
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

public static class BackendServer
{
    public static void Main(string[] args)
    {
        int port = 1337;
        string data = "examples/data";
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--port") port = int.Parse(args[++i]);
            else if (args[i] == "--data") data = args[++i];
        }
        var stop = new ManualResetEventSlim();
        Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
        AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
        using (start(port, data))
        {
            Console.WriteLine("backend stand-in on http://localhost:" + port + "/, data " + Path.GetFullPath(data));
            stop.Wait();
        }
    }

    /// <summary>Listens at once (in-process for tests); Dispose stops it.</summary>
    public static IDisposable start(int port, string data_dir)
    {
        var host = new Host(port, Path.GetFullPath(data_dir).TrimEnd(Path.DirectorySeparatorChar));
        host.listener.Start();
        Task.Run(host.loop);
        return host;
    }

    class Host : IDisposable
    {
        public readonly HttpListener listener = new HttpListener();
        readonly string data, base_url;
        int counter, busy;

        public Host(int port, string data)
        {
            this.data = data;
            base_url = "http://localhost:" + port + "/";
            listener.Prefixes.Add(base_url);
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public void Dispose()
        {
            SpinWait.SpinUntil(() => Volatile.Read(ref busy) == 0, 2000); // let answers in flight finish
            try { listener.Close(); } catch (Exception) { }
        }

        public async Task loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = await listener.GetContextAsync(); } catch (Exception) { return; }
                Interlocked.Increment(ref busy);
                _ = Task.Run(() => { try { handle(ctx); } finally { Interlocked.Decrement(ref busy); } });
            }
        }

        void handle(HttpListenerContext ctx)
        {
            var req = ctx.Request;
            var res = ctx.Response;
            string path = Uri.UnescapeDataString(req.Url.AbsolutePath).TrimStart('/');
            string method = req.HttpMethod, note = string.Empty;
            int status;
            try
            {
                byte[] body;
                using (var memory = new MemoryStream()) { req.InputStream.CopyTo(memory); body = memory.ToArray(); }
                string file = Path.GetFullPath(Path.Combine(data, path));
                if (!file.StartsWith(data + Path.DirectorySeparatorChar))
                    status = write(res, 400, "bad path");
                else if (method == "GET" || method == "HEAD")
                    status = serve(res, file, method == "HEAD");
                else if (method == "PUT")
                {
                    note = save(Path.Combine("received", path), body);
                    status = write(res, 200, string.Empty);
                }
                else if (method == "POST")
                    status = post(req, res, path, body, ref note);
                else
                    status = write(res, 405, "method not allowed");
            }
            catch (Exception e)
            {
                status = 500;
                note = e.GetType().Name + ": " + e.Message;
                try { write(res, 500, note); } catch (Exception) { }
            }
            Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + method + " /" + path + " " + status + " " + note);
        }

        int post(HttpListenerRequest req, HttpListenerResponse res, string path, byte[] body, ref string note)
        {
            var fields = read_fields(req.ContentType, body, out bool is_form);
            fields.TryGetValue("package_hash", out string package_hash);
            switch (path)
            {
                case "api/platform/app_config":
                    note = "package_hash=" + package_hash;
                    var config = new Dictionary<string, object> {
                        ["logging_api_url"] = base_url + "api/logging", ["answer_api_url"] = base_url + "api/answer",
                        ["remote_api_url"] = base_url + "api/remote", ["package_hash"] = package_hash ?? string.Empty,
                        ["enable_event_tracking"] = true, ["force_no_request"] = false, ["force_downgrade"] = false, ["grade"] = 10,
                        ["max_enduser"] = false, ["max_datapoint"] = false, ["max_prediction"] = false, ["max_local_file_access"] = false };
                    return write(res, 200, JsonSerializer.Serialize(new Dictionary<string, object> { ["data"] = config }));
                case "api/bundle/get_latest":
                    fields.TryGetValue("project_id", out string project_id);
                    string bundle = latest_bundle(project_id, out string name);
                    note = "project_id=" + project_id + " -> " + (name ?? "none");
                    return bundle == null ? write(res, 404, "no bundle for project " + project_id) : write(res, 200, bundle);
                case "api/remote":
                    string remote = Path.Combine(data, "remote", package_hash + ".json");
                    bool found = package_hash != null && package_hash.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 && File.Exists(remote);
                    note = "package_hash=" + package_hash + (found ? " -> remote/" + package_hash + ".json" : " -> []");
                    return write(res, 200, found ? File.ReadAllText(remote) : "[]");
                default:
                    // logging, answer, incident report, analytics and any other post; a form is kept as JSON.
                    string stamp = DateTime.UtcNow.ToString("yyyyMMdd-HHmmss-fff") + "-" + Interlocked.Increment(ref counter).ToString("D4");
                    note = save(Path.Combine("received", path, stamp + ".json"), is_form ? JsonSerializer.SerializeToUtf8Bytes(fields) : body);
                    return write(res, 200, "{\"ok\": true}");
            }
        }

        string latest_bundle(string project_id, out string name)
        {
            // Newest by version_timestamp (ISO text sorts by time), then by file time.
            string best = null, best_key = null, dir = Path.Combine(data, "bundles");
            name = null;
            if (project_id == null || !Directory.Exists(dir))
                return null;
            foreach (string f in Directory.GetFiles(dir))
            {
                string content = File.ReadAllText(f);
                try
                {
                    using var doc = JsonDocument.Parse(content);
                    var root = doc.RootElement;
                    if (root.ValueKind != JsonValueKind.Object || !root.TryGetProperty("project", out var p) || p.ToString() != project_id)
                        continue;
                    string key = (root.TryGetProperty("version_timestamp", out var t) ? t.ToString() : string.Empty) + "|" + File.GetLastWriteTimeUtc(f).ToString("o");
                    if (best_key == null || string.CompareOrdinal(key, best_key) > 0)
                    {
                        best = content;
                        best_key = key;
                        name = "bundles/" + Path.GetFileName(f);
                    }
                }
                catch (JsonException) { }
            }
            return best;
        }

        string save(string relative, byte[] bytes)
        {
            string target = Path.Combine(data, relative);
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.WriteAllBytes(target, bytes);
            return "stored " + relative.Replace(Path.DirectorySeparatorChar, '/') + " (" + bytes.Length + " bytes)";
        }

        static int serve(HttpListenerResponse res, string file, bool head)
        {
            if (!File.Exists(file))
                return write(res, 404, "not found");
            using var stream = File.OpenRead(file);
            string ext = Path.GetExtension(file).ToLowerInvariant();
            res.ContentType = ext == ".png" ? "image/png" : ext == ".jpg" ? "image/jpeg" : ext == ".mp4" ? "video/mp4"
                : ext == ".m3u8" ? "application/vnd.apple.mpegurl" : ext == ".srt" || ext == ".txt" ? "text/plain; charset=utf-8"
                : ext == ".json" || ext == string.Empty ? "application/json" : "application/octet-stream";
            res.ContentLength64 = stream.Length;
            if (!head)
                stream.CopyTo(res.OutputStream);
            res.OutputStream.Close();
            return 200;
        }

        static int write(HttpListenerResponse res, int status, string body)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            res.StatusCode = status;
            res.ContentType = status == 200 && body != string.Empty ? "application/json" : "text/plain; charset=utf-8";
            res.ContentLength64 = bytes.Length;
            res.OutputStream.Write(bytes, 0, bytes.Length);
            res.OutputStream.Close();
            return status;
        }

        /// <summary>Fields of a urlencoded or multipart form, or the top-level values of a JSON object.</summary>
        static Dictionary<string, string> read_fields(string content_type, byte[] body, out bool is_form)
        {
            var result = new Dictionary<string, string>();
            string content = Encoding.UTF8.GetString(body), type = content_type ?? string.Empty, start = content.TrimStart();
            is_form = !(start.StartsWith("{") || start.StartsWith("["));
            if (type.StartsWith("multipart/form-data") && type.Contains("boundary="))
            {
                string boundary = "--" + type.Substring(type.IndexOf("boundary=") + 9).Split(';')[0].Trim('"');
                foreach (string part in content.Split(boundary))
                {
                    int head_end = part.IndexOf("\r\n\r\n");
                    var name = head_end < 0 ? null : Regex.Match(part.Substring(0, head_end), "\\bname=\"?([^\";\r\n]*)");
                    if (name == null || !name.Success)
                        continue;
                    string value = part.Substring(head_end + 4);
                    result[name.Groups[1].Value] = value.EndsWith("\r\n") ? value.Substring(0, value.Length - 2) : value;
                }
            }
            else if (!is_form)
            {
                try
                {
                    using var doc = JsonDocument.Parse(content);
                    if (doc.RootElement.ValueKind == JsonValueKind.Object)
                        foreach (var p in doc.RootElement.EnumerateObject())
                            result[p.Name] = p.Value.ToString();
                }
                catch (JsonException) { }
            }
            else
            {
                foreach (string pair in content.Split('&', StringSplitOptions.RemoveEmptyEntries))
                {
                    int eq = pair.IndexOf('=');
                    result[WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq))] = eq < 0 ? string.Empty : WebUtility.UrlDecode(pair.Substring(eq + 1));
                }
            }
            return result;
        }
    }
}
