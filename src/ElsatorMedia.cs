using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using RenderHeads.Media.AVProVideo;

/// <summary>
/// A scene of the tour: one 360 image or video with the markers placed in it. The fields carry the
/// ElsatorMediaReader names so the bundle parse fills them.
/// </summary>
public class ElsatorMedia : ElsatorBase {
    public static ElsatorMedia active_media = null;

    public string user = string.Empty;
    public string project = string.Empty;
    public string element = "image";
    public int order = 0;

    public bool streaming = false;

    public bool use_label = true;
    public string label = string.Empty;
    public string vrtype = string.Empty;
    public string geometry = "default";
    public string panoramic = "360";

    public bool music_loop = true;
    public float music_volume = 1.0f;

    public bool enable_next = true;
    public string folder = string.Empty;
    public string transition = "none";
    public Color fill_back_color = Color.black;

    // Screen orientation in degrees and the per-eye V shift of the screen UVs.
    public float yaw = 0f;
    public float pitch = 0f;
    public float roll = 0f;
    public float right_yaw = 0f;
    public float right_pitch = 0f;
    public float right_roll = 0f;
    public float left_v_offset = 0f;
    public float right_v_offset = 0f;

    public List<ElsatorFile> renditions = new List<ElsatorFile>();

    public ElsatorBranding template_branding;
    public ElsatorTemplateLevel template_level;

    // The spatial audio file whose decoder is alive; only one plays at a time.
    static ElsatorFile spatial_playing = null;
    // The link of add_auto_link belongs to no bundle list, so Core does not clear it.
    static ElsatorLink auto_link = null;

    GameObject root_object;
    List<ElsatorBase3d> markers = new List<ElsatorBase3d>();
    ElsatorSubtitle subtitle;
    int scene_started_at = 0;
    int last_spatial_sync = 0;
    bool video_ready = false;

    public ElsatorMedia() {
    }

    /// <summary>
    /// The first media of the folder that launched the viewer, else the first media in order.
    /// </summary>
    public static ElsatorMedia get_first() {
        List<ElsatorMedia> medias = DataManager.get_instance().medias;
        if (medias == null) {
            return null;
        }
        ElsatorMedia first = null;
        if (ElsatorFolder.active_folder != null) {
            first = medias.FirstOrDefault(m => m.folder == ElsatorFolder.active_folder._id);
        }
        return first ?? medias.FirstOrDefault();
    }

    public static void start(ElsatorMedia m) {
        if (m == null) {
            Debug.Log("ElsatorMedia.start: no media");
            return;
        }
        active_media = m;
        m.start_viewer();
    }

    public static bool is_first_scene_shown() {
        return active_media != null && active_media == get_first();
    }

    /// <summary>
    /// A remote change_scene instruction arrives on a task thread; the switch runs on the main
    /// thread. An unknown id is ignored.
    /// </summary>
    public static void navigate_remotely(string media_id) {
        parse_base.run_on_main_thread(() => {
            ElsatorMedia media = DataManager.get_instance().medias.FirstOrDefault(m => m._id == media_id);
            if (media != null) {
                media.navigate();
            } else {
                Debug.Log("navigate_remotely: no media " + media_id);
            }
        });
    }

    /// <summary>
    /// Completes the head-tracking log of the old scene, makes this media active and opens the
    /// viewer, or rebuilds the running one.
    /// </summary>
    public void navigate() {
        Log.logging_complete();
        active_media = this;
        if (Application.loadedLevelName == "elsator_cinema" && elsator_cinema.active != null) {
            elsator_cinema.active.apply();
        } else {
            Router.get_instance().navigate("elsator_cinema");
        }
    }

    public void start_viewer() {
        EventManager.get_instance().execute("start_viewer", new LoggingManager.LogData("start_viewer", this));
        navigate();
    }

    /// <summary>
    /// The following media in order, or null after the last one.
    /// </summary>
    public ElsatorMedia get_next() {
        List<ElsatorMedia> medias = DataManager.get_instance().medias;
        int index = medias.IndexOf(this) + 1;
        return index < medias.Count ? medias[index] : null;
    }

    /// <summary>
    /// At the end of a "videoend" video: goes on to the next media when enable_next is set,
    /// otherwise shows a link to it straight ahead.
    /// </summary>
    public void add_auto_link() {
        ElsatorMedia next = get_next();
        if (next == null) {
            return;
        }
        if (enable_next) {
            next.navigate();
            return;
        }
        ElsatorLink link = new ElsatorLink();
        link._id = _id + "_auto";
        link.media = this;
        link.destination = next;
        link.label = next.label;
        link.create(root_object);
        markers.Add(link);
        auto_link = link;
    }

    /// <summary>
    /// Builds the scene content under root: the top-level markers of this media (those inside a
    /// hotspot appear when it opens, those tied to an input once it is pressed), re-armed
    /// questions, the subtitle, music and spatial audio.
    /// </summary>
    public void init(GameObject root_object) {
        this.root_object = root_object;
        scene_started_at = TimeUtils.now_in_milliseconds();
        video_ready = false;
        if (auto_link != null) {
            auto_link.destroy();
            auto_link = null;
        }

        DataManager data = DataManager.get_instance();
        markers = new List<ElsatorBase3d>();
        markers.AddRange(data.links.Where(m => m.media == this).Cast<ElsatorBase3d>());
        markers.AddRange(data.hotspots.Where(m => m.media == this).Cast<ElsatorBase3d>());
        markers.AddRange(data.actions.Where(m => m.media == this).Cast<ElsatorBase3d>());
        markers.AddRange(data.inputs.Where(m => m.media == this).Cast<ElsatorBase3d>());
        markers.RemoveAll(m => m.parent_hotspot != null || (m.relative_input != null && !m.relative_input.is_true()));
        foreach (ElsatorBase3d marker in markers) {
            marker.create(root_object);
        }

        foreach (ElsatorQuestion question in data.questions.Where(q => q.media == this)) {
            question.set_should_ask(true);
        }

        init_subtitle();
        init_music();
        init_spatial_audio();
    }

    void init_subtitle() {
        subtitle = null;
        Core.get_instance().subtitle_text = string.Empty;
        if (subtitle_file == null) {
            return;
        }
        subtitle_file.assign_text((contents) => {
            if (active_media != this || contents == null) {
                return;
            }
            try {
                subtitle = new ElsatorSubtitle(contents);
            } catch (System.Exception e) {
                // ElsatorSubtitle throws when the text holds no complete block.
                Debug.Log("subtitle not parsed: " + e.Message);
            }
        });
    }

    void init_music() {
        // elsator_base.stop_music finds the player by this name.
        GameObject old_music = GameObject.Find("music");
        if (old_music != null) {
            GameObject.Destroy(old_music);
        }
        if (music == null) {
            return;
        }
        GameObject music_object = new GameObject("music");
        AudioSource source = music_object.AddComponent<AudioSource>();
        source.loop = music_loop;
        source.volume = music_volume;
        music.assign_audio(source);
    }

    void init_spatial_audio() {
        if (spatial_playing != null) {
            spatial_playing.destroy_spatial_audio();
            spatial_playing = null;
        }
        if (spatial_audio == null) {
            return;
        }
        // A video scene waits for its first frame before the decoder plays.
        spatial_audio.assign_spatial_audio(element == "video");
        spatial_playing = spatial_audio;
        last_spatial_sync = 0;

        elsator_cinema cinema = elsator_cinema.active;
        if (cinema != null && cinema.head_object != null && cinema.head_object.GetComponent<TBE.SpatialAudioListener>() == null) {
            TBE.SpatialAudioListener listener = cinema.head_object.AddComponent<TBE.SpatialAudioListener>();
            listener.root = cinema.spatial_audio_root_object;
        }
    }

    /// <summary>
    /// A sphere behind the screen painted with fill_back_color, seen wherever the media does not
    /// cover the view (180 media, transparent images).
    /// </summary>
    public void init_fill(GameObject root_touch_object) {
        Transform old_fill = root_touch_object.transform.Find("fill_back");
        if (old_fill != null) {
            GameObject.Destroy(old_fill.gameObject);
        }
        GameObject model = Resources.Load("Models/screens/sphere") as GameObject;
        GameObject fill = GameObject.Instantiate(model);
        fill.name = "fill_back";
        fill.transform.SetParent(root_touch_object.transform);
        fill.transform.localPosition = Vector3.zero;
        fill.transform.localScale = new Vector3(6500f, 6500f, 6500f);
        foreach (Renderer renderer in fill.GetComponentsInChildren<Renderer>()) {
            renderer.material = Resources.Load("Materials/unlit") as Material;
            renderer.material.mainTexture = null;
            renderer.material.color = fill_back_color;
        }
    }

    public void on_update(elsator_cinema cinema) {
        int current_time = cinema.get_current_time();
        foreach (ElsatorBase3d marker in markers.ToList()) {
            marker.update(current_time);
        }

        if (subtitle != null) {
            Core.get_instance().subtitle_text = subtitle.get_active_subtitle(current_time);
        }

        // The decoder follows the video clock, resynced once a second.
        if (spatial_audio != null && element == "video" && video_ready && Mathf.Abs(current_time - last_spatial_sync) >= 1000) {
            last_spatial_sync = current_time;
            spatial_audio.sync_spatial_audio(current_time);
        }
    }

    /// <summary>
    /// A looping video restarted: markers are rebuilt so their timed show, hide and press fire
    /// again, and the subtitle and spatial audio go back to the start.
    /// </summary>
    public void on_loop() {
        // The viewer's loop handlers zero its clock; it counts again from the restart.
        elsator_cinema.active.start_current_time();
        foreach (ElsatorBase3d marker in markers.ToList()) {
            marker.destroy();
            marker.create(root_object);
        }
        if (subtitle != null) {
            subtitle.sync_time(0);
        }
        if (spatial_audio != null) {
            last_spatial_sync = 0;
            spatial_audio.sync_spatial_audio(0);
        }
    }

    /// <summary>
    /// A question of this media at that timing still to be asked; it is asked once per visit.
    /// </summary>
    public ElsatorQuestion get_next_question(string timing) {
        ElsatorQuestion question = DataManager.get_instance().questions.FirstOrDefault(q => q.media == this && q.timing == timing && q.should_ask);
        if (question != null) {
            question.set_should_ask(false);
        }
        return question;
    }

    /// <summary>
    /// vrtype names the layout exactly (a VRType member); without one, geometry "cube" gives cube
    /// faces and a panoramic of 180 a half sphere.
    /// </summary>
    public VRUtils.VRType get_vr_type() {
        if (!string.IsNullOrEmpty(vrtype) && System.Enum.IsDefined(typeof(VRUtils.VRType), vrtype)) {
            return VRUtils.get_vr_mode_from_string(vrtype);
        }
        if (geometry == "cube" || geometry == "cubic") {
            return VRUtils.VRType.SphericalCube;
        }
        if (panoramic != null && panoramic.Contains("180")) {
            return VRUtils.VRType.Single180;
        }
        return VRUtils.VRType.Spherical;
    }

    public bool is_stereoscopic() {
        switch (get_vr_type()) {
            case VRUtils.VRType.LeftRight:
            case VRUtils.VRType.TopBottom:
            case VRUtils.VRType.LeftRight180:
            case VRUtils.VRType.TopBottom180:
            case VRUtils.VRType.LeftRightSpherial:
            case VRUtils.VRType.TopBottomSpherial:
            case VRUtils.VRType.SphericalFacebookDual:
            case VRUtils.VRType.cubic_3d_sbs:
            case VRUtils.VRType.cubic_3d_stack:
            case VRUtils.VRType.fisheye_dual:
                return true;
        }
        return false;
    }

    /// <summary>
    /// Cube-face images: each face of the screen model shows the rendition of the same name.
    /// </summary>
    public bool is_cubic() {
        VRUtils.VRType type = get_vr_type();
        return element == "image" && (type == VRUtils.VRType.SphericalCube || type == VRUtils.VRType.cubic_3d_sbs || type == VRUtils.VRType.cubic_3d_stack);
    }

    /// <summary>
    /// Plays the file, or its first video rendition when the file itself is no video. The player
    /// loops by hand so the cinema's transition decides at the end.
    /// </summary>
    public void assign_video(GameObject screen, System.Action<GameObject> on_player) {
        ElsatorFile source = file;
        if (source == null || source.element != "video") {
            source = renditions.FirstOrDefault(r => r.element == "video") ?? file;
        }
        if (source == null) {
            Debug.Log("assign_video: no file for " + _id);
            return;
        }
        video_ready = false;
        source.assign_video(screen, (go) => {
            MediaPlayer player = go.GetComponent<MediaPlayer>();
            if (player != null) {
                player.Events.AddListener((m, event_type, err) => {
                    if (event_type == MediaPlayerEvent.EventType.Started || event_type == MediaPlayerEvent.EventType.FirstFrameReady) {
                        if (!video_ready && spatial_audio != null) {
                            spatial_audio.play_spatial_audio_ready();
                        }
                        video_ready = true;
                    }
                });
            } else {
                video_ready = true;
            }
            if (on_player != null) {
                on_player(go);
            }
        }, true, true, false, source.resolution_video, false);
    }

    /// <summary>
    /// A video until it starts; a streamed image until its file is in the cache.
    /// </summary>
    public bool is_not_ready() {
        if (element == "video") {
            return !video_ready;
        }
        return file != null && file.streaming && !Core.get_instance().cache_file_manager.is_ready(file.get_urls(false));
    }

    public int get_elapsed_time() {
        if (scene_started_at == 0) {
            return 0;
        }
        return TimeUtils.elapsed_in_milliseconds(scene_started_at);
    }

    /// <summary>
    /// The cinema's playback clock (ms) while this video is shown, else 0.
    /// </summary>
    public float get_video_time() {
        if (element != "video" || active_media != this || elsator_cinema.active == null) {
            return 0f;
        }
        return elsator_cinema.active.get_current_time();
    }

    /// <summary>
    /// The file and every rendition (cube faces, video renditions).
    /// </summary>
    public override CacheFileRequest download_required(bool force = false) {
        CacheFileRequest request = new CacheFileRequest();
        request.merge(file, true, force);
        foreach (ElsatorFile rendition in renditions) {
            request.merge(rendition, true, force);
        }
        return request;
    }
}
