/*
 * A scene-wide hub, found by object name. Each frame it decides which registered FocusData objects
 * are under a pointer, updates their active flags, and feeds the highest filling to loading
 * indicators. Gaze rays, skipped on Daydream, mark hits as fillable. Controller rays mark them
 * non-fillable, so those complete only through a button press. input reads the platform's click
 * buttons; on_press completes every active focus, or reports a click on nothing to Core.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

// By centered ray, control highlight state, and clicked event of multiple FocusState objects. 
public class FocusDataManager : MonoBehaviour {
	public List<FocusData> focuses = new List<FocusData> ();
	public List<GameObject> loadings = new List<GameObject> ();

	public ElsatorPointerGazeBehaviour gaze_behaviour;
	public ElsatorPointerControllerBehaviour controller_behaviour;

	public PointerEventData pointer_data;
	public BaseEventData base_event_data;

	public static FocusDataManager get_instance() {
		// Searches by name on every call and returns null when no object named FocusDataManager
		// exists or it lacks this component.
		FocusDataManager focus_data_manager = null;

		GameObject focus_data_manager_go = GameObject.Find ("FocusDataManager");
		if (focus_data_manager_go != null) {
			focus_data_manager = focus_data_manager_go.GetComponent<FocusDataManager> ();
		}
		return focus_data_manager;
	}

	void Update () {
		process ();
	}

	public void process() {
		// raycast runs first, so a click in the same frame acts on freshly updated active flags.
		raycast ();
		input ();
    }

	private void input() {
		if (Core.get_instance ().is_daydream ()) {
			if (GvrController.ClickButtonDown) {
					Debug.Log ("==> Daydream clicked");
					on_press ();
			}
		} else	if (Core.get_instance ().is_gearvr ()) { 
			if (OVRInput.GetDown(OVRInput.RawButton.A, OVRInput.Controller.Active) || 
				OVRInput.GetDown(OVRInput.Button.PrimaryIndexTrigger, OVRInput.Controller.Active) || 
				OVRInput.GetDown(OVRInput.Button.PrimaryTouchpad, OVRInput.Controller.Active)) {
				Debug.Log("==> GearVR clicked");
				on_press();
			}
		}
	}

	//Execute callback action of active focus 
	public void on_press()
	{
        Debug.Log("FocusDataManager: on_press");
		bool is_event_executed = false;
		foreach (FocusData focus in focuses) {			 
			if (focus.on_press_for_active ()) {
				is_event_executed = true;
			}
		}
		// Core hears of a click only when no focus was active.
		if (!is_event_executed) {
			Core.get_instance ().on_click_none (null);
		}
	}

	//update hit focuses & focus active.
	private void raycast () {
		// hit_by_ray is cleared first, so a focus stays hit only if a ray reaches it this frame.
		foreach (FocusData focus in focuses) {
			focus.hit_by_ray = false;
		}

		if (!Core.get_instance ().is_daydream ()) {
			Ray ray = get_ray (gaze_behaviour.target ());
			RaycastHit[] hits = Physics.RaycastAll (ray);

			foreach (RaycastHit hit in hits)
			{ 
				apply_hit (hit.collider, true);
			}
		}
		// Controller hits come after gaze hits, so a collider hit by both ends the frame
		// non-fillable; fillable is not reset between frames.
		if (controller_behaviour.target () != null) {       
			Ray ray = get_ray_in_camera_space (controller_behaviour.target ());

			RaycastHit[] hits = Physics.RaycastAll (ray);

			foreach (RaycastHit hit in hits)
			{ 
				apply_hit (hit.collider, false);
			}
		}


		foreach (FocusData focus in focuses) {			 
			// Runs after all hits are applied, so a focus hit by either ray counts as hit.
			focus.update_active ();
		}

		// Highest filling across all focuses, or 0 when none are registered.
		float filling = get_most_filled ();
		foreach (GameObject loading in loadings) {       
			loading.SendMessage ("OnFocus", filling, SendMessageOptions.DontRequireReceiver);
		}
	}

	private void apply_hit(Collider collider, bool fillable = true) {
		foreach (FocusData focus in focuses) {
			if (focus.collider == collider) {
				focus.hit_by_ray = true;
				focus.fillable = fillable;
			}
		}
	}

	private float get_most_filled() {
		FocusData filled = focuses.OrderByDescending(ff => ff.current_filling()).FirstOrDefault();
		if (filled != null) {
			return filled.current_filling ();
		}
		return 0f;
	}

	private Ray get_ray(GameObject local_target) {
		Ray r = Camera.main.ViewportPointToRay (new Vector3 (0.5f, 0.5f, 0));
		if (local_target != null) {
			// A target replaces the screen-center ray with one from the world origin toward the
			// target's position.
			r = new Ray(Vector3.zero, local_target.transform.position);
		}
		return r;
	}

	private Ray get_ray_in_camera_space(GameObject local_target) {
		// Projects the controller target into the viewport and casts from the camera through that
		// point.
		Vector3 viewport_point = Camera.main.WorldToViewportPoint (local_target.transform.position);
		return Camera.main.ViewportPointToRay (viewport_point);
	}
}
