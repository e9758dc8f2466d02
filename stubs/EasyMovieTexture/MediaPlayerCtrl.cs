// Stand-in for EasyMovieTexture (MediaPlayerCtrl): only the members the player touches; it never
// plays, so its callbacks are held but not raised and its size is 0.
using System;
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour {
    // Project additions to the plug-in: callbacks at the loop point and when the video is ready.
    public Action<MediaPlayerCtrl> on_loop;
    public Action<MediaPlayerCtrl> on_ready;

    public int GetVideoWidth() => 0;
    public int GetVideoHeight() => 0;
    public void Stop() { }
}
