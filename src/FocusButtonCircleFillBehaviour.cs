/*
 * Shows focus progress as a UI Image fill: OnFocus copies the 0 to 1 filling into fillAmount, and
 * OnPressed empties it. Unless circles show by default, Update hides the image each frame and
 * OnFocus shows it again while the focus is active.
 */
using UnityEngine;
using UnityEngine.UI;

public class FocusButtonCircleFillBehaviour : MonoBehaviour {

	public bool update_look_at;
	private Image image;
    private float ratio = -360f;

	// Use this for initialization
	void Start () {
		// When Core shows the center loading indicator, this ring switches itself off.
		if(Core.get_instance().display_circle_center)
		{
			this.gameObject.SetActive (false);
		}

		image = this.gameObject.GetComponent<Image>();
	}

	// Update is called once per frame
    void Update ()
    {
		if (!Core.get_instance ().display_circle_by_default && image) {
			image.enabled = false;
		}
	}

    public void OnFocus (FocusData focus)
    {
		image.fillAmount = focus.current_filling ();

		if (focus.is_active () && image) {
			image.enabled = true;
		}
	}

	public void OnPressed (FocusData focus)
	{
		image.fillAmount = 0.0f;
	}
}
