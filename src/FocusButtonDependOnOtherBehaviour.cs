/*
 * Extends the focus button so another FocusBehaviour can suspend it. While that behaviour's focus
 * flag is set, the button hides its two planes and its label and stops advancing its state
 * machine, so its filling and callbacks freeze. When the flag clears, the visuals return and state
 * updates resume in the same frame. With no focus_behaviour assigned it acts as a plain focus
 * button.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class FocusButtonDependOnOtherBehaviour : FocusButtonBehaviour {

    public FocusBehaviour focus_behaviour;
    private Text text;

    private bool renderable = true; //has renderer
    private List<GameObject> children = new List<GameObject>(); // children have renderer

    public override void init() {
    	base.init ();

        // The prefab must contain Receiver/Plane and GameObject/Plane children, each with a
        // Renderer that the toggles below switch.
        children.Add(this.gameObject.transform.Find("Receiver/Plane").gameObject);
        children.Add(this.gameObject.transform.Find("GameObject/Plane").gameObject);
        text = this.gameObject.GetComponentInChildren<Text>();
    }

	public override void update_state()
	{
        if (focus_behaviour != null)
        {
            if (focus_behaviour.focus)
            {
                during_focus();
            }
            else
            {
                un_focus();
                base.update_state();
            }
        }
        else
        {
            base.update_state();
        }
	}

    private void during_focus()
    {
        foreach (var child in children)
        {
            // Writes only when the value differs; un_focus does the same in reverse.
            if (child.GetComponent<Renderer>().enabled)
            {
                child.GetComponent<Renderer>().enabled = false;
            }
        }
                
        if (text != null && text.enabled)
        {
            text.enabled = false;
        }
    }

    private void un_focus()
    {
        foreach (var child in children)
        {
            if (!child.GetComponent<Renderer>().enabled)
            {
                child.GetComponent<Renderer>().enabled = true;
            }
        }

        if (text != null && !text.enabled)
        {
            text.enabled = true;
        }
    }
}
