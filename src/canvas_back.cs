/*
 * Back-button canvas. On start it shows or hides itself according to Core's enable_back_button;
 * its event and update hooks do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class canvas_back : canvas_base {
    
    public override void on_start()
    {
        base.on_start();

        init_events();
        init_ui();
    }

    void init_events()
    {
    }

    void init_ui()
    {
        gameObject.SetActive(Core.get_instance().enable_back_button);
    }

    public override void on_update()
    {
        base.on_update();

        update_ui();
    }

    void update_ui()
    {
    }   
}
