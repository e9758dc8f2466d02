/*
 * Shared data for every content element: identity, owning media and hotspot, child and input
 * lists, file references, sizes and colours. Subclasses override get_class_name, download_required
 * and is_true. The defaults give an empty name, an empty request and false, so dialog_required
 * stays false unless a subclass adds files. track_google_analytics logs page to the analytics
 * services that branding configures, then logs the class name with the app version.
 */
using System.Collections.Generic;
using UnityEngine;

public class ElsatorBase {
    public string _id = string.Empty;
    public string hash = string.Empty;
    public string page = string.Empty;

    public ElsatorMedia media;
    public ElsatorHotspot parent_hotspot;

    public List<ElsatorBase> children = new List<ElsatorBase>(); 
    public List<ElsatorBase> relative_inputs = new List<ElsatorBase>();

    public ElsatorInput relative_input;

    public ElsatorFile file;
    public ElsatorFile icon;
    public ElsatorFile image;
    public ElsatorFile audio;
    public ElsatorFile music;
    public ElsatorMedia destination;
    public ElsatorFile subtitle_file;
    public ElsatorFile spatial_audio;
    public ElsatorFile spatial_fl;
    public ElsatorFile spatial_fr;
    public ElsatorFile spatial_bl;
    public ElsatorFile spatial_br;

    public ElsatorFile icon0;
    public ElsatorFile icon1;
    public ElsatorFile icon2;
    public ElsatorFile icon3;

    public ElsatorFile audio0;

    public List<ElsatorFile> icons = new List<ElsatorFile>();
    public List<ElsatorFile> audios = new List<ElsatorFile>();

    /// <summary>
    /// Percent of the 80-unit icon box used by update_icon_object, so 50 gives 40.
    /// </summary>
    public float icon_size = 100f; // 0 ~ 100
    public float size = 80f;
    public Color label_color = Color.white;
    public Color text_color = Color.white;
    public Color icon_color = Color.white;

    public ElsatorEffect effect_press;

    public ElsatorFile on_focus_image;
    public ElsatorBase() {

    }

    public virtual string get_class_name() {
        return string.Empty;
    }

    /// <summary>
    /// The download dialog is skipped when home is skipped or the career network is already
    /// accepted. Otherwise it is needed exactly when download_required reports files to fetch.
    /// </summary>
    public virtual bool dialog_required() {
        if (Core.get_instance ().skip_home_enabled ()) {
            return false;
        }

        if (Core.get_instance().cache_file_manager.allow_career_network){
            return false;
        }

        return download_required ().required;
    }

    public virtual CacheFileRequest download_required(bool force = false) {
        return new CacheFileRequest();
    }

    public virtual void track_google_analytics() {
        string tracking_id = ElsatorBranding.get_text(83, false);

        // Each service needs a page name and non-empty branding text; the internal log below runs
        // regardless.
        if (tracking_id != string.Empty && this.page != string.Empty) {
            GoogleAnalytics.get_instance().LogScreen(this.page, tracking_id, string.Empty, string.Empty, string.Empty);
        }

        string enable_adobe_analytics = ElsatorBranding.get_text(197, false);
        if (enable_adobe_analytics != string.Empty && this.page != string.Empty) {
            AdobeAnalytics.get_instance().LogScreen(this.page, tracking_id);
        }

        track_internal_google_analytics();
    }

    protected void track_internal_google_analytics() 
    {
        string briretro_analytics_id = "UA-XXXXXXXX-X";
        GoogleAnalytics.get_instance().LogScreen(this.get_class_name(), briretro_analytics_id, string.Empty, string.Empty, Core.get_instance().version_app);
    }

    public virtual bool is_true() {
        return false;
    }
}
