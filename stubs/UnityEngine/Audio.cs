// Stand-in for the Unity engine (UnityEngine): text/font/audio assets and AudioSource. Audio sources
// only keep their state (playing for the clip's length in engine time); nothing is heard.
using System.Text;

namespace UnityEngine {

public class TextAsset : Object {
    readonly string content;
    public TextAsset(string text) { content = text ?? ""; }
    public string text => content;
}

public class Font : Object {
    public Font(string name) { this.name = name; }
}

public class AudioClip : Object {
    public float length { get; private set; }
    public int samples { get; private set; }
    public int channels { get; private set; }
    public int frequency { get; private set; }

    // reads channels, sample rate and length from a RIFF/WAVE header; other data gives an empty clip
    public static AudioClip from_wav(string name, byte[] data) {
        var clip = new AudioClip { name = name };
        int bits = 0;
        if (data == null || data.Length < 12 || Encoding.ASCII.GetString(data, 0, 4) != "RIFF" || Encoding.ASCII.GetString(data, 8, 4) != "WAVE") {
            Debug.LogWarning("AudioClip '" + name + "': not a WAV file");
            return clip;
        }
        for (int p = 12; p + 8 <= data.Length;) {
            string id = Encoding.ASCII.GetString(data, p, 4);
            int size = System.BitConverter.ToInt32(data, p + 4);
            if (size < 0) break;
            if (id == "fmt " && p + 24 <= data.Length) {
                clip.channels = System.BitConverter.ToInt16(data, p + 10);
                clip.frequency = System.BitConverter.ToInt32(data, p + 12);
                bits = System.BitConverter.ToInt16(data, p + 22);
            } else if (id == "data" && clip.channels > 0 && bits > 0) {
                int bytes = System.Math.Min(size, data.Length - p - 8);
                clip.samples = bytes / (clip.channels * ((bits + 7) / 8));
                if (clip.frequency > 0) clip.length = (float)clip.samples / clip.frequency;
                break;
            }
            p += 8 + size + (size & 1);
        }
        return clip;
    }
}

public class AudioSource : Behaviour {
    AudioClip clip_now;
    bool playing;
    float play_start;

    public AudioClip clip { get => clip_now; set => clip_now = value; }
    /// <summary>
    /// The volume is discarded here and cannot be read back, unlike Unity's readable and writable
    /// volume.
    /// </summary>
    public float volume { set { } }
    public bool loop { get; set; }
    public bool isPlaying => playing && clip_now != null && (loop || Engine.time - play_start < clip_now.length);

    public void Play() {
        if (clip_now == null) { Debug.LogWarning("AudioSource: no audio clip to play"); return; }
        play_start = Engine.time;
        playing = true;
    }
    public void Stop() { playing = false; }

    /// <summary>
    /// PlayClipAtPoint does nothing in this stub; Unity creates a temporary object with an
    /// AudioSource, plays the clip at that position and destroys the object afterwards.
    /// </summary>
    public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
}
}
