/*
 * Drives the playback scene for the active media item. Each apply() clears the previous scene,
 * builds a left and optionally a right screen mesh under the yaw, pitch and roll transforms, and
 * puts an image or video on them. It then runs the begin question check, heatmap logging and the
 * scene_shown event. Each frame on_update lets the media update itself, samples the head's
 * horizontal heading for later camera resets, reports gaze altitude and azimuth to VisionManager
 * and polls zip extraction. Overlay canvases are kept by name in canvas_instances; while a
 * world-space one is shown on a geometric-stereo setup, stereo rendering is switched off, and it
 * is restored when the canvas is removed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

public class elsator_cinema : elsator_base {
    /// <summary>
    /// Set to this instance in on_start, before base.on_start and apply run.
    /// </summary>
    public static elsator_cinema active = null;
    
    bool is_editor_mode;
    
    /// <summary>
    /// Holds the touch-look rotation: clear() zeroes it, camera resets on VR platforms rotate it by
    /// the stored head heading, and update_vision cancels it out of the head rotation.
    /// </summary>
    public GameObject root_touch_object;
    public GameObject root_object;
    /// <summary>
    /// Parent of the screen meshes; together with yaw_object and pitch_object it takes the
    /// per-media yaw, pitch and roll set in prepare_screens.
    /// </summary>
    public GameObject roll_object;
    public GameObject pitch_object;
    public GameObject yaw_object;
    public ElravexHead head_component;
    
    MediaPlayerCtrl control;
    
    ElsatorMedia media;
    
    /// <summary>
    /// Instantiated screen meshes; screen_right stays null unless the media is stereoscopic, dual
    /// view is on and the dual shader is not in use.
    /// </summary>
    GameObject screen_left;
    GameObject screen_right;
    
    GameObject right_yaw;
    GameObject right_pitch;
    GameObject right_roll;
    
    /// <summary>
    /// The VR type the current screens were built for; prepare_screens rebuilds the screens when
    /// the active media's type differs.
    /// </summary>
    VRUtils.VRType vr_type = VRUtils.VRType.Spherical;
    
    /// <summary>
    /// When false, prepare_camera leaves the head direction untouched; read from branding in
    /// on_start, with a default of true.
    /// </summary>
    bool require_reset = true;
    
    public RenderHeads.Media.AVProVideo.MediaPlayer active_media_player = null;
    
    /// <summary>
    /// Yaw-only rotation of the head, refreshed every frame by update_reset_head and applied to
    /// root_touch_object when a scene is played.
    /// </summary>
    Quaternion reset_head_rotation = Quaternion.identity;
    
    /// <summary>
    /// Set only by add_link_to_first_media; in editor mode on_update feeds it the current time each
    /// frame.
    /// </summary>
    ElsatorLink editor_link = null;
    
    /// <summary>
    /// Maps a canvas name to its root object. For world-space canvases that root is the wrapping
    /// parent, so destroying the entry removes the whole canvas.
    /// </summary>
    Dictionary<string, GameObject> canvas_instances = new Dictionary<string, GameObject>();
    
    public override void on_awake() {
        base.on_awake();
    }

    /// <summary>
    /// Events are registered and the reset flag is read before apply(), so the first scene's
    /// prepare_camera already uses the flag.
    /// </summary>
    public override void on_start() {
        init_events();
        
        require_reset = ElsatorBranding.get_bool(branding.keys.resetCameraOnTap, true);

        active = this;
        
        base.on_start();
        
        apply();
    }
    
    public override void on_target_frame_rate() {
        Application.targetFrameRate = 60;
    }

    /// <summary>
    /// The media updates first, then the editor-only bundle and link updates run; the head heading
    /// is sampled before vision and zip polling.
    /// </summary>
    public override void on_update() {
        if (ElsatorMedia.active_media != null) {
            ElsatorMedia.active_media.on_update(this);
        }
        
        if (Core.get_instance().is_editor_mode()) {
            ElsatorBundle.on_update();
            if (editor_link != null) {
                editor_link.update(get_current_time());
            }
        }
        
        update_reset_head();
        
        update_vision();
        
        update_zip();
        
        base.on_update();
    }
    
    public override void on_destroy() {
        base.on_destroy();
    }
    
    /// <summary>
    /// clear() must run before play() so that old screens, canvases and rotations are gone. play()
    /// builds the new screens before question_check, which may add a canvas that hides the right
    /// screen.
    /// </summary>
    public void apply() {
        clear();
        
        // apply shader
        StereoManager.get_instance().init();
        
        play();
        
        question_check("begin");
        
        log_start();
        
        EventManager.get_instance().execute("scene_shown",
            new LoggingManager.LogData("scene_shown", ElsatorMedia.active_media));
        
        // In the editor the QR code object is shown when no media is loaded and destroyed once
        // media exists; on_qrcode_changed hides it again after a valid code.
        if (Core.get_instance().is_editor_mode()) {
            Debug.Log("ElsatorMedia.active_media " + ElsatorMedia.active_media);
            if (ElsatorMedia.active_media == null) {
                if (qrcode_object != null) {
                    qrcode_object.SetActive(true);
                }
            } else {
                if (qrcode_object != null) {
                    Destroy(qrcode_object);
                    qrcode_object = null;
                }
            }
        }
    }
    
    /// <summary>
    /// Returns the scene to a blank state by resetting timers, the scene level, links and hotspots,
    /// screens, AVPro players, all touch and orientation rotations and every tracked canvas.
    /// root_touch_object must carry an ElravexTouchLookRoot, or the reset call throws.
    /// </summary>
    public void clear() {
        reset_current_time();
        
        ElsatorSceneLevel.get_active().destroy();
        
        Core.get_instance().reset_link_and_hotspot();
        Core.get_instance().init_hotspot();
        
        destroy_screens();
        
        AVProVideoManager.get_instance().clear();
        
        active_media_player = null;
        
        root_touch_object.transform.localRotation = Quaternion.identity;
        ElravexTouchLookRoot touch_look_target = root_touch_object.GetComponent<ElravexTouchLookRoot>();
        touch_look_target.reset();
        
        root_object.transform.localRotation = Quaternion.identity;
        
        yaw_object.transform.localRotation = Quaternion.identity;
        pitch_object.transform.localRotation = Quaternion.identity;
        roll_object.transform.localRotation = Quaternion.identity;
        
        clear_canvas();
    }
    
    // reset head rotation when scene changed
    void update_reset_head() {
        if (head_object != null) {
            reset_head_rotation = get_y_quaternion();
        }
    }
    
    /// <summary>
    /// Projects the head's forward vector onto the horizontal plane, so the result keeps only yaw.
    /// For example, a head looking 30 degrees down toward +X yields a 90 degree rotation about Y.
    /// Looking straight up or down makes the projected vector zero.
    /// </summary>
    Quaternion get_y_quaternion() {
        Vector3 forward = head_object.transform.rotation * Vector3.forward;
        return Quaternion.LookRotation(new Vector3(forward.x, 0, forward.z));
    }
    
    /// <summary>
    /// Cancels the touch-look rotation out of the head rotation, takes the resulting forward
    /// direction and converts it to altitude and azimuth in degrees for VisionManager.
    /// </summary>
    void update_vision() {
        if (head_object == null) {
            return;
        }
        
        Quaternion touch_look_rotation = root_touch_object.transform.localRotation;
        Quaternion head_rotation = head_object.transform.rotation;
        Quaternion combined_rotation = head_rotation * Quaternion.Inverse(touch_look_rotation);
        Vector3 direction = combined_rotation * Vector3.forward;
        
        Quaternion head_horizontal = Quaternion.LookRotation(new Vector3(direction.x, 0f, direction.z));
        
        // calculate vision of user
        float vision_altitude = Mathf.Asin(direction.y) * Mathf.Rad2Deg;
        // eulerAngles.y lies in [0, 360), so the azimuth runs from 90 (facing +Z, yaw 0) through 0
        // (facing +X, yaw 90) down to just above -270.
        float vision_azimuth = 90f - head_horizontal.eulerAngles.y;
        
        VisionManager.get_instance().update(
            ElsatorMedia.active_media,
            vision_altitude,
            vision_azimuth);
        
        LoggingManager.get_instance().update();
    }
    
    /// <summary>
    /// Applies the stored head heading on top of root_touch_object's current world rotation;
    /// without a head object it does nothing.
    /// </summary>
    void reset_head_by_rotate_root() {
        if (head_object != null) {
            root_touch_object.transform.rotation *= reset_head_rotation;
        }
    }
    
    /// <summary>
    /// Screens must exist before assign() puts content on them. The scene level, media init and
    /// canvases follow, and the camera reset runs even when no media is active.
    /// </summary>
    void play() {
        prepare_screens();
        
        Debug.Log("play()");

        if (ElsatorMedia.active_media != null) {
            assign();
            
            ElsatorSceneLevel.get_active().apply(root_object);
            
            ElsatorMedia.active_media.init(root_object);
            ElsatorMedia.active_media.init_fill(root_touch_object);
            
            init_canvas();
        }
        
        prepare_camera();
    }
    
    // reset head direction
    void prepare_camera() {
        // Vive, Daydream, Google VR and Gear VR turn the touch root by the stored heading; every
        // other platform goes through cardboard_reset.
        if (require_reset) {
            if (Core.get_instance().is_vive() || Core.get_instance().is_daydream() || Core.get_instance().is_googlevr()) {
                reset_head_by_rotate_root();
            }
            else if (Core.get_instance().is_gearvr()) {
                reset_head_by_rotate_root();
            }
            else {
                cardboard_reset();
            }
        }
    }
    
    /// <summary>
    /// Depth-first, with the parent before its children, over the object and all of its
    /// descendants.
    /// </summary>
    void apply_recursively(GameObject this_object, System.Action<GameObject> applier) {
        applier(this_object);
        foreach (Transform child in this_object.transform) {
            apply_recursively(child.gameObject, applier);
        }
    }

    /// <summary>
    /// Stereo is on only when the media is stereoscopic and dual view is enabled; with no media the
    /// current setting is left unchanged.
    /// </summary>
    public void apply_stereo_shader() {
        if (ElsatorMedia.active_media == null) {
            return;
        }
        
        bool dual = ElsatorMedia.active_media.is_stereoscopic() && Core.get_instance().dual_view;
        StereoManager.get_instance().set_stereo(dual);
    }
    
    // apply black screen to camera layer
    public void apply_black_screens() {
        apply_stereo_shader();
        
        // For stereoscopic media each object under the left screen gets the left-eye layer. Its
        // renderer gets a material chosen by platform and VR type, then the black texture, which
        // stays until assign() sets real content.
        if (screen_left != null) {
            apply_recursively(screen_left, delegate(GameObject go) {
                if (ElsatorMedia.active_media.is_stereoscopic()) {
                    go.layer = VRUtils.left_eye_layer_id;
                }
                Renderer renderer = go.GetComponent<Renderer>();
                if (renderer != null) {
                    // For top-bottom media with the dual shader, Daydream and Vive pick their own
                    // materials. On any other platform in this branch the renderer keeps its
                    // existing material, and only the texture is replaced.
                    if (Core.get_instance().use_shader_dual() &&
                        ElsatorMedia.active_media != null &&
                        ElsatorMedia.active_media.get_vr_type() == VRUtils.VRType.TopBottomSpherial) {
                        if (Core.get_instance().is_daydream()) {
                            renderer.material = Resources.Load("Materials/VideoDemoStereoShader") as Material; 
                        }
                        if (Core.get_instance().is_vive()) {
                            // On Vive, still images use the same shader as Daydream, while videos
                            // use ViveStereoShader.
                            if (ElsatorMedia.active_media.element == "image") {
                                renderer.material = Resources.Load("Materials/VideoDemoStereoShader") as Material;
                            } else {
                                renderer.material = Resources.Load("Materials/ViveStereoShader") as Material; 
                            }
                        }
                    }
                    else if (ElsatorMedia.active_media.get_vr_type() == VRUtils.VRType.fisheye_dual) {
                        renderer.material = Resources.Load("Materials/fisheye_dual") as Material;
                    } else {
                        renderer.material = Resources.Load("Materials/unlit") as Material;
                    }
                    
                    renderer.material.mainTexture = Resources.Load("Textures/black") as Texture2D;
                }
            });
        }
        
        if (screen_right != null) {
            // Mirrors the left-screen pass with the right-eye layer and right-eye materials; on
            // Vive both images and videos use ViveStereoShader here.
            apply_recursively(screen_right, delegate(GameObject go) {
                if (ElsatorMedia.active_media.is_stereoscopic()) {
                    go.layer = VRUtils.right_eye_layer_id;
                }
                Renderer renderer = go.GetComponent<Renderer>();
                if (renderer != null) {
                    if (Core.get_instance().use_shader_dual() &&
                        ElsatorMedia.active_media != null &&
                        ElsatorMedia.active_media.get_vr_type() == VRUtils.VRType.TopBottomSpherial) {
                        if (Core.get_instance().is_daydream()) {
                            renderer.material = Resources.Load("Materials/RightEyeUnlit") as Material; 
                        }
                        if (Core.get_instance().is_vive()) {
                            renderer.material = Resources.Load("Materials/ViveStereoShader") as Material; 
                        }
                    }
                    else if (ElsatorMedia.active_media.get_vr_type() == VRUtils.VRType.fisheye_dual) {
                        renderer.material = Resources.Load("Materials/fisheye_dual") as Material;
                    } else {
                        renderer.material = Resources.Load("Materials/unlit") as Material;
                    }
                    
                    renderer.material.mainTexture = Resources.Load("Textures/black") as Texture2D;
                }
            });
        }
    }
    
    /// <summary>
    /// The screens are rebuilt when none exist, when the media's VR type differs from the one they
    /// were built for, or always on Vive. Otherwise the existing meshes are reused and only their
    /// orientation is refreshed.
    /// </summary>
    void prepare_screens() {
        if (ElsatorMedia.active_media != null && 
            (screen_left == null || vr_type != ElsatorMedia.active_media.get_vr_type() || Core.get_instance().is_vive())) {
            destroy_screens();
            
            if (ElsatorMedia.active_media != null) {
                vr_type = ElsatorMedia.active_media.get_vr_type();
            } else {
                vr_type = VRUtils.VRType.Spherical;
            }
            
            // Both eye prefabs are loaded, but the right one is instantiated only for stereoscopic
            // media with dual view on and the dual shader off; otherwise only screen_left exists.
            GameObject left = VRUtils.load_screen_object(vr_type, VRUtils.VREye.Left);
            GameObject right = VRUtils.load_screen_object(vr_type, VRUtils.VREye.Right);
            
            screen_left = Instantiate(left);
            
            offset_mesh(screen_left, ElsatorMedia.active_media.left_v_offset);
            
            screen_left.transform.parent = roll_object.transform;
            
            if (ElsatorMedia.active_media.is_stereoscopic() && !Core.get_instance().use_shader_dual()) {
                if (Core.get_instance().dual_view) {
                    screen_right = Instantiate(right);
                    
                    Debug.Log("###ElsatorMedia.active_media.right_v_offset: " + ElsatorMedia.active_media.right_v_offset);
                    
                    offset_mesh(screen_right, ElsatorMedia.active_media.right_v_offset);
                    
                    screen_right.transform.parent = roll_object.transform;
                }
            }
            
            apply_black_screens();
            
            // Set after parenting: the world pose is reset to the origin with no rotation, and the
            // mesh is scaled by 6000 on every axis.
            screen_left.transform.rotation = Quaternion.identity;
            screen_left.transform.position = Vector3.zero;
            screen_left.transform.localScale = new Vector3(6000f, 6000f, 6000f);
            
            if (screen_right != null) {
                screen_right.transform.rotation = Quaternion.identity;
                screen_right.transform.position = Vector3.zero;
                screen_right.transform.localScale = new Vector3 (6000f, 6000f, 6000f);
            }
        }
        
        // Media yaw and pitch are negated and turn about Y and Z, and roll turns about X. For
        // example, a yaw of 90 gives yaw_object a local rotation of -90 degrees about Y.
        if (ElsatorMedia.active_media != null) {
            yaw_object.transform.localRotation = Quaternion.Euler(0f, -ElsatorMedia.active_media.yaw, 0f);
            pitch_object.transform.localRotation = Quaternion.Euler(0f, 0f, -ElsatorMedia.active_media.pitch);
            roll_object.transform.localRotation = Quaternion.Euler(ElsatorMedia.active_media.roll, 0f, 0f);
            
            if (right_yaw != null) {
                right_yaw.transform.localRotation = Quaternion.Euler(0f, -ElsatorMedia.active_media.right_yaw, 0f);
                right_pitch.transform.localRotation = Quaternion.Euler(0f, 0f, -ElsatorMedia.active_media.right_pitch);
                right_roll.transform.localRotation = Quaternion.Euler(ElsatorMedia.active_media.right_roll, 0f, 0f);
            }
        }
    }
    
    /// <summary>
    /// Shifts every UV's v coordinate by the offset; for example, 0.5 moves (0.2, 0.25) to (0.2,
    /// 0.75). An offset of zero returns early and leaves the mesh untouched. Reading
    /// MeshFilter.mesh gives this object its own mesh instance, so the prefab's shared mesh is not
    /// altered.
    /// </summary>
    void offset_mesh(GameObject mesh_object, float offset) {
        if (offset == 0f) {
            return;
        }
        
        MeshFilter mf = mesh_object.GetComponent<MeshFilter>();
        Vector2[] uvs = mf.mesh.uv;
        for(int i = 0; i < uvs.Length; i++)
        {
            uvs[i] = new Vector2(uvs[i].x, uvs[i].y + offset);
        }
        mf.mesh.uv = uvs;
    }
    
    /// <summary>
    /// The case is chosen by the media element; any other element value assigns nothing and starts
    /// no clock.
    /// </summary>
    void assign() {
        Debug.Log("cinema.assign()");
        
        switch (ElsatorMedia.active_media.element) {
            case "image":
                // Images are ready at once, so the current-time clock starts here; for videos it
                // starts inside the assign_video callback.
                start_current_time();
                if (!ElsatorMedia.active_media.is_cubic()) {
                    if (ElsatorMedia.active_media.file != null) {
                        ElsatorMedia.active_media.file.assign_image(screen_left, false, null, ElsatorBranding.get_bool(branding.keys.forceVirtualReality, false));
                        if (screen_right != null) {
                            ElsatorMedia.active_media.file.assign_image(screen_right, false, null, ElsatorBranding.get_bool(branding.keys.forceVirtualReality, false));
                        }
                    }
                } else {
                    // Cubic images are split across child meshes. Each object whose name equals a
                    // rendition_id gets that rendition, and objects without a match keep the black
                    // texture.
                    apply_recursively(screen_left, delegate(GameObject go){
                        ElsatorFile rendition_file = ElsatorMedia.active_media.renditions.FirstOrDefault(r => r.rendition_id == go.name);
                        if (rendition_file != null) {
                            
                            rendition_file.assign_image(go, true, null, true);
                        }
                    });
                    if (screen_right != null) {
                        apply_recursively(screen_right, delegate(GameObject go){
                            ElsatorFile rendition_file = ElsatorMedia.active_media.renditions.FirstOrDefault(r => r.rendition_id == go.name);
                            if (rendition_file != null) {
                                
                                rendition_file.assign_image(go, true, null, true);
                            }
                        });
                    }
                } 
                break;
                
            case "video":
                // The callback receives the object carrying the player and hooks the loop handler
                // for whichever player component is present.
                ElsatorMedia.active_media.assign_video(screen_left, go => {
                    MediaPlayerCtrl control = go.GetComponent<MediaPlayerCtrl>();
                    if (control != null) {
                        control.on_loop = on_loop;
                    }
                    
                    // for AvPro
                    active_media_player = go.GetComponent<RenderHeads.Media.AVProVideo.MediaPlayer>();
                    if (active_media_player != null) {
                        active_media_player.on_loop = on_loop_avpro;
                    }
                    
                    // stereo video but use same video file for left and right eyes
                    // just assign same material for right eye
                    if (screen_right != null) {
                        Material m = go.GetComponent<Renderer>().material;
                        screen_right.GetComponent<Renderer>().material = m;
                    }
                    
                    start_current_time();
                });
                break;
        }
    }
    
    /// <summary>
    /// The fields are nulled so that prepare_screens sees no left screen and rebuilds.
    /// </summary>
    void destroy_screens() {
        if (screen_left != null) {
            Destroy(screen_left);
            screen_left = null;
        }
        if (screen_right != null) {
            Destroy(screen_right);
            screen_right = null;
        }
    }
    
    /// <summary>
    /// Called when a MediaPlayerCtrl video loops. For videoend it stops and adds the auto link. For
    /// stop it stops and detaches this handler, so later loops are not reported. For any other
    /// transition it restarts logging and the clock and lets the media react.
    /// </summary>
    void on_loop(MediaPlayerCtrl control) {
        if (ElsatorMedia.active_media.transition == "videoend") {
            control.Stop();
            ElsatorMedia.active_media.add_auto_link();
        } else if (ElsatorMedia.active_media.transition == "stop") {
            control.Stop();
            control.on_loop = null;
        } else {
            log_start();
            reset_current_time();
            
            ElsatorMedia.active_media.on_loop();
        }
    }
    
    /// <summary>
    /// The AVPro counterpart of on_loop. Here videoend detaches the handler, while any other
    /// transition rewinds and plays the video explicitly before restarting logging and the clock.
    /// </summary>
    void on_loop_avpro(RenderHeads.Media.AVProVideo.MediaPlayer media_player) {
        if (ElsatorMedia.active_media.transition == "videoend") {
            media_player.Stop();
            media_player.on_loop = null;
            ElsatorMedia.active_media.add_auto_link();
        } else if (ElsatorMedia.active_media.transition == "stop") {
            media_player.Stop();
        } else {
            media_player.Rewind(false);
            media_player.Play();
            
            log_start();
            reset_current_time();
            
            ElsatorMedia.active_media.on_loop();
        }
    }
    
    /// <summary>
    /// Heatmap logging starts only when media is active, heatmapping is enabled in branding
    /// (default off) and the platform is not Vive. Gear VR logs from the OVR manager object when it
    /// is active and passes no head component; other platforms use cardboard_head and
    /// head_component.
    /// </summary>
    public void log_start() {
        if (ElsatorMedia.active_media == null) {
            return;
        }
        
        if (ElsatorBranding.get_bool(branding.keys.enableHeatmapCollection, false) == false) {
            Debug.Log("heatmap is disabled");
            return;
        }
        
        if (Core.get_instance().is_vive()) {
            return;
        }
        
        if (Core.get_instance().is_gearvr()) {
            if (ovr_manager != null && ovr_manager.gameObject != null && ovr_manager.gameObject.activeSelf == true) {
                Log.logging_start(roll_object, ovr_manager.gameObject, null, ElsatorMedia.active_media);
            }
        } else {
            Log.logging_start(roll_object, cardboard_head, head_component, ElsatorMedia.active_media);
        }
    }
    
    /// <summary>
    /// Accepts only codes with exactly three colon-separated parts: for "a:b:c", "a" and "b" go to
    /// set_credential and "c" to the bundle update. Null codes, codes without a colon, and codes
    /// with any other number of parts are ignored, and the QR object stays visible.
    /// </summary>
    public void on_qrcode_changed(string qrcode) {
        Debug.Log("on_qrcode_changed");
        
        if (qrcode != null && qrcode.Contains(":")) {
            List<string> qr_parts = qrcode.Split(':').ToList();
            if (qr_parts.Count == 3) {
                if (qrcode_object != null) {
                    qrcode_object.SetActive(false);
                }
                
                ApiManager.get_instance().set_credential(qr_parts[0], qr_parts[1]);
                ElsatorBundle.update_with_latest_online_bundle(qr_parts[2]);
            }
        }
    }
    
    /// <summary>
    /// Places an editor link at offset ratios 75 and 50 on root_object, pointing to the first
    /// media, and keeps it for the per-frame editor update.
    /// </summary>
    public void add_link_to_first_media() {
        ElsatorLink link = new ElsatorLink();
        link.offset_x_ratio = 75f;
        link.offset_y_ratio = 50f;
        link.destination = ElsatorMedia.get_first();
        link.create(root_object);
        editor_link = link;
    }
    
    /// <summary>
    /// Outside VR the video control canvas is shown in screen space at once. In VR it stays hidden
    /// until the on_click_none callback toggles a world-space copy.
    /// </summary>
    public void init_canvas() {
        if (ElsatorMedia.active_media == null) {
            return;
        }
        
        if (ElsatorMedia.active_media.element == "video" &&
            ElsatorBranding.get_bool(branding.keys.enableVideoControlCanvas, false)) {
            
            if (!Core.get_instance().is_vr()) {
                add_canvas("canvas_video_control", false);
                Core.get_instance().on_click_none_callback = null;
            } else {
                Core.get_instance().on_click_none_callback = () => {
                    toggle_canvas_video_control();
                };
            }
        }
        
        // If a zip extraction has already started, a progress canvas is added, in world space when
        // in VR; update_zip removes it once extraction completes.
        if (VideoManager.get_instance().extract_zip_started) {
            add_canvas("canvas_progress", Core.get_instance().is_vr());
        }

        if (ElsatorMedia.active_media.template_level != null) {
            Debug.Log("ElsatorMedia.active_media.template_level =" + ElsatorMedia.active_media.template_level.canvas_name);

            // Template canvases are always world-space, so add_canvas can apply the
            // template_local_scale branding to them.
            add_canvas(ElsatorMedia.active_media.template_level.canvas_name, true);
                }
            }

    /// <summary>
    /// True only for stereoscopic media with dual view on, on a platform without VR mode enabled.
    /// </summary>
    public bool is_geometric_stereo() {
        if (ElsatorMedia.active_media == null) {
            return false;
        }
        
        bool dual = ElsatorMedia.active_media.is_stereoscopic() && Core.get_instance().dual_view;
        if (dual && !Core.get_instance().vr_mode_enabled_platform()) {
            return true;
        }
        
        return false;
    }
    
    /// <summary>
    /// Any canvas with the same name is removed first, so each name maps to at most one instance.
    /// </summary>
    public void add_canvas(string canvas_name, bool worldspace = false) {
        remove_canvas(canvas_name);
        
        GameObject go = Resources.Load("Prefabs/canvas/" + canvas_name) as GameObject;
        
        GameObject canvas = Instantiate(go);
        
        if (worldspace)
        {
            // World-space canvases are wrapped in a new parent at the world origin. The canvas
            // sits 300 units along the parent's forward axis at scale 0.5, multiplied by
            // template_local_scale when it is set; a value of 2, for example, gives 1.0.
            GameObject canvas_parent = new GameObject(canvas_name + "_parent");
            
            Canvas canvas_canvas = canvas.GetComponent<Canvas>();
            canvas_canvas.renderMode = RenderMode.WorldSpace;
           
            canvas.transform.SetParent(canvas_parent.transform);
            canvas.transform.localPosition = new Vector3(0f, 0f, 300f);
            canvas.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
            
            ElsatorBranding local_scale = null;
            if (ElsatorMedia.active_media.template_level != null) {
                local_scale = ElsatorMedia.active_media.template_level.get_branding_by_tag("template_local_scale");
            }
            if (local_scale != null) {
                // The branding text must parse as a float (a dot decimal) or this throws.
                canvas.transform.localScale *= float.Parse(local_scale.text, System.Globalization.CultureInfo.InvariantCulture);
            }
            
            // With geometric stereo the stereo shader is turned off, the left screen's root object
            // moves to the default layer and the right screen is hidden; remove_canvas undoes
            // this.
            if (is_geometric_stereo()) {
                StereoManager.get_instance().set_stereo(false);
                
                if (screen_left != null && screen_right != null) {
                    screen_left.layer = 0;
                    screen_right.SetActive(false);
                }
            }
            
            // Turning the parent to the head's current yaw places the canvas in the horizontal
            // direction the user is facing.
            canvas_parent.transform.rotation = get_y_quaternion();
            canvas_instances[canvas_name] = canvas_parent;
        } else {
            canvas_instances[canvas_name] = canvas;
        }
    }
    
    /// <summary>
    /// Presence in canvas_instances decides the action, so repeated calls alternate between adding
    /// the world-space canvas and removing it.
    /// </summary>
    void toggle_canvas_video_control() {
        if (!canvas_instances.ContainsKey("canvas_video_control")) {
            add_canvas("canvas_video_control", true);
        } else {
            remove_canvas("canvas_video_control");
        }
    }
    
    void remove_canvas(string canvas_name) {
        // Does nothing when no canvas of that name exists; otherwise the stereo layers and the
        // right screen are restored before it is destroyed.
        if (!canvas_instances.ContainsKey(canvas_name)) {
            return;
        }
        if (is_geometric_stereo()) {
            if (screen_left != null && screen_right != null) {
                screen_left.layer = VRUtils.left_eye_layer_id;
                screen_right.SetActive(true);
                screen_right.layer = VRUtils.right_eye_layer_id;
            }
        }
        
        // Restores the stereo shader state that add_canvas may have switched off.
        apply_stereo_shader();
        
        if (canvas_instances.ContainsKey(canvas_name)) {
            Destroy(canvas_instances[canvas_name]);
            canvas_instances.Remove(canvas_name);
        }
    }
    
    /// <summary>
    /// Destroys every tracked canvas, then swaps in a new dictionary instead of removing entries
    /// during enumeration.
    /// </summary>
    public void clear_canvas() {
        foreach (KeyValuePair<string, GameObject> entry in canvas_instances) {
            Destroy(entry.Value);
        }
        canvas_instances = new Dictionary<string, GameObject>();
    }
    
    public void on_incident_occurred(object Data) {
        if (ElsatorBranding.get_bool(branding.keys.showTrackalyzeRemindOverlay, true)) {
        }
    }

    #region events
    /// <summary>
    /// Routes the on_incident_occurred event to the handler of the same name.
    /// </summary>
    void init_events() {
        EventManager.get_instance().add_callback("on_incident_occurred", 
            (d) => on_incident_occurred(d));
    }
    #endregion
    
    // Question
    public void question_check(string timing) {
        // Any previous question canvas is removed first, even when no media is active.
        remove_canvas("canvas_question");
        
        if (ElsatorMedia.active_media == null) {
            return;
        }
        
        // A question found for this timing is published through ElsatorQuestion.active_question
        // before its canvas is added, in world space when in VR; when none is found,
        // active_question is cleared.
        ElsatorQuestion available_question = ElsatorMedia.active_media.get_next_question(timing);
        if (available_question != null) {
            Debug.Log("Question is NOT null");
            ElsatorQuestion.active_question = available_question;
            add_canvas("canvas_question", Core.get_instance().is_vr());
        } else {
            Debug.Log("Question is null");
            ElsatorQuestion.active_question = null;
        }
    }
    
    /// <summary>
    /// Extraction advances every frame. After completion the removal call repeats each frame, but
    /// it does nothing once the canvas is no longer tracked.
    /// </summary>
    void update_zip() {
        VideoManager.get_instance().extract_zip_update();
        if (VideoManager.get_instance().extract_zip_completed) {
            remove_canvas("canvas_progress");
        }
    }
}
