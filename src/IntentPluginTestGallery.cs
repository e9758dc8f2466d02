/*
 * Shows one wide button labelled with the plugin's get_path result; pressing it calls
 * open_gallery.
 */
using UnityEngine;

public class IntentPluginTestGallery : MonoBehaviour {

	void OnGUI() {
		if(GUI.Button(new Rect(0,0,800,200), IntentPlugin.get_instance().get_path())) {
			IntentPlugin.get_instance().open_gallery();
		}
	}
}
