/*
 * Reader record for a link element: a use_label flag, placement offsets with offset_y_ratio
 * defaulting to 50, an icon streaming flag, icon paths and two sizes.
 */
using UnityEngine;

public class ElsatorLinkReader : ElsatorBaseReader {
	
	public string type = "link";
	public bool use_label = true;
	public float offset_x = 0;
	public float offset_y = 0;
	public float offset_x_view = 0;
	public float offset_y_view = 0;
	public float offset_x_ratio = 0;
	public float offset_y_ratio = 50f;
	public bool icon_streaming = false;

	public string icon_thumbnail_path = string.Empty;
	public string icon_contents_path = string.Empty;
	
	public float icon_size = 100f;
	public float size = 80.0f;
}
