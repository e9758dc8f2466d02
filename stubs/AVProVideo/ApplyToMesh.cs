// Stand-in for AVPro Video (RenderHeads.Media.AVProVideo): ApplyToMesh and AudioOutput components,
// which take the player they are bound to and do nothing with it (no frames or audio are produced).
using UnityEngine;

namespace RenderHeads.Media.AVProVideo {

public class ApplyToMesh : MonoBehaviour {
    public MediaPlayer Player { set { } }
    public Texture2D DefaultTexture { set { } }
}

public class AudioOutput : MonoBehaviour {
    public void ChangeMediaPlayer(MediaPlayer newPlayer) { }
}
}
