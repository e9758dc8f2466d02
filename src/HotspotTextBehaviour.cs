/*
 * Copies the assigned hotspot's text, font, colour and size onto a left-aligned, wrapping Text
 * every frame. Non-sticky hotspots take their alpha from Core's hotspot_visibility.
 */
using UnityEngine;
using UnityEngine.UI;
using ElsatorAPI;

public class HotspotTextBehaviour : MonoBehaviour
{
	private Text text;
	public ElsatorHotspot hotspot;

	void Start ()
	{
		text = gameObject.GetComponent<Text> ();
		text.alignment = TextAnchor.UpperLeft;
		text.horizontalOverflow = HorizontalWrapMode.Wrap;
	}

	void Update ()
	{
		if (text != null && hotspot != null) {

			// The font is resolved again on every frame, so a changed text_font applies at once.
			text.font = FontManager.load (hotspot.text_font);
			text.color = hotspot.text_color;
			text.fontSize = hotspot.text_size;

			if (hotspot != null && hotspot.stick) {
			} else {
				text.color = new Color (text.color.r, text.color.g, text.color.b, Core.get_instance ().hotspot_visibility);
			}

			text.text = hotspot.text;
		}
	}
}
