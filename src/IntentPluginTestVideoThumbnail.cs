/*
 * Lists the .mp4 files and subdirectories held by a file_finder as GUI buttons. Choosing a
 * directory searches it with the finder. Choosing a file asks IntentPlugin to build a PNG
 * thumbnail in persistent data. When the thumbnail callback fires, the texture goes onto the
 * target object's renderer and the PNG is uploaded under a date and device-id key. onPostExecute
 * passes its message string back to the plugin.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class IntentPluginTestVideoThumbnail : MonoBehaviour {

	private file_finder finder;

	void Start(){
		finder = new file_finder ("*.mp4");
	}

	void OnGUI(){
		foreach (string file in finder.files) {
			if (GUILayout.Button(Path.GetFileName(file), GUILayout.Height(50))) {
                // The PNG name swaps .mp4 for .png, so clip.mp4 becomes clip.png; Replace changes
                // every occurrence in the name.
                var save_path = Path.Combine (Application.persistentDataPath, Path.GetFileName (file).Replace(".mp4", ".png"));
	            IntentPlugin.get_instance().create_and_save_thumbnail(file, save_path, false, true, gameObject, (go, texture) => {
                    go.GetComponent<Renderer>().material.mainTexture = texture;
    				// The upload key nests the UTC date string and then the device identifier as
    				// folders above the video's file name.
    				var remote = Path.Combine(Path.Combine(DateUtils.to_safe_date_string(System.DateTime.UtcNow), SystemInfo.deviceUniqueIdentifier), Path.GetFileName (file));
    				AWSUtils.get_instance().upload(save_path, remote);
                });
			}
		}
		foreach (string d in finder.directories) {
			if (GUILayout.Button(Path.GetFileName(d), GUILayout.Height(50))) {
				// Searches the chosen directory with the finder.
				finder.find (d, false);
			}
		}
	}

	/// <summary>
	/// Passes the string message to the plugin's thumbnail handler, then logs it.
	/// </summary>
	public void onPostExecute(string message){
		IntentPlugin.get_instance ().on_post_execute_thumbnail (message);
        Debug.Log("onPostExecute: " + message);
	}

    private IEnumerator load_texture(string url) {
        WWW www = new WWW (url);
        yield return www;
        GetComponent<Renderer> ().material.mainTexture = www.texture;
    }
}
