/*
 * A download progress panel placed at the element's u and v at radius 400, kept hidden until open
 * starts a cache download with at least one file. The cache manager's callbacks count finished
 * files and record progress. The owner must call update each frame. update refreshes the slider
 * and text, and once every counted file finishes it closes the panel and runs on_next once. The No
 * button cancels the last request's urls, closes the panel and runs on_cancel.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ElsatorProgress {
    GameObject opened;
    Slider download_slider;
    Text text;
    System.Action on_next;
    System.Action on_cancel;

    Vector3 position = Vector3.zero;
    /// <summary>
    /// Every key of the last request passed to open; this is the list a cancel hands to the cache
    /// manager.
    /// </summary>
    List<string> urls = new List<string> ();
    /// <summary>
    /// Completions since the last open that started a download.
    /// </summary>
    List<string> downloaded_urls = new List<string> ();
    /// <summary>
    /// The count returned by cache_file_manager.start; completion is reached when downloaded_urls
    /// reaches it.
    /// </summary>
    int urls_count_to_download;
    float progress;
    bool completed = false;
    bool completed_executed = false;
    public ElsatorProgress ()
    {
    }

    public ElsatorProgress (float u, float v, GameObject parent)
    {
        init (u, v, parent);
    }

    void init (float u, float v, GameObject parent)
    {
        this.position = ElravexUtils.uv_to_spherical (400, u, v);

        create (position, parent);
    }


    /// <summary>
    /// The request and callbacks are stored even if the panel is already open, but a download
    /// starts only from the hidden state.
    /// </summary>
    public void open (CacheFileRequest request, System.Action on_next, System.Action on_cancel)
    {
        Debug.Log ("ElsatorProgress.open() " + request.debug_print ());

        this.on_next = on_next;
        this.on_cancel = on_cancel;
        this.urls = new List<string> (request.url_maps.Keys);
        if (opened != null && !opened.activeSelf) {
            downloaded_urls.Clear ();
            completed = false;
            completed_executed = false;
            this.urls_count_to_download = Core.get_instance ().cache_file_manager.start (request, on_completed, on_progress, null, null, null);
            if (this.urls_count_to_download > 0) {
                opened.SetActive (true);
            } else {
                completed = true;
            }
        }
    }

    public void close ()
    {
        if (opened != null) {
            opened.SetActive (false);
        }
    }

    void on_completed (string url)
    {
        downloaded_urls.Add (url);
        Debug.Log ("count " + downloaded_urls.Count + ":" + urls_count_to_download);
        // With 3 files to download, the third completion sets completed; any later ones keep it
        // set.
        if (downloaded_urls.Count >= urls_count_to_download) {
            completed = true;
        }
    }

    void on_progress (string url, float progress, float total_progress)
    {
        // The slider and the percent show this per-file value, not total_progress.
        this.progress = progress;
    }

    void update_ui ()
    {
        if (opened != null && opened.activeSelf) {
            if (download_slider != null) {
                download_slider.value = progress;
            }
            if (text != null) {
                // The count shows the file in progress: with 2 of 5 done it shows 3 of 5, capped
                // so that 5 done shows 5 of 5.
                int total_count = urls_count_to_download;
                int count = downloaded_urls.Count + 1;
                if (count > total_count) {
                    count = total_count;
                }

                // Truncated to a whole percent, so 0.456 shows 45.
                int int_progress = (int)(progress * 100f);
                text.text = ElsatorBranding.get_text (89).Replace ("{{total_count}}", total_count.ToString ())
                                .Replace ("{{count}}", count.ToString ())
                                .Replace ("{{percent}}", int_progress.ToString ());
            }
        }
    }

    public void update ()
    {
        update_ui ();
        // completed_executed is reset by open() and set by a cancel, so on_next fires at most once
        // per open and never after a cancel.
        if (completed && !completed_executed) {
            completed_executed = true;
            close ();

            if (on_next != null) {
                Debug.Log ("ElsatorProgress:on_next");
                on_next ();
            } else {
                Debug.Log ("ElsatorProgress:on_next is null");
            }
        }
    }

    public bool should_ask_download ()
    {
        return true;
    }

    /// <summary>
    /// Builds the panel from the StickDownload prefab, turns it toward the main camera and wires
    /// ButtonNo to cancel. The text template is filled with dashes until a download starts, and the
    /// panel ends hidden.
    /// </summary>
    void create (Vector3 position, GameObject parent)
    {
        var prefab = Resources.Load ("Prefabs/StickDownload") as GameObject;
        this.opened = GameObject.Instantiate (prefab, position, Quaternion.identity);

        if (parent != null) {
            opened.transform.SetParent (parent.transform);
        }
        opened.transform.localPosition = position;

        opened.transform.LookAt (Camera.main.transform.position);
        FocusButtonBehaviour focus = opened.transform.Find ("ButtonNo").gameObject.GetComponent<FocusButtonBehaviour> ();
        if (focus != null) {
            focus.on_pressed_action = delegate(GameObject go) {
                on_download_cancel();
            };
            Button button = focus.gameObject.GetComponentInChildren<Button> ();
            button.gameObject.SetInstance (this);
        }

        GameObject download_slider_object = opened.transform.Find ("download_slider").gameObject;
        // Find returns null for a missing child, so a missing slider fails at .gameObject before
        // reaching this check.
        if (download_slider_object != null) {
            download_slider = download_slider_object.GetComponent<Slider> ();
            download_slider.value = 0f;
        } else {
            Debug.LogError ("download_slider_object is null");
        }

        text = opened.transform.Find ("Text").gameObject.GetComponent<Text> ();
        if (text != null) {
            text.text = ElsatorBranding.get_text (89)
                        .Replace ("{{total_count}}", "-")
                        .Replace ("{{count}}", "-")
                        .Replace ("{{percent}}", "-");
        } else {
            Debug.LogError ("text is null");
        }

        this.opened.SetActive (false);
    }

    void on_download_cancel ()
    {
        // The urls of the request given to open().
        Core.get_instance ().cache_file_manager.cancel (urls);
        completed_executed = true;
        close ();
        if (on_cancel != null) {
            on_cancel ();
        }
    }

    public void on_focus_button_pressed (GameObject go)
    {
        on_download_cancel ();
    }

    /// <summary>
    /// Destroys only the panel object; it does not cancel a running download.
    /// </summary>
    public void destroy ()
    {
        if (opened != null) {
            GameObject.Destroy (opened);
            opened = null;
        }
    }
}
