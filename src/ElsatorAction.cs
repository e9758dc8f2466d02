/*
 * A hotspot that dials a phone number or opens a web page when pressed, then runs the base press
 * flow. It is drawn as a labelled focus button and is built only once while that button exists.
 */
using UnityEngine;
using UnityEngine.EventSystems; 
using UnityEngine.UI;

public class ElsatorAction : ElsatorBase3d {
    public float offset_x = 0;
    public float offset_y = 0;
    public float offset_x_view = 0;
    public float offset_y_view = 0;
    public bool icon_streaming = false;
    public string icon_thumbnail_path = string.Empty;
    public string icon_contents_path = string.Empty;
    public string title = string.Empty;
    public string method = "phonecall"; //phonecall,webopen
    public string type = "link";
    public string phone_number = string.Empty;
    public string url = string.Empty;

    /// <summary>
    /// The fallback icon comes from branding level 125, and an offset_y_ratio of 50 gives create a
    /// v of 0.5.
    /// </summary>
    public ElsatorAction()
    {
        this.icon_default_branding_level_id = 125;
        this.offset_y_ratio = 50f;
    }

    public override string get_class_name ()
    {
        return "action";
    }

    public override void create (GameObject parent = null)
    {
        // While the button exists, a second create does nothing; destroy clears link_object so the
        // next create rebuilds it.
        if (this.link_object != null) {
            return;
        }

        base.create (parent);        
    }
            
    public override GameObject create_link (Vector3 position, GameObject parent)
    {
        return create_focus_link (position, parent, true);
    }

       

    void apply_focus(GameObject button) {
        if(Core.get_instance().focus_behaviour != null) {            
            FocusButtonDependOnOtherBehaviour behaviour = button.GetComponent<FocusButtonDependOnOtherBehaviour>();
            behaviour.focus_behaviour = Core.get_instance().focus_behaviour;
        }
    }
        
    protected override void on_press ()
    {
        if (local_focus != null) {
            local_focus.reset_filling ();
        }

        if (this.method == "phonecall") {
            Application.OpenURL("tel://" + phone_number);
        } else if (this.method == "webopen") {
            Application.OpenURL(url);
        }

        base.on_press ();
    }
}
