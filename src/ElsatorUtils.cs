/*
 * Derives an icon image path from a video path by replacing every known video extension with .png.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ElsatorUtils
{
	private static List<string> supported_video_format;

	static ElsatorUtils(){
		List<string> arr = new List<string>();
		arr.Add(".avi");
		arr.Add(".mp4");
		arr.Add(".3gp");
		arr.Add(".ts");
		arr.Add(".webm");
		arr.Add(".mkv");
		arr.Add(".f4v");
		arr.Add(".flv");
		supported_video_format = arr;
	}

	public static string get_icon_path (string video_path)
	{
		string output = video_path;
		foreach (string format in supported_video_format) {
			// Replace acts on every occurrence anywhere in the string, not just the suffix. For
			// example, "clip.ts.mp4" first becomes "clip.ts.png" and then "clip.png.png".
			output = output.Replace (format, ".png");
		}

		return output;
	}
}
