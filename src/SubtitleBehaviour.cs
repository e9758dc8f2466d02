/*
 * Shows Core's subtitle text, publishes its preferred layout size back to Core, and then sizes a
 * backing shadow Image from that size. The shadow reads the size back from Core, so it follows
 * whatever last wrote those values.
 */
using UnityEngine;
using UnityEngine.UI;

public class SubtitleBehaviour : MonoBehaviour
{
	Text text;
	Image shadow_image;

	void Start ()
	{
		text = gameObject.GetComponent<Text> ();
		shadow_image = gameObject.GetComponent<Image> ();
	}
	
	void Update ()
	{


		if (text != null) {
			text.text = Core.get_instance ().subtitle_text;
			Core.get_instance ().subtitle_preferred_width = LayoutUtility.GetPreferredWidth (text.rectTransform);
			Core.get_instance ().subtitle_preferred_height = LayoutUtility.GetPreferredHeight (text.rectTransform);
		}

		if (shadow_image != null) {
			float width = 0;
			if (Core.get_instance ().subtitle_preferred_width > 0) {
				// For example, a preferred size of 300 x 40 gives a 310 x 36 shadow, and a size of
				// zero keeps the shadow collapsed.
				width = Core.get_instance ().subtitle_preferred_width + 10;
			}
			
			float height = 0;
			if (Core.get_instance ().subtitle_preferred_height > 0) {
				height = Core.get_instance ().subtitle_preferred_height - 4;
			}
			shadow_image.rectTransform.sizeDelta = new Vector2 (width, height);
		}

	}
}
