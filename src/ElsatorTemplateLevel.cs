/*
 * Maps a Parse "TemplateLevel" record onto public fields and looks up related branding entries.
 * Both lookups search lists already held by DataManager with FirstOrDefault, so they return null
 * when nothing matches and make no network calls.
 */
using Parse;

using System.Linq;

[ParseClassName("TemplateLevel")]
public class ElsatorTemplateLevel {	
	[ParseFieldName("template_level_id")]
	public int template_level_id;
	
	[ParseFieldName("is_default")]
	public bool is_default;
	
	[ParseFieldName("local")]
	public bool local = true;
	
	[ParseFieldName("active")]
	public bool active;
	
	[ParseFieldName("grade")]
	public int grade;
	
	[ParseFieldName("scene_name")]
	public string scene_name = string.Empty;
	
	[ParseFieldName("canvas_name")]
	public string canvas_name = string.Empty;
	
	[ParseFieldName("label")]
	public string label = string.Empty;
	
	[ParseFieldName("description")]
	public string description = string.Empty;
	
	[ParseFieldName("thumbnail_path")]
	public string thumbnail_path = string.Empty;
	
	[ParseFieldName("num_media_link")]
	public int num_media_link = 1;
	
	[ParseFieldName("app_2d")]
	public bool app_2d = true;
	
	[ParseFieldName("web_2d")] 
	public bool web_2d;
	
	[ParseFieldName("web_3d")]
	public bool web_3d;
	
	[ParseFieldName("app_3d")]
	public bool app_3d;
	
	[ParseFieldName("folder_enabled")]
	public bool folder_enabled;
	
	/// <summary>
	/// Takes the template named by the branding with level id 15; if that branding is absent, it
	/// returns the first template level, which is null for an empty list.
	/// </summary>
	public static ElsatorTemplateLevel get_home_template () {
		ElsatorBranding branding = DataManager.get_instance().brandings.FirstOrDefault (b => b.branding_level_id == 15);
		if (branding == null) {
			return DataManager.get_instance().template_levels.FirstOrDefault();
		}
		return DataManager.get_instance().template_levels.FirstOrDefault (f => f.template_level_id == branding.template_level_id);
	}
	
	/// <summary>
	/// Branding levels are keyed by a subcategory built from this template's id, e.g. id 3 gives
	/// "template_level_id_3" plus the tag. The matching level's branding_level_id then selects the
	/// branding, and null comes back if either lookup finds nothing.
	/// </summary>
	public ElsatorBranding get_branding_by_tag (string tag) {
		string subcategory = "template_level_id_" + template_level_id;
		
		ElsatorBrandingLevel branding_level = DataManager.get_instance().branding_levels.FirstOrDefault(bl => bl.subcategory == subcategory && bl.tag == tag);
		if (branding_level != null) {
			return DataManager.get_instance().brandings.FirstOrDefault (b => b.branding_level_id == branding_level.branding_level_id);
		}
		
		return null;
	}
}
