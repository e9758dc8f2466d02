/*
 * Turns a GameObject into a button that fills while looked at. init adds a sphere or box collider,
 * wraps it in a FocusData whose callbacks route back to this component, and registers that
 * FocusData with the scene's FocusDataManager. The manager's Update marks the data hit and active.
 * LateUpdate, which Unity runs after every Update, then advances the FocusState machine and sends
 * OnFocus with the FocusData to the receiver object, so its visuals follow the filling. State
 * callbacks reach the public Action fields, SendMessage on the receiver, pointer enter and exit
 * events on this object and, for names starting with "on_", EventManager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FocusButtonBehaviour : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {

	public bool enable_debug;

	public GameObject receiver;

	/// <summary>
	/// Copied by value into FocusData in init, as are continuous and speed, so editing these fields
	/// after Start doesn't reach it.
	/// </summary>
	public bool refocus = false; //If new hit just re-execute on_focus_action. 
	public bool continuous = false; // Activate continuously without deactivation.

	public Action<GameObject> on_pressed_action;
	public Action<GameObject,FocusData> on_active_action;
	public Action<GameObject,FocusData> on_inactive_action;
	public Action<GameObject,FocusData> on_focus_action;
	public Action<GameObject,FocusData> on_defocus_action;

	private Collider final_collider;
	private SphereCollider sphere_collider;
	private BoxCollider box_collider;
	private FocusState state;
	private FocusData focus;

	/// <summary>
	/// Seconds for a full fill from empty, since filling grows by elapsed seconds divided by speed.
	/// </summary>
	public float speed = 2f;
	public float radius = 100f;
	public bool adjust_collider = false;
	public bool use_box_collider = false;
	/// <summary>
	/// Always true in this class, so init registers with the manager and update_state never calls
	/// focus.update.
	/// </summary>
	private bool use_focus_data_manager = true;
	private FocusDataManager focus_data_manager;

    // Start is called before the first frame update
    void Start()
    {
		init();
    }

    // Update is called once per frame
    void LateUpdate()
    {
		update_state();
		update_view();
    }

	void OnDrawGizmos()
	{
		if (enable_debug) {
	        Gizmos.color = Color.yellow;
		}
    }

	void OnGUI()
	{
		if (enable_debug) {
			GUILayout.Box("Focus: " + focus.debug_print());
			if (state != null) {
				GUILayout.Box("State: " + state.ToString());
			}
		}
	}

	/// <summary>
	/// Unregisters so the manager stops raycasting and pressing a destroyed button.
	/// </summary>
	void OnDestroy()
	{
		if (focus_data_manager != null) {
			focus_data_manager.focuses.Remove(focus);
		}
	}

	public virtual void init() {
		init_collider ();

		if (use_focus_data_manager) {
			update_focus_data_manager ();
		}
		// Maps FocusData events onto this class: filled goes to on_pressed, filling to on_active,
		// defilling to on_inactive, and focus and defocus to on_focus and on_defocus.
		focus = new FocusData(final_collider, () => on_pressed(), (f) => on_active(f), (f) => on_inactive(f), (f) => on_focus(f), (f) => on_defocus(f), speed, refocus, continuous); 
		// FocusStateIdle leaves as soon as the manager marks this focus active.
		state = new FocusStateIdle ();

		// With no object named FocusDataManager in the scene, nothing sets hit_by_ray on this
		// focus, so the button stays idle.
		if (use_focus_data_manager && focus_data_manager != null) {
			focus_data_manager.focuses.Add(focus);
		}
	}

	private void init_collider()
	{
		RectTransform rt = this.gameObject.GetComponent<RectTransform> ();

		if (use_box_collider) {
			box_collider = this.gameObject.AddComponent<BoxCollider>();
			if(rt != null)
			{
				// The box takes the UI rect's width and height with a depth of 1; without a
				// RectTransform it keeps the size AddComponent gave it.
				box_collider.size = new Vector3(rt.sizeDelta.x, rt.sizeDelta.y, 1);
			}
			final_collider = box_collider;
		} else {
			sphere_collider = this.gameObject.AddComponent<SphereCollider>();
			if (!adjust_collider) {
				sphere_collider.radius = radius;      
			} else {
				if(rt != null)
				{
					// Half the scaled width: width 200 at x scale 0.5 gives radius 50. Without a
					// RectTransform the inspector radius is kept.
					radius = rt.sizeDelta.x * rt.localScale.x * 0.5f;
				}
				sphere_collider.radius = radius;      
			}

			final_collider = sphere_collider;      
		}
	}

	private void update_focus_data_manager() {
		focus_data_manager = FocusDataManager.get_instance ();
	}

	public virtual void update_state()
	{
		// With the manager, it sets hit_by_ray and active each frame; without it, FocusData.update
		// does the raycast here.
		if (!use_focus_data_manager) {
			focus.update ();
		}
		if (state != null) {
        	// Each state returns its successor, possibly itself, and transitions fire the
        	// FocusData callbacks.
        	state = state.execute (focus);
		}
	}
	    
	private void update_view()
	{
		if (receiver != null) {
			// Sent every frame whatever the state, so receivers see the filling both as it rises
			// and as it falls.
			receiver.SendMessage ("OnFocus", focus, SendMessageOptions.DontRequireReceiver);
		}
	}

	private void on_pressed()
	{
		if (receiver != null) {
			receiver.SendMessage ("OnPressed", focus, SendMessageOptions.DontRequireReceiver);
		}
		if (on_pressed_action != null) {
			on_pressed_action (this.gameObject);
		}
		// A name such as on_play is used directly as the event name.
		if (gameObject.name.StartsWith ("on_")) {
			EventManager.get_instance ().execute (gameObject.name, gameObject);
		}
	}

	private void on_active(FocusData focus) {
		if (on_active_action != null) {
			on_active_action (this.gameObject, focus);
		}
	}

    private void on_inactive(FocusData focus)
    {
        if (on_inactive_action != null)
        {
            on_inactive_action(this.gameObject, focus);
        }
    }

    private void on_focus(FocusData focus)
	{
		if (on_focus_action != null) {
			on_focus_action (this.gameObject, focus);
		}

		// Pointer enter is raised on this object so its other pointer handlers react; skipped
		// while the manager has no pointer_data.
		if (FocusDataManager.get_instance ().pointer_data != null) {
			ExecuteEvents.Execute<IPointerEnterHandler> (gameObject, FocusDataManager.get_instance().pointer_data, ExecuteEvents.pointerEnterHandler);
		}

		// Focus raises the name plus "_focus", e.g. on_play_focus; defocus raises no such event.
		if (gameObject.name.StartsWith ("on_")) {
			EventManager.get_instance ().execute (gameObject.name + "_focus", gameObject);
		}
	}

	private void on_defocus(FocusData focus)
	{
		if (on_defocus_action != null) {
			on_defocus_action (this.gameObject, focus);
		}

		if (FocusDataManager.get_instance ().pointer_data != null) {
			ExecuteEvents.Execute<IPointerExitHandler> (gameObject, FocusDataManager.get_instance().pointer_data, ExecuteEvents.pointerExitHandler);
		}
	}

	public void OnPoint(BaseEventData data) {
	}

    public void OnPointerEnter(PointerEventData eventData) {
	}

	public void OnPointerExit(PointerEventData eventData) {
	}
}
