/*
 * Plays a hotspot's video on this object's renderer, keeping the object at zero scale until a
 * player reports the video size. Each frame it matches renderer visibility to the layout, and it
 * clears itself when the hotspot is removed or a non-sticky hotspot fades out. On a hotspot
 * change, it asks assign_video to attach a player. For either player type found on the returned
 * object, MediaPlayerCtrl or AVPro's MediaPlayer, loop events are forwarded to the hotspot, and
 * the size report rescales the object to the video's aspect ratio. clear destroys both player
 * components and hides the renderer.
 */
using UnityEngine;
using RenderHeads.Media.AVProVideo;
using ElsatorAPI;

public class HotspotVideoBehaviour : HotspotDeferredBehaviour
{
	public ElsatorHotspot hotspot;
	private ElsatorHotspot last_hotspot;

	void Start ()
	{
		// Zero scale keeps the quad invisible until a player has given its dimensions.
		gameObject.transform.localScale = Vector3.zero;
	}

	void Update ()
	{
		if (hotspot != null) {
			GetComponent<Renderer> ().enabled = hotspot.layout == layout;
		}

		if (hotspot == null || (hotspot.stick == false && Core.get_instance ().hotspot_visibility <= 0f)) {
			clear ();
		}

		// clear above nulls both fields, so this block runs only when a new, non-null hotspot has
		// been assigned.
		if (last_hotspot != hotspot) {
			last_hotspot = hotspot;
		
			if (hotspot.image != null) {
				if (hotspot.image.element == "video") {
					GetComponent<Renderer> ().enabled = true;
					gameObject.transform.localScale = Vector3.zero;
					loading_started ();
					Debug.Log ("hotspot.image.assign_video");
					// The callback may come after the hotspot is cleared or replaced.
					ElsatorHotspot loaded = hotspot;
					hotspot.image.assign_video (gameObject, (GameObject go) => {
						// For example, an image_size of 50 gives a multiplier of 10, or 16 in the
						// fullscreen layout.
						float coef = loaded.image_size / 100f;
						float multiplier = 20f * coef;
						
						if (loaded.layout == "fullscreen") {
							multiplier = 32 * coef;
						}

						MediaPlayerCtrl media_player_ctrl = go.GetComponent<MediaPlayerCtrl> ();
						if (media_player_ctrl != null) {
							media_player_ctrl.on_loop = (MediaPlayerCtrl m) => {
								Debug.Log ("on_loop");
								loaded.on_video_loop ();
							};

							media_player_ctrl.on_ready = (MediaPlayerCtrl m) => {
								float width = m.GetVideoWidth ();
								float height = m.GetVideoHeight ();
								if (width > 0f && height > 0f) {
									float ratio = width / height;
									// The height is the multiplier and the width scales by the
									// aspect ratio. For example, a 1920x1080 video at multiplier
									// 10 gives a scale of 17.78 x 10 x 10.
									m.gameObject.transform.localScale = new Vector3 (multiplier * ratio, multiplier, multiplier);
								} else {
									// Without a valid size reported, an aspect ratio of 1.5 is
									// assumed.
									m.gameObject.transform.localScale = new Vector3 (multiplier * 1.5f, multiplier, multiplier);
								}
							};
						}

						MediaPlayer media_player = go.GetComponent<MediaPlayer> ();
						if (media_player != null) {
							media_player.on_loop = (MediaPlayer m) => {
								Debug.Log ("on_loop");
								loaded.on_video_loop ();
							};

							// Only the FirstFrameReady event resizes the object, and all other
							// event types are ignored.
							media_player.Events.AddListener ((m, event_type, err) => {
								if (event_type == MediaPlayerEvent.EventType.FirstFrameReady) {
									float width = media_player.Info.GetVideoWidth ();
									float height = media_player.Info.GetVideoHeight ();

									if (width > 0f && height > 0f) {
										float ratio = width / height;
										go.transform.localScale = new Vector3 (multiplier * ratio, multiplier, multiplier);
									} else {
										go.transform.localScale = new Vector3 (multiplier * 1.5f, multiplier, multiplier);
									}
								}
							});
						}

						// The loading signal ends as soon as the player is attached, before the
						// size-setting events fire.
						loading_end ();
					}, true, true, false, "safe", false);
				} else {
					// Non-video elements clear the player, which also resets last_hotspot so a
					// later assignment is treated as new.
					clear ();
				}
			}
		}
	}

	public void clear ()
	{
		last_hotspot = null;
		hotspot = null;
		GetComponent<Renderer> ().enabled = false;

		MediaPlayerCtrl media_player_ctrl = gameObject.GetComponent<MediaPlayerCtrl> ();
		if (media_player_ctrl != null) {
			GameObject.Destroy (media_player_ctrl);
		}

		MediaPlayer media_player = gameObject.GetComponent<MediaPlayer> ();
		if (media_player != null) {
			GameObject.Destroy (media_player);
		}
	}
}
