/*
 * Shows the feedback text that the send screen stored on Core in the object named
 * feedback_result_text.
 */
using UnityEngine;
using UnityEngine.UI;

public class elsator_feedback_completed : elsator_base
{
    public override void on_awake() {
        base.on_awake();
    }
    
    public override void on_start() {
        base.on_start();
        init();
    }
    
    void init() {
        init_text();
    }
    
    void init_text() {
        GameObject.Find ("feedback_result_text").GetComponent<Text>().text
        = Core.get_instance().active_feedback_text;
    }
}
