/*
 * Builds focus buttons from Resources prefabs at runtime. create_focus_button instantiates a
 * prefab carrying FocusButtonBehaviour and sets its fields before Unity calls Start, where init
 * copies them into FocusData. create_generic_button adds an icon, an optional thumbnail, a label
 * and an EventManager press event on top. It then links the button to Core's focus_behaviour when
 * there is one.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/*
	Util class to create a focus button controlled by FocusDataManager.
 */
public class FocusButtonUtil
{
	public static GameObject create_focus_button(Vector3 position, Action<GameObject> on_pressed_action, 
		float speed = 2f, float radius = 100f, string prefab = "Prefabs/FocusButtonCircle", bool debug = false, 
		Action<GameObject,FocusData> on_active_action = null,
		Action<GameObject,FocusData> on_inactive_action = null,
		Action<GameObject,FocusData> on_focus_action = null,
		Action<GameObject,FocusData> on_defocus_action = null,
		bool refocus = false, bool continuous = false) {

		GameObject obj = Resources.Load (prefab) as GameObject;
		GameObject go = GameObject.Instantiate(obj, position, Quaternion.identity);
		// Scale is radius/100 on every axis, so radius 50 gives 0.5; the same radius also goes to
		// the collider.
		go.transform.localScale = new Vector3 (radius/100.0f, radius/100.0f, radius/100.0f);
		FocusButtonBehaviour focus_button = go.GetComponent<FocusButtonBehaviour> ();
		// These assignments land before Start, so init sees them when it builds the FocusData.
		focus_button.speed = speed;
		focus_button.radius = radius;
		focus_button.on_pressed_action = on_pressed_action;
		focus_button.on_active_action = on_active_action;
		focus_button.on_inactive_action = on_inactive_action;
		focus_button.on_focus_action = on_focus_action;
		focus_button.on_defocus_action = on_defocus_action;
		focus_button.enable_debug = debug;
		focus_button.refocus = refocus;
		focus_button.continuous = continuous;

		return go;
	}

	public static GameObject create_generic_button(Vector3 position, float duration, float focus_size, 
		string icon_path, Vector3 icon_scale, 
		string eventname, string label, int font_size, 
		GameObject parent = null, 
		string local_thumbnail_path = "", object instance = null) {

		// duration becomes speed, the seconds to fill from empty, and focus_size becomes radius; a
		// press raises eventname with the button as target. refocus lets a pressed button return
		// to Decrease once the focus turns inactive, so it can fire again.
		var button = create_focus_button (position, 
			(target) => { 
            EventManager.get_instance().execute(eventname, target);
		}, duration, focus_size, "Prefabs/FocusButtonElsatorButton",
			debug: false,
			on_active_action: (target, focus) => {
			}, 
			on_inactive_action: (target, focus) => {
			},
			on_focus_action : null,
			on_defocus_action : null,
			refocus: true,
			continuous: false);

		if (parent != null) {
			button.transform.parent = parent.transform;
		}

		// The icon plane sits at GameObject/Plane in this prefab and gets its texture from
		// icon_path under Resources.
		GameObject icon = button.transform.Find ("GameObject").Find("Plane").gameObject;
		icon.transform.localScale = icon_scale;
		icon.GetComponent<Renderer> ().material.mainTexture = Resources.Load(icon_path) as Texture2D;

		// A non-empty local path also loads a thumbnail onto the same icon plane.
		if (local_thumbnail_path != string.Empty) {
			ElsatorSceneLevel.get_active().video_thumbnail_manager.load_thumbnail (local_thumbnail_path, icon);
		}

		Text label_text = button.GetComponentInChildren<Text>();
		if (label_text != null) {
			label_text.text = label;
			label_text.fontSize = font_size;
		}
			
		// apply_focus expects this prefab to carry FocusButtonDependOnOtherBehaviour.
		apply_focus (button);

		if (instance != null) {
			button.SetInstance<System.Object>(instance);
		}

		return button;
	}

	private static void apply_focus(GameObject button)
	{
        if (Core.get_instance().focus_behaviour != null)
        {
			FocusButtonDependOnOtherBehaviour depend_behaviour = button.GetComponent<FocusButtonDependOnOtherBehaviour>();
			depend_behaviour.focus_behaviour = Core.get_instance().focus_behaviour;
        }
	}
}
