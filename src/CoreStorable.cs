/*
 * Stores a handful of viewer settings as JSON in a text file and copies them to and from the Core
 * singleton. load reads and parses the file. If the file is missing, or parsing throws, it makes a
 * fresh instance and writes it back at once. populate pushes the loaded values into Core, while
 * save first pulls the current Core values and then writes the file.
 */
using UnityEngine;
using System;
using file_explorer;
using simple_json;

public class CoreStorable
{
	public string current_finder_path = string.Empty;
	public float fov = 90f;
	public int headtracking_mode = 0;
	public bool use_distortion_correction = false;
	public bool use_sticky_screen = false;
	/// <summary>
	/// show_list_on_finished and hide_buttons are neither pushed to nor pulled from Core, so they
	/// keep whatever value was read from the file.
	/// </summary>
	public bool show_list_on_finished = false;
	public bool hide_buttons = false;

	private static string storable_path = "Storable.txt";

	public static CoreStorable load ()
	{
		if (file_io_unity.get_instance ().Exists (storable_path)) {
			string json = file_io_unity.get_instance ().ReadText (storable_path);

			// A parse exception is swallowed and control falls through to building a new instance.
			try {
				return JsonFill.create<CoreStorable> (json);
			} catch (Exception) {
			}
		}

		CoreStorable storable = new CoreStorable ();
		// save copies Core's current values over the field defaults before writing, so the new
		// file reflects Core rather than the initialisers.
		storable.save ();
		return storable;
	}

	public void populate ()
	{
		Core.get_instance ().current_finder_path = this.current_finder_path;
		// The mode is stored as an int so it serialises as a number, and it is cast back to the
		// enum here.
		Core.get_instance ().headtracking_mode = (VRUtils.VRHeadTrakingMode)this.headtracking_mode;
		Core.get_instance ().fov = this.fov;
		Core.get_instance ().use_distortion_correction = this.use_distortion_correction;
		Core.get_instance ().use_sticky_screen = this.use_sticky_screen;
	}

	public void save ()
	{
		this.current_finder_path = Core.get_instance ().current_finder_path;
		this.headtracking_mode = (int)Core.get_instance ().headtracking_mode;
		this.fov = Core.get_instance ().fov;
		this.use_distortion_correction = Core.get_instance ().use_distortion_correction;
		this.use_sticky_screen = Core.get_instance ().use_sticky_screen;
		try {
			file_io_unity.get_instance ().WriteText (storable_path, JsonFill.instance_to_json_string (this));
		} catch (Exception) {
		}
	}
}
