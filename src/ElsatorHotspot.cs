using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A marker that opens a content panel (text, image or video, audio) at its place; its child
/// markers live inside the open panel. Pressed again, or at play_end, it closes.
/// </summary>
public class ElsatorHotspot : ElsatorBase3d {
    public bool use_label = false;
    public bool use_text = false;
    public string text = string.Empty;
    public int text_size = 12;
    public int text_font = 0;
    public bool stick = false;
    public string layout = "default";
    public float image_size = 100f;

    /// <summary>
    /// The open content panel (Prefabs/HotspotPanel), null while closed.
    /// </summary>
    public GameObject opened = null;

    GameObject root_object;

    public ElsatorHotspot() {
        this.icon_default_branding_level_id = 122;
    }

    public override string get_class_name() {
        return "hotspot";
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

    protected override void on_next() {
        reset_filling();
        if (opened != null) {
            close();
        } else {
            open();
        }
    }

    protected override void on_press_close() {
        close();
    }

    IEnumerable<ElsatorBase3d> child_markers() {
        return children.Where(c => c is ElsatorLink || c is ElsatorHotspot || c is ElsatorAction || c is ElsatorInput).Cast<ElsatorBase3d>();
    }

    /// <summary>
    /// The panel goes at the marker's place on a sphere of radius 400, facing the viewer. Its
    /// Hotspot*Behaviour children get this hotspot and show what fits their layout; the shared
    /// Core state drives HotspotBehaviour. Other open hotspots close, except the ones holding this.
    /// </summary>
    void open() {
        foreach (ElsatorHotspot other in DataManager.get_instance().hotspots) {
            if (other != this && other.opened != null && !is_inside(other)) {
                other.close();
            }
        }

        GameObject prefab = Resources.Load("Prefabs/HotspotPanel") as GameObject;
        Vector3 position = ElravexUtils.uv_to_spherical(400f, offset_x_ratio / 100f, offset_y_ratio / 100f);
        opened = GameObject.Instantiate(prefab, position, Quaternion.identity);
        if (root_object != null) {
            opened.transform.SetParent(root_object.transform);
        }
        opened.transform.localPosition = position;
        if (Camera.main != null) {
            opened.transform.LookAt(Camera.main.transform.position);
        }

        if (use_text) {
            foreach (HotspotTextBehaviour behaviour in opened.GetComponentsInChildren<HotspotTextBehaviour>()) {
                behaviour.hotspot = this;
            }
        }
        foreach (HotspotRawimageBehaviour behaviour in opened.GetComponentsInChildren<HotspotRawimageBehaviour>()) {
            behaviour.hotspot = this;
        }
        foreach (HotspotVideoBehaviour behaviour in opened.GetComponentsInChildren<HotspotVideoBehaviour>()) {
            behaviour.hotspot = this;
        }

        Core core = Core.get_instance();
        core.hotspot_visibility = 1f;
        core.hotspot_text = use_text ? text : string.Empty;
        core.hotspot_image = image != null ? image.hash : string.Empty;
        core.hotspot_audio = audio != null ? audio.hash : string.Empty;

        if (audio != null && core.audio_commentary) {
            audio.assign_audio(opened.AddComponent<AudioSource>());
        }
        if (image != null && image.element == "video") {
            EventManager.get_instance().execute("hotspot_video_play", new LoggingManager.LogData("hotspot_video_play", this));
        }

        foreach (ElsatorBase3d child in child_markers()) {
            child.create(root_object);
        }
    }

    bool is_inside(ElsatorHotspot hotspot) {
        for (ElsatorHotspot p = parent_hotspot; p != null; p = p.parent_hotspot) {
            if (p == hotspot) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Removes the panel (its audio and child markers with it) and hides the shared hotspot state;
    /// below zero also stops HotspotBehaviour audio.
    /// </summary>
    public void close() {
        if (opened == null) {
            return;
        }
        foreach (ElsatorBase3d child in child_markers()) {
            child.destroy();
        }
        GameObject.Destroy(opened);
        opened = null;

        Core core = Core.get_instance();
        core.hotspot_visibility = -1f;
        core.hotspot_text = string.Empty;
        core.hotspot_image = string.Empty;
        core.hotspot_audio = string.Empty;
    }

    /// <summary>
    /// The panel video reached its end (it loops).
    /// </summary>
    public void on_video_loop() {
        EventManager.get_instance().execute("hotspot_video_ended", new LoggingManager.LogData("hotspot_video_ended", this));
    }

    public override void update(int current_time = 0) {
        base.update(current_time);
        if (opened != null) {
            foreach (ElsatorBase3d child in child_markers().ToList()) {
                child.update(current_time);
            }
        }
    }

    public override void destroy() {
        close();
        base.destroy();
    }

    /// <summary>
    /// The panel image or video, the audio and the icon.
    /// </summary>
    public override CacheFileRequest download_required(bool force = false) {
        CacheFileRequest request = new CacheFileRequest();
        request.merge(image, true, force);
        request.merge(audio, true, force);
        request.merge(icon, true, force);
        return request;
    }
}
