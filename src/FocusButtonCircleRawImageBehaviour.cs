/*
 * Spins a RawImage ring by setting its local z rotation to -360 degrees times the focus filling,
 * so half filled is -180 degrees. Update hides the image unless circles show by default, and
 * OnFocus re-enables it while the focus is active.
 */
using UnityEngine;
using UnityEngine.UI;

public class FocusButtonCircleRawImageBehaviour : MonoBehaviour {

	public bool update_look_at;
    private RawImage image;
    private float ratio = -360f;

	// Use this for initialization
	void Start () {
		if(Core.get_instance().display_circle_center)
		{
			this.gameObject.SetActive (false);
		}

        image = this.gameObject.GetComponent<RawImage>();
	}

	// Update is called once per frame
	void Update () {
        if (!Core.get_instance().display_circle_by_default && image)
        {
            image.enabled = false;
		}
	}

	public void OnFocus(FocusData focus) {
		gameObject.transform.localRotation = Quaternion.Euler (0, 0, ratio * focus.current_filling ());

        if (focus.is_active() && image) {
            image.enabled = true;
        }
	}
}
