/*
 * Drives a ring that turns with the focus filling: each OnFocus faces the camera, then rolls the
 * object by 360 degrees times the filling. Update hides the first child's renderer every frame
 * unless Core displays circles by default, and OnFocus, sent later in the same frame, re-enables
 * it while the focus is active.
 */
using UnityEngine;

//Rotate the focus button around the center of plane.
public class FocusButtonCircleBehaviour : MonoBehaviour {

	public bool update_look_at;
    private GameObject child;
    private float ratio = 360f;

	// Use this for initialization
	void Start () {
		if(Core.get_instance().display_circle_center)
		{
			this.gameObject.SetActive (false);
		}

		this.gameObject.transform.LookAt (Camera.main.transform.position);

		child = this.transform.GetChild (0).gameObject;
	}

	// Update is called once per frame
	void Update () {
        if (update_look_at) {
            this.gameObject.transform.LookAt (Camera.main.transform.position);
		}

        if (child != null &&  !Core.get_instance ().display_circle_by_default) {
			child.GetComponent<Renderer> ().enabled = false;
		}
	}

	public void OnFocus(FocusData focus) {
		// LookAt resets the orientation first, so the roll is absolute: filling 0.25 gives 90
		// degrees instead of an accumulating spin.
		this.gameObject.transform.LookAt (Camera.main.transform.position);

		gameObject.transform.Rotate (0, 0, ratio * focus.current_filling ());

        if (child != null && focus.is_active()) {
            child.GetComponent<Renderer>().enabled = true;
        }
	}
}
