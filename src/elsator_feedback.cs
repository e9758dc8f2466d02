/*
 * Collects a feedback message and hands it off. On the on_feedback_send event, non-empty text is
 * stored on Core and a loading icon replaces the send button. The message is saved to Parse when
 * an installation exists, and a timestamp is taken. on_update then navigates to the completion
 * screen once more than 1000 ms have passed, without waiting for the save.
 */
using UnityEngine;
using UnityEngine.UI;
using Parse;

public class elsator_feedback : elsator_base
{
    GameObject loading_icon;
    GameObject on_feedback_send_button;
    
    bool send_clicked;
    int send_clicked_time;

    public override void on_awake() {
        base.on_awake();
    }
    
    public override void on_start() {
        base.on_start();
        init();
    }
    
    public override void on_update() {
        base.on_update();
        
        if (send_clicked && TimeUtils.elapsed_in_milliseconds(send_clicked_time) > 1000) {
            next();
        }
    }
    
    void init() {
        init_events();
        init_game_objects();
    }
    
    void init_events() {
        EventManager.get_instance().add_callback("on_feedback_send", on_feedback_send);
    }
    
    /// <summary>
    /// Requires objects named loading and on_feedback_send in the scene; the loading icon starts
    /// hidden.
    /// </summary>
    void init_game_objects() {
        loading_icon = GameObject.Find("loading");
        on_feedback_send_button = GameObject.Find("on_feedback_send");
        
        loading_icon.SetActive(false);
    }

    public void on_feedback_send(object data) {
        Core.get_instance().active_feedback_text = GameObject.Find ("feedback_text").GetComponent<Text> ().text;
        
        // Empty text leaves the screen unchanged and sends nothing.
        if (Core.get_instance().active_feedback_text != string.Empty) {
            loading_icon.SetActive(true);
            on_feedback_send_button.SetActive(false);
            
            if (ParseInstallation.CurrentInstallation != null) {
                save_to_parse(Core.get_instance().active_feedback_text);
            }
            
            send_clicked = true;
            send_clicked_time = TimeUtils.now_in_milliseconds();
        }
    }
    
    void next() {
        Router.get_instance().navigate("elsator_feedback_completed");
    }
    
    void save_to_parse(string message) {
        Parse.ParseObject parse_obj = new Parse.ParseObject("Feedback");
        parse_obj["message"] = message;
        parse_obj["installation"] = ParseInstallation.CurrentInstallation;
        parse_obj["fixed"] = false;
        
        // The save runs in the background, and its completion only writes a log line.
        parse_obj.SaveAsync().ContinueWith(t => {
            Debug.Log("saved");
        });
    }
}
