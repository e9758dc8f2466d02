/*
 * Screen where the user either downloads all required media before playing or streams it. On start
 * it registers button events, gets the download request from DataManager and applies branded
 * images. Each update lays out the buttons from the request and the download flags. Download
 * callbacks only set fields; a stored failure is reported and cancelled on the following update.
 * Cancelling resets the state and builds a fresh request.
 */
using UnityEngine;
using UnityEngine.UI;

public class canvas_download_or_streaming : canvas_base {

    bool downloading = false;
    bool downloaded = false;

    /// <summary>
    /// Set by the failure callback and cleared by update_download_failed; a non-null value means a
    /// failure is waiting to be handled.
    /// </summary>
    string download_failed_message = null;
    CacheFile failed_cache_file = null;

    Slider progress_slider;
    Text local_progress_text;

    public GameObject background_image_go;
    public GameObject on_download_go;
    public GameObject on_download_focus_indicator_go;
    public GameObject on_download_play_go;
    public GameObject on_streaming_go;
    public GameObject on_download_cancel_go;
    public GameObject progress_slider_go;
    public GameObject progress_text_go;
    RawImage background_image;
    RawImage on_download_image;
    RawImage on_download_play_image;
    RawImage on_streaming_image;

    /// <summary>
    /// Built by init_request and rebuilt after each cancel; while it is null, update_ui leaves the
    /// button layout alone.
    /// </summary>
    CacheFileRequest request = null;
    float total_progress = 0;

    public override void on_start () {

        Core.get_instance();

        base.on_start ();

        // init_request runs before init_ui, whose closing update_ui call then lays out the buttons
        // from the new request.
        init_events ();
        init_request();
        init_ui ();
    }

    void init_events () {

		// The download and download-play handlers call change_all_media_delivery(true, true),
		// while streaming passes false as the second argument.
		EventManager.get_instance ().add_callback ("on_download", (object d) => {

            DataManager.get_instance().change_all_media_delivery(true, true);
            this.on_download_focus_indicator_go.SetActive(false);
            this.do_download();
		});
        
		EventManager.get_instance ().add_callback ("on_streaming", (object d) => {

            DataManager.get_instance().change_all_media_delivery(true, false);
            this.do_play();

		});
        
		EventManager.get_instance ().add_callback ("on_download_play", (object d) => {

            DataManager.get_instance().change_all_media_delivery(true, true);
            this.do_play();

        });

        EventManager.get_instance().add_callback("on_download_cancel", (object d) => {

            this.do_cancel();

        });
    }

    void init_ui () {
        
        progress_slider = this.progress_slider_go.find_from_children("progress_slider").GetComponent<Slider>();
        progress_slider.value = 0;
        local_progress_text = this.progress_text_go.find_from_children("progress_text").GetComponent<Text>();
        local_progress_text.text = string.Empty;

        background_image = this.background_image_go.GetComponent<RawImage>();
        on_download_image = this.on_download_go.GetComponent<RawImage>();
        on_streaming_image = this.on_streaming_go.GetComponent<RawImage>();
        on_download_play_image = this.on_download_play_go.GetComponent<RawImage>();


		// With home skipped the background is hidden and branding 62 is not applied.
		if (Core.get_instance().skip_home_enabled())
		{
            background_image_go.SetActive(false);
		}
		else
        {
            var bg_branding = ElsatorBranding.get(62);

            if (bg_branding != null && bg_branding.file != null)
                bg_branding.file.assign_image(background_image, false, null);
        }

		// Each button image is replaced only when its branding entry exists and has a file;
		// otherwise the image already on the GameObject stays.
		var on_download_background = ElsatorBranding.get(296);
		if (on_download_background != null && on_download_background.file != null)
			on_download_background.file.assign_image(on_download_image, false, null);

		var on_download_play_background = ElsatorBranding.get(298);
		if (on_download_play_background != null && on_download_play_background.file != null)
			on_download_play_background.file.assign_image(on_download_play_image, false, null);
        

		var on_streaming_background = ElsatorBranding.get(297);
        if (on_streaming_background != null && on_streaming_background.file != null)
            on_streaming_background.file.assign_image(on_streaming_image, false, null);        

        update_ui();
    }

    public override void on_update () {
		base.on_update ();

		update_ui ();
		update_download_failed ();
    }

    void update_ui()
    {
        if (request != null)
        {
            // A required request that is not yet downloaded offers download or streaming;
            // otherwise only the play button is shown.
            if (request.required && !downloaded)
            {
                on_download_play_go.SetActive(false);
                on_download_go.SetActive(true);
                on_streaming_go.SetActive(true);
            }
            else
            {
                on_download_play_go.SetActive(true);
                on_download_go.SetActive(false);
                on_streaming_go.SetActive(false);
            }
        }

        // The slider, the percentage and the cancel button are visible only while a download runs,
        // and the download button is greyed meanwhile.
        progress_slider_go.SetActive(downloading);
        progress_text_go.SetActive(downloading);
        on_download_cancel_go.SetActive(downloading);

        if (on_download_image != null)
            if (downloading)
                on_download_image.color = Color.gray;
            else
                on_download_image.color = Color.white;
                
        if (progress_slider != null)
            progress_slider.value = total_progress;

        // The cast truncates, so 0.457 shows as "45%".
        if (local_progress_text != null)
            local_progress_text.text = ((int)(total_progress * 100)).ToString() + "%";
    }

    void update_download_failed()
    {
        if(download_failed_message != null)
        {
            string message = download_failed_message;
            
            // The incident is reported only when the failed cache entry names a file; the cancel
            // below runs either way.
            if(failed_cache_file != null && failed_cache_file.file != null)
            {
                IncidentManager.get_instance().report_video(failed_cache_file.file, "download_error", message, true);
            }

            download_failed_message = null;
            failed_cache_file = null;

            do_cancel();			
        }
    }

    void init_request()
    {
        // Both callbacks are empty; only the returned request is used, to lay out the buttons and
        // to start the download.
        request = DataManager.get_instance().download_all_required(()=>{
        }, () => {
        }, true);
    }


   void do_download() {

        // Prevents a second start while a download runs or after it has finished.
        if (downloaded || downloading)
            return;

        downloading = true;

        // The one-argument callback is ignored, the three-argument one stores overall progress,
        // the empty one marks the download finished, and the one taking a message and file records
        // the failure for the next update.
        Core.get_instance().cache_file_manager.start(request, (message) => {

        }, (message, progress, total_progress) => {
                this.total_progress = total_progress;

        }, () => {
            downloaded = true;
            downloading = false;
        }, (message, uncached_file) => {

            download_failed_message = message;
            failed_cache_file = uncached_file;
        }, null);

        }

    /// <summary>
    /// The delivery mode has already been set by the handler that calls this.
    /// </summary>
    void do_play() {
        ElsatorBranding.on_next_branding();
	}

    /// <summary>
    /// Stops large-file downloads and resets flags and progress, so download can be started again.
    /// It also shows the focus indicator that on_download hid and builds a new request.
    /// </summary>
    void do_cancel()
    {
        Core.get_instance().cache_file_manager.cancel_all_large_file_manager();
        this.downloading = false;
        this.downloaded = false;
        this.total_progress = 0;

        this.on_download_focus_indicator_go.SetActive(true);

        do_cleanup();

        this.init_request();
        Debug.Log("do_cencel is completed");
    }

    void do_cleanup()
    {
    }


}
