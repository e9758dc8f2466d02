/*
 * Reader record for an input element. Its fields and defaults match ElsatorLinkReader, except that
 * type defaults to "input".
 */
using UnityEngine;

public class ElsatorInputReader : ElsatorBaseReader {

	public string type = "input";
	public bool use_label = true;
	public float offset_x = 0f;
	public float offset_y = 0f;
	public float offset_x_view = 0f;
	public float offset_y_view = 0f;
	public float offset_x_ratio = 0f;
	public float offset_y_ratio = 50f;
	public bool icon_streaming = false;

	public string icon_thumbnail_path = string.Empty;
	public string icon_contents_path = string.Empty;
	
	public float icon_size = 100.0f;
	public float size = 80.0f;
}
