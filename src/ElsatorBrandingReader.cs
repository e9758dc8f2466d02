/*
 * Reader record for a branding entry. It adds level ids, a template, flags, file paths, display
 * text, parent and order to the base reference ids, and nested branding readers are kept in
 * children.
 */
using UnityEngine;
using System.Collections.Generic;

public class ElsatorBrandingReader : ElsatorBaseReader {

	/// <summary>
	/// Static, so one value is shared by every reader; it holds the active ElsatorBranding and
	/// stays null until something assigns it.
	/// </summary>
	public static ElsatorBranding active_branding = null;

	public int branding_level_id = -1;
	public int template_level_id = -1;
	public ElsatorTemplate template = null;
	public bool removed = false;
	public bool multiple = false;
	public string thumbnail_path = string.Empty;
	public string preview_path = string.Empty;
	public string contents_path = string.Empty;
	public string text = string.Empty;
    public string enable = string.Empty;
    public string parent = string.Empty;
    public int order = -1;


	public List<ElsatorBrandingReader> children = new List<ElsatorBrandingReader> ();
}
