/*
 * Base for hotspot media components: it forwards loading start, progress and end to an optional
 * HotspotLoadingBehaviour, and layout names the hotspot layout that a subclass displays.
 */
using UnityEngine;
using UnityEngine.UI;
using ElsatorAPI;

public class HotspotDeferredBehaviour : MonoBehaviour
{
	public HotspotLoadingBehaviour loading;
	public string layout = "default";

	public void loading_started ()
	{
		if (loading != null) {
			loading.loading_started ();
		}
	}

	public void loading_end ()
	{
		if (loading != null) {
			loading.loading_end ();
		}
	}

	public void loading_progress (float v)
	{
		Debug.Log ("loading_progress: " + v);
		if (loading != null) {
			loading.loading_progress (v);
		}
	}
}
