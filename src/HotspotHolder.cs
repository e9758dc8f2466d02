/*
 * Holds inspector-assigned references to a hotspot's label, shadow, icon, circle and canvas, in a
 * left set and a right-prefixed set.
 */
using UnityEngine;
using UnityEngine.UI;

public class HotspotHolder : MonoBehaviour
{
	public Text label;
	public Text label_shadow;
	public RawImage icon;
	public RawImage circle;
	public GameObject canvas;

	public Text right_label;
	public Text right_label_shadow;
	public RawImage right_icon;
	public RawImage right_circle;
	public GameObject right_canvas;
}
