/*
 * Fades a transient overlay. Each frame it applies Core's overlay_visibility as alpha to the
 * renderer material, Text and Image on this object, shows Core's overlay_text, and lowers the
 * shared visibility by 0.01. Once visibility reaches zero, the object is moved back to z = 1000,
 * and otherwise it sits at z = 400.
 */
using UnityEngine;
using UnityEngine.UI;

public class OverlayBehaviour : MonoBehaviour
{
	Text text;
	Image image;

	void Start ()
	{
		text = gameObject.GetComponent<Text> ();
		image = gameObject.GetComponent<Image> ();
	}
	
	void Update ()
	{
		if (GetComponent<Renderer> () != null && GetComponent<Renderer> ().material != null) {
			GetComponent<Renderer> ().material.color = new Color (GetComponent<Renderer> ().material.color.r, GetComponent<Renderer> ().material.color.g, GetComponent<Renderer> ().material.color.b, Core.get_instance ().overlay_visibility);
		}


		if (text != null) {
			text.color = new Color (text.color.r, text.color.g, text.color.b, Core.get_instance ().overlay_visibility);
			text.text = Core.get_instance ().overlay_text;
		}
		
		if (image != null) {
			image.color = new Color (image.color.r, image.color.g, image.color.b, Core.get_instance ().overlay_visibility);
		}
		
		// The step is per frame, not per second, so the fade length depends on frame rate. From 1,
		// it takes 100 frames, or about 1.7 s at 60 fps. Nothing stops the value from going on
		// below zero.
		Core.get_instance ().overlay_visibility -= 0.01f;

		if (Core.get_instance ().overlay_visibility <= 0f) {
			transform.localPosition = new Vector3 (transform.localPosition.x, transform.localPosition.y, 1000f);
		} else {
			transform.localPosition = new Vector3 (transform.localPosition.x, transform.localPosition.y, +400f);
		}
	}
}
