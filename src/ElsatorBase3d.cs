/*
 * Base for elements shown as markers on the panorama sphere. create places a button from the
 * percentage offsets, sets up the left and right eye visuals, and builds the purchase dialog,
 * download dialog and progress panel when they are needed. update is given the current time; it
 * drives the timed show, hide, auto-press and auto-close, and advances any download. A press
 * raises a selected event, tracks analytics, then runs the first of: purchase dialog, download
 * dialog, direct download or on_next. Subclasses supply create_link, on_next and on_press_close.
 */
using UnityEngine;
using UnityEngine.UI;
using NUImage;

public class ElsatorBase3d : ElsatorBase {
    /// <summary>
    /// Position in percent. create divides it by 100, so an x of 25 and a y of 50 give u 0.25 and v
    /// 0.5.
    /// </summary>
    public float offset_x_ratio = 0f;
    public float offset_y_ratio = 0f;
    public string marker_class = string.Empty;
    public string effect_show_start = "none";
    public string effect_show_end = "none";
    public string effect_play_start = "none";
    public string effect_play_end = "none";

    /// <summary>
    /// Marker scale in percent. Unfocused, localScale is size/100, so 80 gives 0.8; the collider
    /// radius is size/2, so 80 gives 40.
    /// </summary>
    public float size = 80f;
    /// <summary>
    /// Multiplier while focused: with size 80 and a gain of 1.5 the marker scales to 1.2.
    /// </summary>
    public float on_focus_size_gain = 1.0f;
    public float on_focus_image_size = 100f;

    public string label = string.Empty;
    public int label_size = 14;

    /// <summary>
    /// Each use_ flag turns its time on. The private started and ended flags make show_start,
    /// play_start and play_end fire once per create.
    /// </summary>
    public bool use_show_start = false;
    public float show_start = 0f;
    bool show_started = false;
    public bool use_show_end = false;
    public float show_end = 0f;
    public bool use_play_start = false;
    public float play_start = 0f;
    bool play_started = false;

    public bool use_play_end = false;
    public float play_end = 0f;
    bool play_ended = false;

    public float stereo_distance = 0.0f;
    public int label_font = 0;

    public bool purchase_required = false;
    public string purchase_price = string.Empty;
    public string purchase_currency = string.Empty;

    /// <summary>
    /// Branding level whose file create stores in icon_default; icon_update uses that file when
    /// icon is null.
    /// </summary>
    public int icon_default_branding_level_id = 123;

    protected ElsatorDialogDownload dialog;
    protected ElsatorProgress download;
    protected ElsatorDialogPurchase dialog_purchase;

    public ElsatorFile icon_default;

    protected GameObject link_object;
    protected GameObject link_object_right;

    /// <summary>
    /// While true, update skips all timed checks; reset_on_create clears it.
    /// </summary>
    protected bool should_create = false;
    /// <summary>
    /// Set by the focus button's delegates; it stays null until the button reports its focus data,
    /// and reset_filling does nothing while it is null.
    /// </summary>
    protected FocusData local_focus = null;
    bool should_preload = false;

    /// <summary>
    /// Once both are true, is_should_preload returns false whatever should_preload holds.
    /// </summary>
    protected bool preload_started = false;
    protected bool preload_completed = false;

    public ElsatorBase3d() {

    }

    public virtual bool dialog_purchase_required() {
        return this.purchase_required;
    }

    public void set_should_create() {        
        this.should_create = true;
    }

    public bool is_should_create() {
        return this.should_create;
    }

    /// <summary>
    /// Called on every create so that timed show, auto-press and auto-close can fire again when
    /// the hotspot is recreated.
    /// </summary>
    void reset_on_create() {
        this.should_create = false;
        this.show_started = false;
        this.play_started = false;
        this.play_ended = false;
    }

    /// <summary>
    /// With a stereoscopic active media in dual view, VR platforms hide the right-eye copies and
    /// other platforms put each canvas on its own eye layer. In mono media or single view the
    /// right-eye copies are hidden.
    /// </summary>
    void configure_left_right (GameObject link_object){
        HotspotHolder hotspot_holder = link_object.GetComponent<HotspotHolder> ();

        if (ElsatorMedia.active_media.is_stereoscopic() && Core.get_instance ().dual_view) {
            if (Core.get_instance ().vr_mode_enabled_platform ()) {
                hotspot_holder.right_icon.gameObject.SetActive (false);
                hotspot_holder.right_label.gameObject.SetActive (false);
                hotspot_holder.right_label_shadow.gameObject.SetActive (false);
                hotspot_holder.right_circle.gameObject.SetActive (false);
            } else {
                VRUtils.set_layer (hotspot_holder.canvas, VRUtils.left_eye_layer_id);
                VRUtils.set_layer (hotspot_holder.right_canvas, VRUtils.right_eye_layer_id);
            }
        } else {
            hotspot_holder.right_icon.gameObject.SetActive (false);
            hotspot_holder.right_label.gameObject.SetActive (false);
            hotspot_holder.right_label_shadow.gameObject.SetActive (false);
            hotspot_holder.right_circle.gameObject.SetActive (false);
        }

    }

    public virtual void create(GameObject parent = null ) {
        // Re-read on every create. A branding entry for this level must exist, because its file is
        // read directly.
        this.icon_default = ElsatorBranding.get (this.icon_default_branding_level_id).file;
        float u = offset_x_ratio / 100f;
        float v = offset_y_ratio / 100f;
        // The marker sits at radius 500; ElsatorProgress uses radius 400 with the same u and v.
        Vector3 position = ElravexUtils.uv_to_spherical(500f, u, v);

        this.link_object = this.create_link(position, parent);

        // Eye setup needs an active media; without one the right-eye copies keep the prefab's
        // state.
        if (ElsatorMedia.active_media != null) {
            configure_left_right (this.link_object);
        }

        // Runs after the link exists, so this button gets fresh timed events and update stops
        // skipping them.
        this.reset_on_create();

        // on_press and on_download call these objects directly, so the requirement checks there
        // must match the ones made here.
        if (this.dialog_purchase_required ()) {
            this.dialog_purchase = new ElsatorDialogPurchase(u, v, parent);
        }

        if (this.dialog_required()) {
            this.dialog = new ElsatorDialogDownload(u, v, parent);
        }

        if (this.download_required().required == true) {
            this.download = new ElsatorProgress(u, v, parent);
        }

        // With a timed start the marker begins hidden, and update shows it through on_show_start
        // once show_start has passed.
        if (use_show_start) {
            on_hide ();
        }

    }

    /// <summary>
    /// The base returns null; subclasses such as ElsatorAction return the focus button.
    /// </summary>
    public virtual GameObject create_link(Vector3 position, GameObject parent) {
        return null;
    }        

    /// <summary>
    /// The focus button of an action, link, hotspot or input. The radius delegates keep the
    /// collider at half the marker size, and each stores the focus data so on_press can reset the
    /// fill. Without use_label the label texts stay empty.
    /// </summary>
    protected GameObject create_focus_link(Vector3 position, GameObject parent, bool use_label) {
        // Branding level 105 is read as a float with 2.0 as its default. The press delegate
        // forwards to on_press, and the last two delegates swap scale and icon as focus comes and
        // goes.
        GameObject button = FocusButtonUtil.create_focus_button(
            position, delegate(GameObject target) {
                this.on_press();
            },
            ElsatorBranding.get_float(105, 2.0f), size, "Prefabs/FocusButtonElsatorLink", false,
            delegate(GameObject target, FocusData focus) {
                target.GetComponent<SphereCollider>().radius = size / 2;
                this.local_focus = focus;
            },
            delegate(GameObject target, FocusData focus) {
                target.GetComponent<SphereCollider>().radius = size / 2;
                this.local_focus = focus;
            },
            delegate(GameObject target, FocusData focus) {
                this.on_focus(target, focus);
            },
            delegate(GameObject target, FocusData focus) {
                this.on_focus_off(target, focus);
            },
            true, false);

        // Labels are filled first and cleared afterwards when unused, so font and size are still
        // applied.
        label_update(button);
        if (!use_label) {
            HotspotHolder holder = button.GetComponent<HotspotHolder>();
            holder.label.text = holder.label_shadow.text = holder.right_label.text = holder.right_label_shadow.text = string.Empty;
        }
        icon_update(button);
        apply_parent(parent, button, position);
        button.GetComponentInChildren<Button>().gameObject.SetInstance(this);
        return button;
    }

    public virtual void on_focus_button_pressed (GameObject go)
    {
        this.on_press ();
    }

    protected virtual void on_press ()
    {
        // The event name is the class name plus _selected, for example action_selected for
        // ElsatorAction.
        string class_name = this.get_class_name ();
            
        EventManager.get_instance ().execute (class_name + "_selected", new LoggingManager.LogData(class_name + "_selected", this));
        this.track_google_analytics ();

        // Only the first matching branch runs. Each of the first three resets the focus fill and
        // hides the marker, and on_cancel shows it again.
        if (this.dialog_purchase_required ()) {
            Debug.Log ("dialog_purchase_required: true");
            reset_filling ();
            on_hide ();
            dialog_purchase.open (on_purchase, on_cancel, purchase_price, purchase_currency);
        } else if (this.dialog_required ()) {
            Debug.Log ("dialog_required: true");
            reset_filling ();
            on_hide ();
            dialog.open (download_required (), on_download, on_cancel);

        } else if (this.download_required ().required == true) {
            Debug.Log ("download_required: true");
            reset_filling ();
            on_hide ();
            on_download ();
        } else {
            Debug.Log ("on_next: true");
            on_next ();
        }

    }

    protected virtual void on_press_close ()
    {

    }

    protected virtual void on_purchase() {
    }

    /// <summary>
    /// The progress panel calls on_next once every counted file finishes, or on_cancel if its No
    /// button is pressed.
    /// </summary>
    protected virtual void on_download() {
        download.open (download_required (), on_next, on_cancel);
    }

    protected virtual void on_next () {

    }

    /// <summary>
    /// Only files whose element is image are applied; any other file leaves both icons unchanged.
    /// Each eye icon gets icon_color and the image. Once loaded, each is resized to 80 * icon_size
    /// / 100, so an icon_size of 50 gives 40.
    /// </summary>
    protected void update_icon_object(GameObject go, ElsatorFile icon_file) {

        HotspotHolder hotspot_holder = go.GetComponent<HotspotHolder>();

        if ( icon_file.element == "image" ) {

            hotspot_holder.icon.enabled = true;
            hotspot_holder.icon.color = this.icon_color;

            hotspot_holder.right_icon.enabled = true;
            hotspot_holder.right_icon.color = this.icon_color;

            icon_file.assign_image(hotspot_holder.icon, true, 
                (raw_image) => {
                    if (raw_image != null) {
                        float max_size = 80f;
                        if (raw_image != null) {                            
                            raw_image.adjust_ratio (max_size * this.icon_size / 100);
                        }
                    }
                });

            icon_file.assign_image(hotspot_holder.right_icon, true, 
                (raw_image) => {
                    if (raw_image != null) {
                        float max_size = 80f;
                        if (raw_image != null) {                            
                            raw_image.adjust_ratio (max_size * this.icon_size / 100);
                        }
                    }
                });
        }

    }
    /// <summary>
    /// Both eyes' labels and shadows get the same font, text and size; only the two main labels get
    /// label_color.
    /// </summary>
    protected virtual void label_update(GameObject go) {
        HotspotHolder hotspot_holder = go.GetComponent<HotspotHolder>();

        hotspot_holder.label.font = FontManager.load(this.label_font);
        hotspot_holder.label_shadow.font = FontManager.load(this.label_font);

        hotspot_holder.right_label.font = FontManager.load(this.label_font);
        hotspot_holder.right_label_shadow.font = FontManager.load(this.label_font);

        hotspot_holder.label.text = this.label;
        hotspot_holder.label.color = this.label_color;
        hotspot_holder.label_shadow.text = this.label;

        hotspot_holder.right_label.text = this.label;
        hotspot_holder.right_label.color = this.label_color;
        hotspot_holder.right_label_shadow.text = this.label;

        // Scales by 1.25 / 0.8 = 1.5625 and truncates, so a label_size of 14 gives 21.875, which
        // becomes 21.
        int label_size = (int)(this.label_size * 1.25f / .8f);

        hotspot_holder.label.fontSize = label_size;
        hotspot_holder.label_shadow.fontSize = label_size;

        hotspot_holder.right_label.fontSize = label_size;
        hotspot_holder.right_label_shadow.fontSize = label_size;

    }

    /// <summary>
    /// Falls back to the icon_default file that create loaded from branding.
    /// </summary>
    protected virtual void icon_update(GameObject go) {

        if (icon != null) {
            update_icon_object (go, icon);
        } else {
            Debug.Log ("use default icon");
            update_icon_object (go, icon_default);
        }
    }

    protected virtual void on_focus(GameObject target, FocusData focus) {

        // The gain multiplies the unfocused scale: a gain of 1.0 with size 80 gives 0.8, the same
        // as unfocused.
        float f = this.on_focus_size_gain * (this.size / 100f);
        target.transform.localScale = new Vector3(f, f, f);
        if (this.on_focus_image != null) {
            update_icon_object(target, on_focus_image);
        }
    }

    protected virtual void on_focus_off(GameObject target, FocusData focus) {
        float f = this.size / 100f;
        target.transform.localScale = new Vector3(f, f, f);
        // The icon is restored only when focus swapped it; icon_update chooses icon or the
        // default.
        if (this.on_focus_image != null) {
            icon_update(target);
        }
    }

    protected void on_hide() {
        if (link_object != null) {
            link_object.SetActive (false);
        }
    }

    /// <summary>
    /// Re-shows the marker. It is used as the cancel callback for the dialogs and the progress
    /// panel, and as on_show_start.
    /// </summary>
    protected void on_cancel() {
        if (link_object != null) {
            link_object.SetActive(true);
        }
    }

    protected void reset_filling() {

        if (local_focus != null)
        {
            local_focus.reset_filling();
        }
    }

    /// <summary>
    /// Every call advances a running download, even before create. A current_time of 0 passes no
    /// timed check unless a time is negative.
    /// </summary>
    public virtual void update(int current_time = 0) {
        if (download != null) {        
            download.update ();
        }

        // Times are compared as whole units after truncation. show_start shows the hotspot once
        // per create, so a dialog that hid it keeps it hidden; show_end is checked on every frame
        // and keeps re-hiding it for as long as the time is past it.
        if (!should_create && link_object != null) {            
            if (this.use_show_start && show_started == false && current_time > (int)show_start) {
                show_started = true;
                this.on_show_start ();
            }


            if (this.use_show_end && current_time > (int)show_end) {
                this.on_show_end ();
            }

            // Auto-press happens only while the marker is visible. If the marker is hidden,
            // play_started stays false and the press happens once it is shown again.
            if (link_object.activeSelf && this.use_play_start && play_started == false && current_time > (int)play_start) {
                play_started = true;
                this.on_press ();
            }

            // on_press_close is empty here; subclasses decide what closing does.
            if (this.use_play_end && play_ended == false && current_time > (int)play_end) {
                play_ended = true;
                this.on_press_close ();
            }
        }
    }

    /// <summary>
    /// link_object is cleared so that a later create, such as ElsatorAction's, builds a new button.
    /// </summary>
    public virtual void destroy() {
        if(link_object != null) {
            GameObject.Destroy(link_object);
            link_object = null;
        }
        if(link_object_right != null)
        {
            GameObject.Destroy(link_object_right);
        }

        if (dialog != null) {
            dialog.destroy ();
        }

        if (download != null) {
            download.destroy();
        }
    }

    protected virtual void on_show_start() {
        this.on_cancel();
    }

    protected virtual void on_show_end(){
        this.on_hide();
    }       

    /// <summary>
    /// Without a parent hotspot the button goes under parent at position, or stays at the scene
    /// root if parent is null. With a parent hotspot, it is first placed relative to parent and
    /// then moved under the open hotspot's object. SetParent keeps the world position by default,
    /// so the placement computed from parent is kept. If that hotspot isn't open, the button is
    /// neither parented nor positioned.
    /// </summary>
    protected void apply_parent(GameObject parent, GameObject go, Vector3 position) {

        if (this.parent_hotspot == null) {
            if (parent != null) {
                go.transform.SetParent (parent.transform);
            }
            go.transform.localPosition = position;
        } else {
            if (this.parent_hotspot.opened != null) {
            if (parent != null) {
                go.transform.SetParent (parent.transform);
            }
            go.transform.localPosition = position;
            go.transform.SetParent (this.parent_hotspot.opened.transform);

            }
        }
    }

    public void set_should_preload() {        
        this.should_preload = true;
    }

    public bool is_should_preload() {
        if (preload_started && preload_completed) {
            return false;
        }

        return this.should_preload;
    }

    public virtual void do_preload() {

    }

    void reset_on_preload() {
        this.should_preload = false;
    }
}
