/*
 * Drives the fill of a loading indicator Image. The indicator is hidden at start, and
 * loading_started shows it reset to empty. Every frame its fill follows HttpTask's global
 * progress, even while the indicator is hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using ElsatorAPI;

public class HotspotLoadingBehaviour : MonoBehaviour
{
	private Image image;

	void Start ()
	{
		image = gameObject.GetComponent<Image> ();
		loading_end ();
	}

	void Update ()
	{
		loading_progress (HttpTask.active_progress);
	}

	public void loading_started ()
	{
		if (image != null) {
			image.enabled = true;
			image.fillAmount = 0;
		}
	}

	public void loading_progress (float progress)
	{
		if (image != null) {
			// Values of 1 or more clamp to full, while values below 1, negatives included, pass
			// through unchanged.
			if (progress < 1) {
				image.fillAmount = progress;
			} else {
				image.fillAmount = 1;
			}
		}
	}

	public void loading_end ()
	{
		if (image != null) {
			image.fillAmount = 1;
			image.enabled = false;
		}
	}
}
