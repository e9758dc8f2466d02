/*
 * Draws two stacked 200-pixel GUI buttons on every GUI pass; pressing one calls volume_raise or
 * volume_lower on the IntentPlugin singleton.
 */
using UnityEngine;

public class IntentPluginTest : MonoBehaviour {

	void OnGUI() {
		if(GUI.Button(new Rect(10,10,200,200), "Raise")) {
			IntentPlugin.get_instance().volume_raise();
		}

		if(GUI.Button(new Rect(10,210,200,200), "Lower")) {
			IntentPlugin.get_instance().volume_lower();
		}

	}
}
