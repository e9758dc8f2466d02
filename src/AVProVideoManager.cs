/*
 * Lazily created singleton that closes every MediaPlayer on request and attaches a configured
 * MediaPlayer to an existing GameObject. load_and_play sets the path and flags and registers one
 * listener, which handles looping and, on Started, adds an ApplyToMesh to show the video.
 */
using UnityEngine;
using RenderHeads.Media.AVProVideo;

public class AVProVideoManager {

	// => singleton

	protected static AVProVideoManager instance = null;

	private AVProVideoManager()
	{
		// Prevent outsider construction
	}
		
	public void clear()
	{
		Debug.Log ("[ElsaTor Video] Close All");

		// Get all media players
		MediaPlayer[] av_objects = (MediaPlayer[])Resources.FindObjectsOfTypeAll (typeof(MediaPlayer));

		if (av_objects != null)
		if (av_objects.Length > 0) {
			for (int i = 0; i < av_objects.Length; i++) {

				av_objects [i].CloseVideo ();

			}
		}

	}

	// video streaming widget support
	public GameObject load_and_play( string path, bool loop = true, bool autoplay = true, GameObject target = null, bool white = false, bool use_spatial = false )
	{
		GameObject media_player_object = target;
		// Captured before the player is added, so ApplyToMesh can use the renderer's original
		// texture as its default.
		Texture2D texture = target.GetComponent<Renderer>().material.mainTexture as Texture2D;
		Debug.Log ("=== Texture:" + target.GetComponent<Renderer>().material.mainTexture);
		MediaPlayer newMediaPlayer = media_player_object.AddComponent<MediaPlayer> ();

		Debug.Log ("MediaPlayer: " + path);

		if (path.Contains ("file://") || path.Contains ("http://") || path.Contains ("https://")) {
			Debug.Log ("Absolute Path: " + path);
			newMediaPlayer.m_VideoLocation = MediaPlayer.FileLocation.AbsolutePathOrURL;
			if (path.Contains ("file://")) {
				path = path.Replace ("file://", string.Empty);
			}
		} 
		newMediaPlayer.m_VideoPath = path;


		//this fixes playback & looping issue on windows video players with IL2CPP build
		newMediaPlayer.m_AutoStart = autoplay;
		newMediaPlayer.m_Loop = false;


		newMediaPlayer.m_Loop_Manual = loop;

		newMediaPlayer.Events.AddListener(delegate(MediaPlayer m, MediaPlayerEvent.EventType event_type, ErrorCode err) 
		{

			Debug.Log ("=== ElsaTor: event" + event_type);
			Debug.Log ("=== Texture:" + target.GetComponent<Renderer>().material.mainTexture);

			// When looping, playback end calls the player's on_loop callback if set, or else
			// rewinds and plays again.
			if (event_type == MediaPlayerEvent.EventType.FinishedPlaying) //FinishedPlaying 
				{
				if (loop) {
					//End of video
					if (m.on_loop != null) {
						m.on_loop (m);
					} else {
						m.Rewind (false);
						m.Play ();
					}
				}
			} else if (event_type == MediaPlayerEvent.EventType.Started) {
				ApplyToMesh apply_play_ready = target.AddComponent<ApplyToMesh> ();
				apply_play_ready.Player = newMediaPlayer;
				apply_play_ready.DefaultTexture = texture;
			}

		});


		if (use_spatial) {

			// Spatial audio adds an AudioSource and an AudioOutput bound to this player on the
			// target.
			AudioSource source = target.AddComponent<AudioSource>();
			AudioOutput output = target.AddComponent<AudioOutput> ();
			output.ChangeMediaPlayer (newMediaPlayer);

		}

		// The returned object is the target itself.
		return media_player_object;
	}

	// => singleton

	public static AVProVideoManager get_instance()
	{
		if (instance == null) {
			instance = new AVProVideoManager ();
		}
		return instance;
	}

}
