/*
 * Extension method that, once a GameObject's MediaPlayer reports its first frame, scales the
 * object to X = gain × width/height and Y = Z = gain.
 */
using UnityEngine;
using RenderHeads.Media.AVProVideo;

public static class AVProVideoExtension
{
	public static void adjust_ratio(this GameObject go, float gain = 1.0f)
	{
		MediaPlayer media_player = go.GetComponent<MediaPlayer> (); //this must be MediaPlayer not AbstractMediaPlayer
		if (media_player != null) {

			media_player.Events.AddListener(delegate(MediaPlayer m, MediaPlayerEvent.EventType event_type, ErrorCode err) 
				{
					if (event_type == MediaPlayerEvent.EventType.FirstFrameReady) //FirstFrameReady
					{
						//resize to aspect ratio
						float width = media_player.Info.GetVideoWidth();
						float height = media_player.Info.GetVideoHeight();

						// For example, a 1920x1080 video with gain 2 gives an aspect of 1.778 and
						// a scale of (3.56, 2, 2).
						if (width > 0.0f && height > 0.0f) {
							float aspect = width / height;
							go.transform.localScale = new Vector3 (gain * aspect, gain, gain);
						} else {
							go.transform.localScale = new Vector3 (gain * 1.5f, gain, gain); //3:2
						}
					}
				});
		}
	}
}
