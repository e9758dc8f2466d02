using UnityEngine;
using RenderHeads.Media.AVProVideo;

/// <summary>
/// Play and pause buttons for the video of the cinema; the buttons' names raise the events.
/// </summary>
public class canvas_video_control : canvas_base {

	public override void on_start () {

		base.on_start ();

		init_events ();
	}

	void init_events () {

		EventManager.get_instance ().add_callback ("on_video_play", (object d) => {

			MediaPlayer player = active_player ();
			if (player != null)
				player.Play ();

		});

		EventManager.get_instance ().add_callback ("on_video_pause", (object d) => {

			MediaPlayer player = active_player ();
			if (player != null)
				player.Pause ();

		});
	}

	MediaPlayer active_player () {
		if (elsator_cinema.active == null)
			return null;
		return elsator_cinema.active.active_media_player;
	}
}
