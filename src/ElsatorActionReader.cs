/*
 * Holds what is read for an action element, on top of the shared reference ids of
 * ElsatorBaseReader: placement offsets, icon paths and sizes, label and title, and the method with
 * its phone number and url.
 */
using UnityEngine;

public class ElsatorActionReader : ElsatorBaseReader {
	
	public string type = "link";
	public float offset_x = 0f;
	public float offset_y = 0f;
	public float offset_x_view = 0f;
	public float offset_y_view = 0f;
	public float offset_x_ratio = 0f;
	public float offset_y_ratio = 50f;
	public bool icon_streaming = false;

	public string icon_thumbnail_path = string.Empty;
	public string icon_contents_path = string.Empty;
	
	public string label = string.Empty;
	public string title = string.Empty;

	public string method = "phonecall";
	public string phone_number = string.Empty;
	public string url = string.Empty;

	public float icon_size = 100.0f;
	public float size = 80.0f;
}
