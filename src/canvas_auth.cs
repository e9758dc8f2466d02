/*
 * Numeric keypad screen. On start it registers one event callback per key plus one for completion,
 * then builds eleven buttons from a prefab: ten digits and a delete key. A key event carries the
 * button GameObject, whose name holds the key index, so the names set in init_inputs must match
 * what on_input parses. Finishing sends the typed digits as the end-user id and moves on to the
 * next branding.
 */
using UnityEngine;
using UnityEngine.UI;

public class canvas_auth : canvas_base {

	Text input_text;
	Text placeholder_text;

	// Use this for initialization
	public override void on_start () {

		base.on_start ();
        
		init_events ();
		init_ui ();
	}

	void init_events () {

		EventManager.get_instance().add_callback("on_input_done", (object d)=>{
			on_input_done ();
		});

		// Indexes 0 to 9 are digits and 10 is delete, matching the eleven buttons built in
		// init_inputs.
		for (int i = 0; i < 11; i++) {
			EventManager.get_instance ().add_callback ("on_input_" + i, (object d) => {
			
				this.on_input(d);

			});
		}
    }

	void on_input(object data){

		GameObject go = data as GameObject;
		// A button named "on_input_7" yields 7 here.
		string name = go.name.Replace ("on_input_", string.Empty);
		int value = int.Parse (name);
		this.input (value);

    }


	void on_input_done () {
        LoggingManager.get_instance().update_enduser_id(input_text.text);
        ElsatorBranding.on_next_branding ();
	}

	void input(int value){
		// Index 10 drops the last character and does nothing when the text is empty; any other
		// value is appended as its digit text.
		if (value == 10) {
			// ITEM_REMOVE
			if (input_text.text.Length > 0)
				this.input_text.text = input_text.text.Substring (0, input_text.text.Length - 1);
		} else {
			this.input_text.text += value.ToString ();
		}
    }
	
	void init_ui () {

		this.input_text = gameObject.find_from_children ("input_text").GetComponent<Text>();
		this.input_text.text = string.Empty;
		this.placeholder_text = gameObject.find_from_children ("placeholder_text").GetComponent<Text>();
		this.placeholder_text.text = ElsatorBranding.get_text (257, true);
		init_inputs ();
	}

	public override void on_update () {
		base.on_update ();

		update_ui ();
	}

	void update_ui () {
		// Runs on every update, so the placeholder shows exactly while nothing has been typed.
		if (this.input_text.text == string.Empty) {
			this.placeholder_text.enabled = true;
		} else {
			this.placeholder_text.enabled = false;
		}	
	}

	void init_inputs()
	{
		GameObject go = Resources.Load("Prefabs/canvas_element/on_input") as GameObject;

		float start_x = 50;
		float width = 50;

		for (int i = 0, count = 11; i < count; i++)
		{
            var image_go = Instantiate(go, gameObject.transform);
			var rect = image_go.GetComponent<RectTransform>();
			// Each button sits 50 units further right of the prefab position per index, so the
			// delete key is 500 units over.
			rect.localPosition += new Vector3(width * i, 0, 0);
            image_go.name = "on_input_"+i;
            string t = i.ToString();
            if(i == 10)
                t = "<";

            var all_texts = image_go.GetComponentsInChildren<Text>();
            foreach(var text in all_texts)
                text.text = t;
		}
	} 
}
