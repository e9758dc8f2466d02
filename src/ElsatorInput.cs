using System.Linq;
using UnityEngine;

/// <summary>
/// A marker the viewer presses to answer "yes": its press effect plays, the markers that depend on
/// it (relative_inputs) may appear, and it leads to its destination.
/// </summary>
public class ElsatorInput : ElsatorBase3d {
    public bool use_label = true;

    bool pressed = false;
    GameObject root_object;

    public ElsatorInput() {
        this.icon_default_branding_level_id = 124;
        this.offset_y_ratio = 50f;
    }

    public override string get_class_name() {
        return "input";
    }

    public override void create(GameObject parent = null) {
        if (this.link_object != null) {
            return;
        }
        root_object = parent;
        base.create(parent);
    }

    public override GameObject create_link(Vector3 position, GameObject parent) {
        return create_focus_link(position, parent, use_label);
    }

    protected override void on_press() {
        pressed = true;
        if (effect_press != null) {
            effect_press.apply();
        }
        base.on_press();
    }

    /// <summary>
    /// Dependants in the shown media appear at once; then the destination opens, if any.
    /// </summary>
    protected override void on_next() {
        reset_filling();
        foreach (ElsatorBase3d dependant in relative_inputs.Where(d => d is ElsatorLink || d is ElsatorHotspot || d is ElsatorAction || d is ElsatorInput)) {
            if (dependant.media != null && dependant.media == ElsatorMedia.active_media && dependant.parent_hotspot == null) {
                dependant.create(root_object);
            }
        }
        if (destination != null) {
            destination.navigate();
        }
    }

    public override bool is_true() {
        return pressed;
    }

    public override CacheFileRequest download_required(bool force = false) {
        if (destination != null) {
            return destination.download_required(force);
        }
        return base.download_required(force);
    }
}
