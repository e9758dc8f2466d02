/*
 * Branding entries are configurable texts, flags and screens stored in DataManager and looked up
 * by branding level id. Static getters read an entry's text or enable flag as a string, bool,
 * float or int, and fall back to a default when no entry exists. The entries in before_brandings
 * form an ordered sequence of screens. on_next_branding steps forward through it via
 * active_branding and back steps backward. At the end the media viewer starts; before the start
 * the on_home event is raised. navigate shows an entry either through its template media or by
 * routing to its template level's scene.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ElsatorBranding : ElsatorBase {
    /// <summary>
    /// The entry currently shown in the before_brandings sequence; on_next_branding and back
    /// replace it.
    /// </summary>
    public static ElsatorBranding active_branding;

    /// <summary>
    /// Named branding level ids, for lookups through get, get_text or get_bool.
    /// </summary>
    public static readonly int enable_distortion_by_default = 10;
    public static readonly int enable_on_distortion = 11;
    public static readonly int enable_on_dualview = 12;
    public static readonly int enable_on_gyro = 13;
    public static readonly int enable_reverse_direction_by_default = 14;
    public static readonly int enable_dualview_by_default = 110;
    public static readonly int enable_gyro_by_default = 111;

    public static readonly int enable_on_about = 17;
    public static readonly int on_about_url = 18;

    public static readonly int enable_home_button = 76;
    public static readonly int enable_focus_by_default = 16;
    public static readonly int enable_label_in_list = 56;

    public static readonly int enable_back_button = 294;
    public static readonly int enable_dynamic_publishing = 74;
    public static readonly int enable_large_file_manager = 300;


    public int branding_level_id = -1;
    public int template_level_id = -1;
    public string thumbnail_path = string.Empty;
    public string preview_path = string.Empty;
    public string contents_path = string.Empty;
    public ElsatorTemplate template;
    public string text = string.Empty;
    public bool enable = true;
    public bool removed = false;
    public string parent = string.Empty;
    public int order = -1;
    public List<ElsatorBranding> children = new List<ElsatorBranding>();
    public bool multiple = false;

    public ElsatorMedia template_media;

    public ElsatorBranding() {
    }

    public void navigate() {
        // When home is skipped, the template media navigates itself. Otherwise the router loads
        // the scene of the template level whose id matches, which requires that level to exist.
        if(Core.get_instance().skip_home_enabled()) {            
            this.template_media.navigate();
        } else {            
            Debug.Log ("active_media + " + ElsatorMedia.active_media?.file.safe_name);
            Router.get_instance().navigate(template_level().scene_name);
        }
    }

    /// <summary>
    /// Moves to the previous entry and navigates there. At the first entry, or for an entry not in
    /// the list, the on_home event is raised instead.
    /// </summary>
    public void back() {
        ElsatorBranding previous = get_previous ();

        if (previous != null) {
            ElsatorBranding.active_branding = previous;
            ElsatorBranding.active_branding.navigate ();
        } else {
            EventManager.get_instance().execute("on_home", null);
        }
    }

    public ElsatorBranding get_next(){
        // IndexOf gives -1 for an entry not in the list, so the index becomes 0 and the first
        // entry is returned, or null if the list is empty. For the last entry the index equals
        // Count and null is returned.
        int index = DataManager.get_instance ().before_brandings.IndexOf (this) + 1;

        if (DataManager.get_instance ().before_brandings.Count > index) {
            return DataManager.get_instance ().before_brandings [index];
        } else {
            return null;
        }
    }

    public ElsatorBranding get_previous(){
        // For the first entry the index is -1, and for an absent entry -2; both return null.
        int index = DataManager.get_instance ().before_brandings.IndexOf (this) - 1;

        if (index > -1) {
            return DataManager.get_instance ().before_brandings [index];
        } else {
            return null;
        }
    }


    public ElsatorTemplateLevel template_level() {
        return DataManager.get_instance().template_levels.Where(t => t.template_level_id == this.template_level_id).FirstOrDefault();
    }

    /// <summary>
    /// Only a file whose level is not packaged is requested, and an entry without a file gives an
    /// empty request. A branding level with this id must exist.
    /// </summary>
    public override CacheFileRequest download_required(bool force = false) { 
        CacheFileRequest branding_request = new CacheFileRequest();
        ElsatorBrandingLevel level = DataManager.get_instance().branding_levels.Where(b => b.branding_level_id == this.branding_level_id).FirstOrDefault();

        if(this.file != null && level.packaged == false) {
            branding_request.merge(this.file, true, force);
        }

        return branding_request;
    }

    /// <summary>
    /// Returns the first entry with the id, or null; later duplicates are never reached.
    /// </summary>
    public static ElsatorBranding get(int branding_level_id) {
        return DataManager.get_instance().brandings.Where(b => ((b.branding_level_id == branding_level_id))).FirstOrDefault();
    }

    public ElsatorBrandingLevel get_level() {
        return DataManager.get_instance().branding_levels.Where(b => b.branding_level_id == branding_level_id).FirstOrDefault();
    }

    /// <summary>
    /// The level's placeholder is used only when no entry exists and want_default is true. An entry
    /// whose text is empty returns empty, not the placeholder. Every other miss gives an empty
    /// string.
    /// </summary>
    public static string get_text(int branding_level_id, bool want_default = true) {
        ElsatorBranding branding = ElsatorBranding.get(branding_level_id);

        if (branding != null) {
            return branding.text;
        } else if (want_default) {
            ElsatorBrandingLevel level = DataManager.get_instance().branding_levels.Where(b => b.branding_level_id == branding_level_id).FirstOrDefault();

            if (level != null) {
                return level.placeholder;
            }
        }

        return string.Empty;
    }

    public static string get_text(int branding_level_id, string default_text) {
        ElsatorBranding branding = ElsatorBranding.get(branding_level_id);

        if (branding != null) {
            return branding.text;
        }

        return default_text;
    }
        
    /// <summary>
    /// Reads the entry's enable flag, not its text; the default applies only when no entry exists.
    /// </summary>
    public static bool get_bool(int branding_level_id, bool default_value) {
        Debug.Log ("branding_level_id : " + branding_level_id);
        
        ElsatorBranding branding = ElsatorBranding.get(branding_level_id);

        if (branding != null) {
            return branding.enable;
        }

        return default_value;
    }

    public static float get_float(int branding_level_id, float default_value) {
        ElsatorBranding branding = ElsatorBranding.get(branding_level_id);

        float value;
        // The text is read with a decimal point whatever the device's culture; an absent branding
        // or empty or malformed text gives the default.
        if (branding != null && float.TryParse (branding.text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value)) {
            return value;
        }

        return default_value;
    }

    public static int get_int(int branding_level_id, int default_value) {
        ElsatorBranding branding = ElsatorBranding.get(branding_level_id);

        int value;
        // Whole numbers only, read in the invariant culture: "12" gives 12, while "1.5" or an
        // empty text gives the default.
        if (branding != null && int.TryParse (branding.text, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out value)) {
            return value;
        }

        return default_value;
    }

    /// <summary>
    /// Requires an active branding. At the end of the sequence the viewer starts. It uses the first
    /// media when no media is active or the active one is the template media, and otherwise keeps
    /// the active media.
    /// </summary>
    public static void on_next_branding() {
        ElsatorBranding next_branding = ElsatorBranding.active_branding.get_next ();

        if (next_branding == null) {
            if (ElsatorMedia.active_media == null || (ElsatorMedia.active_media != null && ElsatorMedia.active_media._id == "template_media")) {
                Debug.Log (" ElsatorMedia.active_media is null");
                ElsatorMedia.active_media = ElsatorMedia.get_first ();
            } else {
                Debug.Log (" ElsatorMedia.active_media is NOT null");
                Debug.Log (" ElsatorMedia.active_media is " + ElsatorMedia.active_media.file.safe_name);
            }
            ElsatorMedia.active_media.start_viewer ();
        } else {
            ElsatorBranding.active_branding = next_branding;


            // In dual view, entries with template level 3 are passed over by recursing, so several
            // in a row are all skipped; the last one can still lead to the viewer.
            if (ElsatorBranding.active_branding.template_level_id == 3 && Core.get_instance().dual_view) {
                ElsatorBranding.on_next_branding ();
            } else {
                ElsatorBranding.active_branding.navigate ();
            }
        }
    }
}
