/*
 * Scene script that shows the active movie's file name, loads its thumbnail and uploads the saved
 * thumbnail to AWS under a key made from the date and the device. When advertisements are
 * unsupported, init starts a timer. After that timer expires, on_update clears active_shared_movie
 * and raises "on_cinema" once.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

using System.IO;

public class elsator_advertisement : elsator_base {
	private bool advertisement_displayed;
	private VideoThumbnailRawImage video_thumbnail_manager;
	private bool send_clicked;
	private int send_clicked_time;
	/// <summary>
	/// In milliseconds, compared with the time elapsed since send_clicked_time.
	/// </summary>
	private int send_timeout = 1500;
	
	public override void on_start () {
		base.on_start();
		
		init();
	}
	
	private void init () {
		init_events();
		init_text();
		init_thumbnail();
		
		if (!Core.get_instance().advertisement_supported) {
			send_clicked = true;
			send_clicked_time = TimeUtils.now_in_milliseconds();
		}
	}
	
	private void init_events () {
	}
	
	private void init_text () {
		GameObject movie_file_name_text = GameObject.Find("movie_file_name_text");
		if (movie_file_name_text != null) {
			movie_file_name_text.GetComponent<Text>().text = Path.GetFileName (Core.get_instance().active_movie_path);
		}
	}
	
	private void init_thumbnail () {
		// This new GameObject exists only to host the VideoThumbnailRawImage component.
		GameObject thumbnail_loader = new GameObject ("onPostExecute");
		video_thumbnail_manager = thumbnail_loader.AddComponent<VideoThumbnailRawImage>();
		
		GameObject thumbnail_raw_image = GameObject.Find ("thumbnail_raw_image");
		// A play-icon placeholder is shown until the thumbnail callback runs. The scene must
		// contain an object named thumbnail_raw_image.
		thumbnail_raw_image.GetComponent<RawImage>().texture = Resources.Load("Textures/filtered/android_icons/ic_action_play_over_video") as Texture2D;
		
		video_thumbnail_manager.load_thumbnail (Core.get_instance().active_movie_path, thumbnail_raw_image, (Texture2D texture) => {
			// The key is a date-based folder followed by the device id, a dash and the saved
			// thumbnail's file name.
			string key = Path.Combine (DateUtils.to_safe_date_string (System.DateTime.UtcNow), SystemInfo.deviceUniqueIdentifier + "-" + Path.GetFileName (video_thumbnail_manager.save_path));
			AWSUtils.get_instance().upload (video_thumbnail_manager.save_path, key);
		});
	}
	
	public override void on_update () {
		base.on_update();
		
		// Fires once after the timeout: send_clicked is cleared here.
		if (send_clicked && TimeUtils.elapsed_in_milliseconds (send_clicked_time) > send_timeout) {
			send_clicked = false;
			Core.get_instance().active_shared_movie = false;
			EventManager.get_instance().execute ("on_cinema", null);
		}
	}
	
	public override void on_gui () {
		base.on_gui();
	}
}
