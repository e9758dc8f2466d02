/*
 * Reader record for a media element. To the base reader it adds ownership ids, display order,
 * streaming flags, file paths, label and geometry settings, music options and navigation fields.
 * Its fill override runs the base id resolution first, then converts fill_back_color into a Color
 * on the target ElsatorMedia.
 */
using UnityEngine;

public class ElsatorMediaReader : ElsatorBaseReader {

	public string user = string.Empty;
	public string project = string.Empty;
	public string element = "image";
	public int order = 0;

	public bool streaming = false;
	public bool audio_streaming = false;
	public bool music_streaming = false;

	public string thumbnail_path = string.Empty;
	public string contents_path = string.Empty;
	public bool use_label = true;
	public string label = string.Empty;
	public float offset_y = 0;
	public bool visibile_in_home = false;
	public int timeout = 0;
	public string vrtype = string.Empty;
	public string geometry = "default";
	public string panoramic = "360";
	
	public string audio_thumbnail_path = string.Empty;
	public string audio_contents_path = string.Empty;

	public string music_thumbnail_path = string.Empty;
	public string music_contents_path = string.Empty;
	public bool music_loop = true;
	public float music_volume = 1.0f;

	public bool enable_next = true;
    public string folder = string.Empty;
    public string transition = "none";
	/// <summary>
	/// text_to_color parses this default as opaque black, (0, 0, 0, 1).
	/// </summary>
	public string fill_back_color = "rgba(0,0,0,1)";

    /// <summary>
    /// The cast assumes target is a ElsatorMedia; any other type gives a null reference.
    /// </summary>
    public override void fill(ElsatorBase target) {
		base.fill (target);

		(target as ElsatorMedia).fill_back_color = text_to_color (this.fill_back_color);
	}
}
