/*
 * Mirrors the shared hotspot state held by Core onto the UI and render components on the same game
 * object, every frame. Start caches the Text, Image, RawImage and AudioSource. Update then applies
 * Core's hotspot_visibility as alpha to each of them, copies the hotspot text with
 * language-dependent styling, reloads the raw image texture only when Core's hotspot_image path
 * changes, and stops audio once visibility reaches zero. play_audio loads the clip named by Core's
 * hotspot_audio and starts it only when audio commentary is on.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using ElsatorAPI;

public class HotspotBehaviour : MonoBehaviour
{

	Text text;
	Image image;
	RawImage raw_image;
	
	AudioSource audio_source;
	string image_path = string.Empty;
        string audio_path = string.Empty;
        /// <summary>
        /// Static, so one list is shared by every hotspot instance, and clear_played_audios empties
        /// it for all of them.
        /// </summary>
        public static List<string> played_audios = new List<string>();

        public static void clear_played_audios()
        {
            played_audios.Clear();
        }
        
	void Start ()
	{
		text = gameObject.GetComponent<Text> ();
		image = gameObject.GetComponent<Image> ();
		raw_image = gameObject.GetComponent<RawImage> ();
		audio_source = gameObject.GetComponent<AudioSource> ();
	}
	
	void Update ()
	{
                // Turn off this hotspot's material, by fading it out if necessary.
		if (GetComponent<Renderer> () != null && GetComponent<Renderer> ().material != null) {
			// Only the alpha changes, and the material's current RGB is kept. Reading
			// Renderer.material gives this renderer its own material instance.
			GetComponent<Renderer> ().material.color = new Color (GetComponent<Renderer> ().material.color.r, GetComponent<Renderer> ().material.color.g, GetComponent<Renderer> ().material.color.b, Core.get_instance ().hotspot_visibility);
		}

                // Turn off this hotspot's text, by fading it out if necessary.
		if (text != null) {
			text.color = new Color (text.color.r, text.color.g, text.color.b, Core.get_instance ().hotspot_visibility);
			text.text = Core.get_instance ().hotspot_text;

			// English text is left-aligned and wraps, using the narrow bold font at size 12. Other
			// text is right-aligned and overflows horizontally, using the unicode bold font at
			// size 10.
			if (Core.get_instance ().english) {
				text.alignment = TextAnchor.UpperLeft;
				text.horizontalOverflow = HorizontalWrapMode.Wrap;
				text.font = Resources.Load ("Fonts/Arial Narrow Bold") as Font;
				text.fontSize = 12;
			} else {
				text.alignment = TextAnchor.UpperRight;
				text.horizontalOverflow = HorizontalWrapMode.Overflow;
				text.font = Resources.Load ("Fonts/Arial Unicode Dynamic Bold") as Font;
				text.fontSize = 10;
			}
		}

                // Turn off this hotspot's image, by fading it out if necessary.
		if (image != null) {
			image.color = new Color (image.color.r, image.color.g, image.color.b, Core.get_instance ().hotspot_visibility);
			// The Image is collapsed to zero size on every frame, so it takes no visible space
			// whatever its alpha.
			image.rectTransform.sizeDelta = new Vector2 (0f, 0f);
		}
		
                // Turn off this hotspot's raw image, by fading it out if necessary.
                if (raw_image != null)
                {
                    raw_image.color = new Color(raw_image.color.r, raw_image.color.g, raw_image.color.b, Core.get_instance().hotspot_visibility);
                    

                    // Comparing against the cached path loads the texture once per change rather
                    // than on every frame. Because image_path starts empty, an empty hotspot_image
                    // never triggers a load.
                    if (image_path != Core.get_instance().hotspot_image)
                    {
                        image_path = Core.get_instance().hotspot_image;
                        raw_image.texture = Resources.Load("files/nofilter/" + image_path) as Texture2D;

                        //check if sprite is loaded
                        if (raw_image.texture != null)
                        {
                            float width = raw_image.texture.width;
                            float height = raw_image.texture.height;

                            float ratio = width / height;
                            // The height is fixed at 200 and the width follows the aspect ratio.
                            // For example, a 400x300 texture gives 266.7 x 200.
                            raw_image.rectTransform.sizeDelta = new Vector2(200 * ratio, 200);
                        }
                    }

                    //if sprite contains no texture then make the image totally transparent
                    if (raw_image.texture == null)
                    {
                        raw_image.color = new Color(raw_image.color.r, raw_image.color.g, raw_image.color.b, 0);
                    }
                }
                // Turn off this hotspot's audio, by stopping the audiosource if necessary.

		if (audio_source && Core.get_instance ().hotspot_visibility <= 0f) {
			audio_path = string.Empty;
			audio_source.Stop ();
		}
	}
	
	public void play_audio ()
	{
		if (audio_source && Core.get_instance ().audio_commentary) {
			audio_path = "files/nofilter/" + Core.get_instance ().hotspot_audio;
			// The clip is looked up under files/nofilter in Resources. A missing clip leaves the
			// AudioSource as it was.
			AudioClip clip = Resources.Load (audio_path) as AudioClip;
			if (clip != null) {
				audio_source.clip = clip;
				audio_source.loop = false;
				// Play is skipped while the source is already playing, so calling this during
				// playback does not restart it.
				if (!audio_source.isPlaying) {
                                    audio_source.Play ();
                                }
			}
		
		}
	}

}
