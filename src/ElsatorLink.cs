using UnityEngine;

/// <summary>
/// A marker that moves the viewer to its destination media (the next media by default), or home.
/// The offsets are the ElsatorBase3d fields that create reads; only the default differs.
/// </summary>
public class ElsatorLink : ElsatorBase3d {
    public bool use_label = true;

    bool home = false;

    public ElsatorLink() {
        this.offset_y_ratio = 50f;
    }

    /// <summary>
    /// The home link of a media: in front of the viewer, below the horizon.
    /// </summary>
    public static ElsatorLink add_home(ElsatorMedia media) {
        ElsatorLink link = new ElsatorLink();
        link._id = media._id + "_home";
        link.media = media;
        link.home = true;
        link.label = "Home";
        link.offset_x_ratio = 0f;
        link.offset_y_ratio = 20f;
        return link;
    }

    public override string get_class_name() {
        return "link";
    }

    public override void create(GameObject parent = null) {
        if (this.link_object != null) {
            return;
        }
        base.create(parent);
    }

    public override GameObject create_link(Vector3 position, GameObject parent) {
        return create_focus_link(position, parent, use_label);
    }

    protected override void on_next() {
        reset_filling();
        if (home) {
            Core.get_instance().to_home(true);
        } else if (destination != null) {
            destination.navigate();
        }
    }

    /// <summary>
    /// A link needs what its destination needs, as ElsatorEffect does.
    /// </summary>
    public override CacheFileRequest download_required(bool force = false) {
        if (destination != null) {
            return destination.download_required(force);
        }
        return base.download_required(force);
    }
}
