using Parse;

using System.Linq;

/// <summary>
/// One customisable setting of the app (Levels/ElsatorBrandingLevel): a bundle branding with the
/// same id gives its value, and placeholder is the text used when none does.
/// </summary>
[ParseClassName("BrandingLevel")]
public class ElsatorBrandingLevel {
	[ParseFieldName("branding_level_id")]
	public int branding_level_id = -1;

	// Scene-object or resource name, and default file hash of packaged images.
	[ParseFieldName("tag")]
	public string tag = string.Empty;

	// "template_level_id_<n>" for the brandings of a template screen.
	[ParseFieldName("subcategory")]
	public string subcategory = string.Empty;

	[ParseFieldName("placeholder")]
	public string placeholder = string.Empty;

	// Its file ships with the app, so nothing is downloaded.
	[ParseFieldName("packaged")]
	public bool packaged;

	/// <summary>
	/// Null when the id is not in the table.
	/// </summary>
	public static ElsatorBrandingLevel get (int branding_level_id) {
		return DataManager.get_instance().branding_levels.FirstOrDefault (l => l.branding_level_id == branding_level_id);
	}
}
