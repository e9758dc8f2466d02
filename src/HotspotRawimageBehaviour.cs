/*
 * Shows the image of the assigned hotspot in a RawImage, re-evaluating every frame through apply.
 * The RawImage is enabled only when the hotspot's layout matches this component's layout, and a
 * non-sticky hotspot is dropped once Core's visibility reaches zero. When the assigned hotspot
 * changes, the image is hidden and its texture is requested through assign_image, with loading
 * signals sent to the base class. When the texture arrives, the image is sized from image_size and
 * the texture's aspect ratio. Sticky hotspots stay opaque, and the others take Core's
 * hotspot_visibility as their alpha.
 */
using UnityEngine;
using UnityEngine.UI;
using ElsatorAPI;

public class HotspotRawimageBehaviour : HotspotDeferredBehaviour
{
	private RawImage raw_image;
	public ElsatorHotspot hotspot;
	private ElsatorHotspot last_hotspot;

	void Start ()
	{
		raw_image = gameObject.GetComponent<RawImage> ();
		apply ();
	}
		
	void Update ()
	{
		apply ();
	}

	private void apply ()
	{
		if (hotspot != null) {
			raw_image.enabled = hotspot.layout == layout;
		}

		// Clearing both hotspot and last_hotspot here makes the change check below see no change,
		// so nothing is requested.
		if (hotspot == null || (hotspot.stick == false && Core.get_instance ().hotspot_visibility <= 0f)) {
			raw_image.texture = null;
			hotspot = null;
			last_hotspot = null;
			raw_image.rectTransform.sizeDelta = new Vector2 (0f, 0f);
		}
		
		if (raw_image != null) {
			if (hotspot != null && hotspot.stick) {
				raw_image.color = Color.white;
			} else {
				raw_image.color = new Color (1f, 1f, 1f, Core.get_instance ().hotspot_visibility);
			}

			if (last_hotspot != hotspot) {
				last_hotspot = hotspot;

				// The image starts fully transparent until its texture arrives, and the callback
				// then makes it opaque.
				raw_image.color = new Color (1f, 1f, 1f, 0f);
				
				if (hotspot != null && hotspot.image != null) {
					if (hotspot.image.element == "image") {
						loading_started ();
						// The callback may come after the hotspot is cleared or replaced.
						ElsatorHotspot loaded = hotspot;
						hotspot.image.assign_image (raw_image, true, (RawImage r) => {
							if (r.texture != null) {
								// image_size is a percentage. For example, 50 gives a coef of 0.5,
								// which sets the height to 100 in the default layout or 160 in the
								// others.
								float coef = loaded.image_size / 100f;

								float size = 200f * coef;
								if (loaded.layout != "default") {
									size = 320f * coef;
								}

								float width = raw_image.texture.width;
								float height = raw_image.texture.height;

								float ratio = width / height;
								raw_image.rectTransform.sizeDelta = new Vector2 (size * ratio, size);
								raw_image.color = Color.white;
								loading_end ();
							}
						});
					} else if (hotspot.image.element == "video") {
					}
				} else {
					raw_image.texture = null;
				}
			}

			//if sprite contains no texture then make the image totally transparent
			if (raw_image.texture == null) {
				raw_image.color = new Color (raw_image.color.r, raw_image.color.g, raw_image.color.b, 0);
			}
		
		}
	}
}
