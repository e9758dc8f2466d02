/*
 * Raw records whose reference fields hold _id strings. fill turns those ids into live objects by
 * searching the collections of the DataManager singleton, then converts the colour strings. A
 * lookup with no matching _id leaves the target field null instead of failing. fill also appends
 * the target to its resolved parent hotspot and relative input, so those owners must already be
 * loaded in DataManager, and each call appends it again. ElsatorMediaReader overrides fill,
 * calling this base first and then converting its own colour field.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using frame8.ScrollRectItemsAdapter.Util;

public class ElsatorBaseReader {

	/// <summary>
	/// Every other string field below, except the three colour strings, is the _id of another
	/// record, or null when there is none.
	/// </summary>
	public string _id = string.Empty;
	public string media = null;
	public string parent_hotspot = null;
	public string relative_input = null;
	public string file = null;
	public string icon = null;
	public string image = null;
	public string audio = null;
	public string music = null;
	public string destination = null;
	public string subtitle_file = null;	
	public string spatial_audio = null;	
	public string spatial_fl = null;	
	public string spatial_fr = null;	
	public string spatial_bl = null;	
	public string spatial_br = null;	
	public string icon0 = null;	
	public string icon1 = null;	
	public string icon2 = null;	
	public string icon3 = null;	
	public string audio0 = null;	
	public string label_color = string.Empty;
	public string text_color = string.Empty;
	public string icon_color = string.Empty;
	public string effect_press = null;
	public string on_focus_image = null;

	/// <summary>
	/// Each lookup is a linear FirstOrDefault scan by _id. media and destination come from medias,
	/// parent_hotspot from hotspots, relative_input from inputs, effect_press from effects, and all
	/// the others from files.
	/// </summary>
	public virtual void fill(ElsatorBase target) {
		target.media = DataManager.get_instance().medias.FirstOrDefault(i => i._id == this.media);
        target.parent_hotspot = DataManager.get_instance().hotspots.FirstOrDefault(i => i._id == this.parent_hotspot);
		
        // Only a resolved parent gets the back-link, which lets the hotspot reach this element
        // through its children.
        if (target.parent_hotspot != null)
		{
			target.parent_hotspot.children.Add(target);
		}

        target.relative_input = DataManager.get_instance().inputs.FirstOrDefault(i => i._id == this.relative_input);
		if (target.relative_input != null)
		{
			target.relative_input.relative_inputs.Add(target);
		}
		target.file = DataManager.get_instance().files.FirstOrDefault(i => i._id == this.file);
		target.icon = DataManager.get_instance().files.FirstOrDefault(i => i._id == this.icon);
		target.image = DataManager.get_instance().files.FirstOrDefault(i => i._id == this.image);
		target.audio = DataManager.get_instance().files.FirstOrDefault(i => i._id == this.audio);
		target.music = DataManager.get_instance().files.FirstOrDefault(i => i._id == this.music);
		target.destination = DataManager.get_instance().medias.FirstOrDefault(i => i._id == this.destination);
		target.subtitle_file = DataManager.get_instance().files.FirstOrDefault(i => i._id == this.subtitle_file);
	
		
		target.spatial_audio = DataManager.get_instance().files.FirstOrDefault(i => i._id == this.spatial_audio);
		target.spatial_fl = DataManager.get_instance().files.FirstOrDefault(i => i._id == this.spatial_fl);
		target.spatial_fr = DataManager.get_instance().files.FirstOrDefault(i => i._id == this.spatial_fr);
		target.spatial_bl = DataManager.get_instance().files.FirstOrDefault(i => i._id == this.spatial_bl);
		target.spatial_br = DataManager.get_instance().files.FirstOrDefault(i => i._id == this.spatial_br);

        target.icon0 = DataManager.get_instance().files.FirstOrDefault(i => i._id == this.icon0);
        target.icon1 = DataManager.get_instance().files.FirstOrDefault(i => i._id == this.icon1);
        target.icon2 = DataManager.get_instance().files.FirstOrDefault(i => i._id == this.icon2);
        target.icon3 = DataManager.get_instance().files.FirstOrDefault(i => i._id == this.icon3);

        // All four slots are appended in order even when a lookup gave null, so on an empty list
        // icons[0] to icons[3] line up with icon0 to icon3.
        target.icons.Add(target.icon0);
        target.icons.Add(target.icon1);
        target.icons.Add(target.icon2);
        target.icons.Add(target.icon3);

        target.audio0 = DataManager.get_instance().files.FirstOrDefault(i => i._id == this.audio0);
        target.audios.Add(target.audio0);
		
		target.effect_press = DataManager.get_instance().effects.FirstOrDefault(i => i._id == this.effect_press);

		target.on_focus_image = DataManager.get_instance().files.FirstOrDefault(i => i._id == this.on_focus_image);
				
		// The colour fields default to empty strings, which text_to_color turns into white.
		target.label_color = text_to_color(this.label_color);
		target.text_color = text_to_color(this.text_color);
		target.icon_color = text_to_color(this.icon_color);
	}

	/// <summary>
	/// Parses "rgba(r,g,b,a)" with r, g and b on a 0 to 255 scale and alpha already 0 to 1; for
	/// example "rgba(255,128,0,0.5)" gives (1, 0.502, 0, 0.5). Any text without "rgba(", such as
	/// "rgb(...)" or an empty string, yields white.
	/// </summary>
	public Color text_to_color(string text){

		if(text.Contains("rgba(")) {
			
			// Removing the prefix and every ")" leaves "255,128,0,0.5", which splits into the four
			// components read below.
			string text_without_rgba = text.Replace("rgba(",string.Empty).Replace(")",string.Empty);

			List<string> texts = new List<string>(text_without_rgba.Split(','));

			// Read with the invariant culture, so the alpha's decimal point holds on any locale.
			float r = float.Parse(texts[0], System.Globalization.CultureInfo.InvariantCulture)/ 255.0f;
			float g = float.Parse(texts[1], System.Globalization.CultureInfo.InvariantCulture)/ 255.0f;
			float b = float.Parse(texts[2], System.Globalization.CultureInfo.InvariantCulture)/ 255.0f;
			// Alpha is not divided by 255, so the source must already give it as a 0 to 1
			// fraction.
			float a = float.Parse(texts[3], System.Globalization.CultureInfo.InvariantCulture);
			return new Color(r,g,b,a);		
		}
		else {
			return Color.white;
		}
	}
}
