/*
 * Reader record for a hotspot: an optional label and text with their sizes and fonts, placement
 * offsets, a stick flag, thumbnail and contents paths for icon, image and audio, a layout name and
 * three sizes.
 */
using UnityEngine;

public class ElsatorHotspotReader : ElsatorBaseReader {

	public string type = "hotspot";

	public bool use_label = false;
	public string label = string.Empty;

	public int label_size = 14;
	public int label_font = 0;

	public bool use_text = false;
	public string text = string.Empty;
	
	public int text_size = 12;
	public int text_font = 0;

	public float offset_x = 0;
	public float offset_y = 0;
	public float offset_x_view = 0;
	public float offset_y_view = 0;
	public float offset_x_ratio = 0;
	/// <summary>
	/// The link, input and action readers default offset_y_ratio to 50, but a hotspot defaults it
	/// to 0.
	/// </summary>
	public float offset_y_ratio = 0;

	public bool stick = false;

	public string icon_thumbnail_path = string.Empty;
	public string icon_contents_path = string.Empty;
	public string image_thumbnail_path = string.Empty;
	public string image_contents_path = string.Empty;
	public string audio_thumbnail_path = string.Empty;
	public string audio_contents_path = string.Empty;

	public string layout = "default";
	
	public float image_size = 100.0f;
	public float icon_size = 100.0f;
	public float size = 80.0f;
}
