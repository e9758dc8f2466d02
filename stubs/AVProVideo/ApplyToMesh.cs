// Stand-in for AVPro Video (RenderHeads.Media.AVProVideo): ApplyToMesh and AudioOutput components,
// which only keep the player they are bound to (no frames or audio are produced).
using UnityEngine;

namespace RenderHeads.Media.AVProVideo {

public class ApplyToMesh : MonoBehaviour {
    public MediaPlayer Player { get; set; }
    public Texture2D DefaultTexture { get; set; }
}

public class AudioOutput : MonoBehaviour {
    public MediaPlayer _mediaPlayer;
    public void ChangeMediaPlayer(MediaPlayer newPlayer) { _mediaPlayer = newPlayer; }
}
}
