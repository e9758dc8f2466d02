/*
 * Requests a video thumbnail from IntentPlugin and saves it in persistent data at the icon path
 * ElsatorUtils gives for the video's file name. The returned texture is applied to the target's
 * RawImage and/or Renderer, and then the optional callback runs. onPostExecute passes the plugin's
 * message string back to it.
 */
using UnityEngine;
using System.IO;
using System;
using UnityEngine.UI;

public class VideoThumbnailRawImage : MonoBehaviour {

    private Action<Texture2D> action;
    public string save_path;

    /// <summary>
    /// Only the video's file name is used, so videos with the same name in different folders map to
    /// the same thumbnail path.
    /// </summary>
    public static string get_save_path(string path) {
        return Path.Combine (Application.persistentDataPath, ElsatorUtils.get_icon_path (Path.GetFileName (path)));
    }

    public void load_thumbnail(string video_path, GameObject target, Action<Texture2D> action = null) {
        // Only one action and one save_path are stored, so overlapping load_thumbnail calls on one
        // component all report to the callback given last.
        this.action = action;
        this.save_path = get_save_path (video_path);
        IntentPlugin.get_instance ()
                    .create_and_save_thumbnail (
                        video_path,
                        save_path,
                         false,
                        true,
                        target,
                        (go, texture) => apply(go, texture));
    }

    public void onPostExecute(string message) {
        IntentPlugin.get_instance ().on_post_execute_thumbnail (message);
    }

    /// <summary>
    /// Each target kind is optional. An object with both components gets the texture on both, and
    /// the stored action still runs when neither is present.
    /// </summary>
    private void apply(GameObject go, Texture2D texture){
        var raw = go.GetComponent<RawImage> ();
        if (raw != null) {
            raw.texture = texture;
        }

        if (go.GetComponent<Renderer>() != null && go.GetComponent<Renderer>().material != null) {
            go.GetComponent<Renderer>().material.mainTexture = texture;
        }

        if (action != null) {
            action (texture);
        }
    }

}
