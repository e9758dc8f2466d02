// Stand-in for AVPro Video (RenderHeads.Media.AVProVideo): MediaPlayer "plays" a local MP4 by reading
// its header (moov/mvhd duration, video tkhd size) and runs its clock on engine time; no decoding.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Events;

namespace RenderHeads.Media.AVProVideo {

public enum ErrorCode { None = 0, LoadFailed = 100 }

public class MediaPlayerEvent : UnityEvent<MediaPlayer, MediaPlayerEvent.EventType, ErrorCode> {
    /// <summary>
    /// AVPro's event list is longer (MetaDataReady and ReadyToPlay, for example); this stub has
    /// only these four, and it sends Started and FirstFrameReady in the first Update after playing
    /// or opening.
    /// </summary>
    public enum EventType { Started, FirstFrameReady, FinishedPlaying, Error }
}

public interface IMediaInfo {
    float GetDurationMs();
    int GetVideoWidth();
    int GetVideoHeight();
}

public interface IMediaControl {
    bool IsPlaying();
}

public class MediaPlayer : MonoBehaviour, IMediaInfo, IMediaControl {
    public enum FileLocation { AbsolutePathOrURL, RelativeToStreamingAssetsFolder }

    public FileLocation m_VideoLocation = FileLocation.RelativeToStreamingAssetsFolder;
    public string m_VideoPath;
    public bool m_AutoStart = true;
    public bool m_Loop;
    // Project additions: looping done by the FinishedPlaying handler, which calls on_loop when set.
    public bool m_Loop_Manual;
    public Action<MediaPlayer> on_loop;

    readonly MediaPlayerEvent events = new MediaPlayerEvent();
    public MediaPlayerEvent Events => events;
    public IMediaInfo Info => this;
    public IMediaControl Control => this;

    bool opened, playing, finished, first_frame_sent, started_sent, error_pending;
    float duration_ms, base_ms, play_since;
    int width, height;
    public string opened_path { get; private set; }

    void Start() {
        if (!string.IsNullOrEmpty(m_VideoPath)) OpenVideoFromFile(m_VideoLocation, m_VideoPath, m_AutoStart);
    }

    public bool OpenVideoFromFile(FileLocation location, string path, bool autoPlay = true) {
        CloseVideo();
        m_VideoLocation = location; m_VideoPath = path;
        string full = resolve(location, path);
        opened_path = full;
        // A URL opens with no network access: duration and size stay 0, so the clock counts up
        // without a cap and FinishedPlaying never fires, where AVPro would stream and decode it.
        if (full.StartsWith("http://") || full.StartsWith("https://")) {
            opened = true; // a stream: duration and size unknown
        } else if (!Mp4Header.read(full, out duration_ms, out width, out height)) {
            Debug.LogError("[AVProVideo] Error: Loading failed.  File not found, codec not supported, video resolution too high or insufficient system resources. " + full);
            error_pending = true;
            return false;
        }
        opened = true;
        if (autoPlay) Play();
        return true;
    }

    static string resolve(FileLocation location, string path) =>
        location == FileLocation.RelativeToStreamingAssetsFolder ? Path.Combine(Application.streamingAssetsPath, path) : path;

    public void CloseVideo() {
        opened = playing = finished = first_frame_sent = started_sent = error_pending = false;
        duration_ms = base_ms = 0; width = height = 0;
    }

    void Update() {
        if (error_pending) { error_pending = false; events.Invoke(this, MediaPlayerEvent.EventType.Error, ErrorCode.LoadFailed); return; }
        if (!opened) return;
        if (playing && !started_sent) { started_sent = true; events.Invoke(this, MediaPlayerEvent.EventType.Started, ErrorCode.None); }
        if (opened && !first_frame_sent) { first_frame_sent = true; events.Invoke(this, MediaPlayerEvent.EventType.FirstFrameReady, ErrorCode.None); }
        if (playing && duration_ms > 0 && GetCurrentTimeMs() >= duration_ms) {
            if (m_Loop) { base_ms = 0; play_since = Engine.time; return; }
            base_ms = duration_ms; playing = false; finished = true;
            events.Invoke(this, MediaPlayerEvent.EventType.FinishedPlaying, ErrorCode.None);
        }
    }

    public void Play() {
        if (!opened) return;
        if (finished || (duration_ms > 0 && base_ms >= duration_ms)) base_ms = 0;
        finished = false;
        if (!playing) { playing = true; play_since = Engine.time; }
    }
    public void Pause() { if (playing) { base_ms = GetCurrentTimeMs(); playing = false; } }
    public void Stop() => Pause();
    public void Rewind(bool pause) { if (pause) Pause(); Seek(0); }
    public void Seek(float timeMs) {
        base_ms = duration_ms > 0 ? Mathf.Clamp(timeMs, 0, duration_ms) : Math.Max(0, timeMs);
        play_since = Engine.time; finished = false;
    }
    public float GetCurrentTimeMs() {
        // The position comes from engine time, not frames: from base_ms 2000, 1.5 s later this
        // gives 3500 ms, held at duration_ms when known.
        float t = playing ? base_ms + (Engine.time - play_since) * 1000f : base_ms;
        return duration_ms > 0 ? Math.Min(t, duration_ms) : t;
    }
    public bool IsPlaying() => playing;
    public float GetDurationMs() => duration_ms;
    public int GetVideoWidth() => width;
    public int GetVideoHeight() => height;
}

// Reads the ISO BMFF (MP4/MOV) header: moov/mvhd timescale and duration, and the first track
// header (moov/trak/tkhd) with a non-zero size, which is the video track.
static class Mp4Header {
    public static bool read(string path, out float duration_ms, out int width, out int height) {
        duration_ms = 0; width = height = 0;
        try {
            using var f = File.OpenRead(path);
            byte[] moov = find(f, 0, f.Length, "moov");
            if (moov == null) return false;
            bool mvhd = false;
            foreach (var (type, start, end) in boxes(moov, 0, moov.Length)) {
                if (type == "mvhd") {
                    int v = moov[start], o = start + 4 + (v == 1 ? 16 : 8);
                    uint scale = u32(moov, o);
                    ulong dur = v == 1 ? ((ulong)u32(moov, o + 4) << 32) | u32(moov, o + 8) : u32(moov, o + 4);
                    if (scale == 0) return false;
                    duration_ms = (float)(dur * 1000.0 / scale); mvhd = true;
                } else if (type == "trak" && width == 0) {
                    foreach (var (t2, s2, e2) in boxes(moov, start, end))
                        if (t2 == "tkhd") {
                            int o = s2 + (moov[s2] == 1 ? 88 : 76);
                            if (o + 8 <= e2) { width = (int)(u32(moov, o) >> 16); height = (int)(u32(moov, o + 4) >> 16); }
                        }
                }
            }
            return mvhd;
        } catch (Exception) { return false; }
    }

    static uint u32(byte[] b, int o) => (uint)(b[o] << 24 | b[o + 1] << 16 | b[o + 2] << 8 | b[o + 3]);

    // Top-level walk in the file; returns the payload of the first box of that type.
    static byte[] find(Stream f, long pos, long end, string want) {
        var h = new byte[16];
        while (pos + 8 <= end) {
            f.Position = pos;
            if (f.Read(h, 0, 16) < 8) return null;
            long size = u32(h, 0), head = 8;
            string type = System.Text.Encoding.ASCII.GetString(h, 4, 4);
            if (size == 1) { size = (long)((ulong)u32(h, 8) << 32 | u32(h, 12)); head = 16; }
            else if (size == 0) size = end - pos;
            if (size < head) return null;
            if (type == want) {
                if (size - head > 64 << 20) return null;
                var data = new byte[size - head];
                f.Position = pos + head;
                f.ReadExactly(data, 0, data.Length);
                return data;
            }
            pos += size;
        }
        return null;
    }

    static System.Collections.Generic.IEnumerable<(string, int, int)> boxes(byte[] b, int pos, int end) {
        while (pos + 8 <= end) {
            long size = u32(b, pos);
            int head = 8;
            if (size == 1 && pos + 16 <= end) { size = (long)((ulong)u32(b, pos + 8) << 32 | u32(b, pos + 12)); head = 16; }
            else if (size == 0) size = end - pos;
            if (size < head || pos + size > end) yield break;
            yield return (System.Text.Encoding.ASCII.GetString(b, pos + 4, 4), pos + head, (int)(pos + size));
            pos += (int)size;
        }
    }
}
}
