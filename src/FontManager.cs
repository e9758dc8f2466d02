/*
 * Resolves a font level id to a font resource, falling back to the bundled Arial Unicode font.
 */
using System.Linq;
using UnityEngine;
using ElsatorAPI;

public class FontManager
{
	public static Font load (int font_level_id)
	{
		if (font_level_id > 0) {
			ElsatorFontLevel font_level = DataManager.get_instance ().font_levels.FirstOrDefault (a => a.font_level_id == font_level_id);
			if (font_level != null) {
				// If no resource has that label, Resources.Load gives null here rather than the
				// fallback font.
				return Resources.Load ("files/nofilter/" + font_level.label) as Font;
			}
		}

		return Resources.Load ("Fonts/Arial Unicode Dynamic") as Font;
	}
}
