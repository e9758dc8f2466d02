// Stand-in for the Two Big Ears 3Dception / TBE spatial audio SDK (namespace TBE): the decoder and
// engine record what they are told (asset, triggers, clock, listener orientation); no audio.
using UnityEngine;

namespace TBE {

public enum TriggerType { None, Start }

public struct TBVector3 {
    public float x, y, z;
    public void set(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
}

public static class PInvAudioEngine {
    public static TBVector3 listener_forward;
    public static void setListenerOrientation(TBVector3 forward, TBVector3 up) { listener_forward = forward; }
}

public class TBSpatDecoder : MonoBehaviour {
    public string streamingAsset;
    public TriggerType loadTriggerType = TriggerType.None;
    public TriggerType playTriggerType = TriggerType.None;
    public bool playing;
    public float external_clock_ms;

    void Start() {
        if (playTriggerType == TriggerType.Start) play();
    }

    public void play() { playing = true; }
    public void setExternalClockInMs(float ms) { external_clock_ms = ms; }
}
}
