/*
 * Base scene script shared by the other elsator scenes. On start, once Parse is initialized, it
 * sets the default background, resets the timer and picks a head rig, enabling one VR object and
 * disabling the others. Each frame it polls for a platform intent path and the Escape key, turning
 * them into EventManager events. Many choices read and write flags on the Core singleton, and
 * cardboard_init can turn off dual view, distortion correction and tracking on devices without a
 * gyro.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Linq;

using Parse;



public class elsator_base : parse_base {
	public Elravex cardboard;
	public GameObject cardboard_head;
	public GameObject gyro_head;
	public GameObject ekf_head;
	public GameObject head_object;
	public GameObject cardboard_qrcode_object;
	public GameObject ovr_object;
	protected OVRManager ovr_manager;
	
	protected GvrViewer gvr_viewer;
	
	public GameObject ovr_qrcode_object;
	public GameObject steamvr_core_object;
	public GameObject steamvr_camera_object;
	public GameObject gvr_object;
	public GameObject gvr_camera_object;
	
	public GameObject spatial_audio_root_object;
	
	protected GameObject qrcode_object;
	
	/// <summary>
	/// A value of 0 means the timer has not started.
	/// </summary>
	public int start_time = 0;
	
	public GameObject text_no_vrmode_object;

	public override void on_awake () {
		base.on_awake();
		Core.get_instance();
	}

	/// <summary>
	/// Picks one head rig in priority order: Google VR, then Gear VR, then Vive, then the Elravex
	/// cardboard rig; each early return leaves later set-up undone.
	/// </summary>
	public override void on_start () {
		base.on_start();
		// Rig setup is skipped until Parse is marked initialized. That is why elsator_awake and
		// elsator_begin call set_initialized(true) before base.on_start.
		if (!ParseUtils.get_instance().is_initialized()) {
			return;
		}

		update_default_background ();

		reset_current_time();
		
		// With no cardboard assigned, no rig is chosen and head_object keeps its inspector value.
		if (cardboard != null) {
			if (Core.get_instance().is_googlevr()) {
				cardboard.gameObject.SetActive(false);
				
				// If gvr_object is missing, the cardboard stays disabled and control falls through
				// to the Gear VR check.
				if (gvr_object != null) {
					gvr_object.SetActive (true);
					head_object = gvr_camera_object;
					gvr_viewer = gvr_object.GetComponentInChildren<GvrViewer>();
					
					if (gvr_viewer != null) {
						gvr_viewer.VRModeEnabled = Core.get_instance().dual_view;
						if (Core.get_instance().use_distortion_correction) {
							gvr_viewer.DistortionCorrection = GvrViewer.DistortionCorrectionMethod.Unity;
						} else {
							gvr_viewer.DistortionCorrection = GvrViewer.DistortionCorrectionMethod.None;
						}
					}
					
					return;
				}
			}
			
			// The QR code swap happens even when the OVR branch does not return, e.g. when Vive is
			// also reported or ovr_object is null.
			if (Core.get_instance().is_gearvr()) {
				cardboard.gameObject.SetActive(false);
				
				qrcode_object = ovr_qrcode_object;
				Destroy (cardboard_qrcode_object);
				if (ovr_object != null && !Core.get_instance().is_vive()) {
					ovr_object.SetActive (true);
					ovr_manager = ovr_object.GetComponentInChildren<OVRManager>();
					head_object = GameObject.Find ("LeftEyeAnchor");
				
					return;
				}
			} else {
				// ovr_object must be assigned on non-Gear VR devices, since it is deactivated here
				// without a check.
				ovr_object.SetActive(false);
			}
			
			// Vive keeps cardboard_head as the head but turns off its tracking, stereo scripts and
			// "hud" child, handing rendering to the SteamVR objects.
			if (Core.get_instance().is_vive()) {
				if (cardboard != null) {
					cardboard.enabled = false;
				}
				
				if (cardboard_head != null) {
					cardboard_head.GetComponent<ElravexHead>().enabled = false;
					cardboard_head.GetComponentInChildren<ElravexStereoController>().enabled = false;
					cardboard_head.transform.Find ("hud").gameObject.SetActive (false);
				}
				
				steamvr_core_object.SetActive (true);
				steamvr_camera_object.SetActive (true);
				
				head_object = cardboard_head;
				
				return;
			}
			
			// The Elravex cardboard rig is the fallback when no other rig returned early.
			qrcode_object = cardboard_qrcode_object;
			Destroy (ovr_qrcode_object);

			head_object = cardboard_head;
			cardboard_init();
		}
	}
	
	public override void on_update () {
		base.on_update ();
		listen_intent();
		check_back_button();
	}
	
	public override void on_application_quit () {
		base.on_application_quit();
		AVProVideoManager.get_instance().clear();
		Core.get_instance().on_application_quit();
	}
	
	public override void on_gui () {
		base.on_gui();
	}

	
	private void cardboard_init () {
		if (cardboard != null) {
			// When tracking is Nothing, it becomes Simple only if ElsatorBranding.get_bool(147,
			// true) is false.
			if (Core.get_instance().headtracking_mode == VRUtils.VRHeadTrakingMode.Nothing) {
				if (ElsatorBranding.get_bool (147, true)) {
					
				} else {
					Core.get_instance().headtracking_mode = VRUtils.VRHeadTrakingMode.Simple;
				}
			}
			
			// No gyro forces dual view, distortion correction and tracking off, overriding the
			// step above.
			if (!Core.get_instance().gyro_supported()) {
				Core.get_instance().use_distortion_correction = false;
				Core.get_instance().dual_view = false;
				Core.get_instance().headtracking_mode = VRUtils.VRHeadTrakingMode.Nothing;
			}
			
			cardboard.VRModeEnabled = Core.get_instance().dual_view;
			
			if (!VRUtils.is_support_distortion_correction()) {
				Core.get_instance().use_distortion_correction = false;
			}
			
			cardboard.use_distortion_correction = Core.get_instance().use_distortion_correction;
			
			// Both rich modes drive the head from the EKF rig and differ only in gyro_roll_killer.
			// Simple drives it from the gyro rig.
			switch (Core.get_instance().headtracking_mode) {
			case VRUtils.VRHeadTrakingMode.Rich:
				Core.get_instance().gyro = true;
				Core.get_instance().gyro_roll_killer = false;
				cardboard_head.GetComponent<ElravexHead>().target = ekf_head.transform;
				break;
			case VRUtils.VRHeadTrakingMode.RichRollKiller:
				Core.get_instance().gyro = true;
				Core.get_instance().gyro_roll_killer = true;
				cardboard_head.GetComponent<ElravexHead>().target = ekf_head.transform;
				break;
			case VRUtils.VRHeadTrakingMode.Simple:
				Core.get_instance().gyro = true;
				cardboard_head.GetComponent<ElravexHead>().target = gyro_head.transform;
				break;
			case VRUtils.VRHeadTrakingMode.Nothing:
				Core.get_instance().use_sticky_screen = false;
				Core.get_instance().gyro = false;
				Core.get_instance().gyro_roll_killer = false;
				break;
			}
			
			Debug.Log ("tracking: " + Core.get_instance().headtracking_mode);
			
			cardboard.init();
		}
		// Runs even when cardboard is null, keeping the screen awake.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}
	
	/// <summary>
	/// Re-zeroes the head and the active tracker for the current tracking mode. The rich modes also
	/// reset the EKF tracker.
	/// </summary>
	protected void cardboard_reset () {
		cardboard_head.transform.rotation = Quaternion.identity;
		switch (Core.get_instance().headtracking_mode) {
		case VRUtils.VRHeadTrakingMode.Rich:
		case VRUtils.VRHeadTrakingMode.RichRollKiller:
			ekf_head.transform.rotation = Quaternion.identity;
			ElravexEKFTracker tracker = ekf_head.GetComponentInChildren<ElravexEKFTracker>();
			tracker.reset();
			break;
			
		case VRUtils.VRHeadTrakingMode.Simple:
			Core.get_instance().gyro = true;
			gyro_head.transform.rotation = Quaternion.identity;
			break;
			
		case VRUtils.VRHeadTrakingMode.Nothing:
			Core.get_instance().use_sticky_screen = false;
			Core.get_instance().gyro = false;
			Core.get_instance().gyro_roll_killer = false;
			break;
		}
	}
	
	public void listen_intent () {
		string path = IntentPlugin.get_instance().get_path();
		// An empty path means no pending intent. Clearing it before use means each path is handled
		// once.
		if (path != string.Empty) {
			Debug.Log ("Unity receive intent :" + path);
			IntentPlugin.get_instance().set_path (string.Empty);
			
			path = System.Uri.UnescapeDataString (path);
			if (path.Contains ("file://")) {
				path = path.Replace ("file://", string.Empty);
			}
			
			// Paths containing "elravex-failed" are dropped without raising events.
			if (!path.Contains ("elravex-failed")) {
				EventManager.get_instance().execute ("on_intent", path);
				EventManager.get_instance().execute ("on_path_changed", path);
			}
		}
	}
	
	private void check_back_button () {
		// On Gear VR, "on_back" is raised only when the first scene is not showing. Daydream quits
		// the app, and other platforms always raise "on_back".
		if (Input.GetKeyDown (KeyCode.Escape)) {
			Debug.Log ("Escape is pressed ");
			if (Core.get_instance().is_gearvr()) {
				Debug.Log ("ElsatorMedia.is_first_scene_shown () : " + ElsatorMedia.is_first_scene_shown());
				if (!ElsatorMedia.is_first_scene_shown ()) {
					EventManager.get_instance().execute ("on_back", null);
				}
			} else if (Core.get_instance().is_daydream()) {
				Application.Quit();
			} else {
				EventManager.get_instance().execute ("on_back", null);
			}
		}
	}
	
	protected void stop_music () {
		GameObject music = GameObject.Find ("music");
		if (music != null) {
			Destroy (music);
		}
	}
	
	public void reset_current_time () {
		start_time = 0;
	}
	
	public void start_current_time () {
		start_time = TimeUtils.now_in_milliseconds();
	}
	
	public int get_current_time () {
		// Returns 0 until start_current_time runs, then the milliseconds elapsed since that call.
		if (start_time == 0) {
			return 0;
		}
		
		return TimeUtils.elapsed_in_milliseconds (start_time);
	}
	
	protected void apply_no_vrmode () {
		if (text_no_vrmode_object != null) {
			// The notice appears only on devices without a gyro, with text from branding 145.
			if (!Core.get_instance().gyro_supported()) {
				text_no_vrmode_object.SetActive (true);
				
				Text text = text_no_vrmode_object.GetComponent<Text>();
				text.text = ElsatorBranding.get_text(145, true);
			}
		}
	}

	private void update_default_background () {
		// Branding level 6's tag names both the scene object to fill and the fallback resource
		// "files/nofilter/<tag>".
		ElsatorBrandingLevel branding_level = ElsatorBrandingLevel.get (6);
		if (branding_level == null) {
			return;
		}

		GameObject raw_image_object = GameObject.Find (branding_level.tag);
		if (raw_image_object == null) {
			return;
		}

		RawImage raw_image = GameObject.Find (branding_level.tag).GetComponent<RawImage>();
		ElsatorBranding branding = ElsatorBranding.get (6);
		// The branding file's image wins when present; otherwise the bundled texture is used.
		if (branding != null && branding.file != null) {
			branding.file.assign_image (raw_image, true, null);
		} else {
			raw_image.texture = Resources.Load ("files/nofilter/" + branding_level.tag) as Texture2D;
		}
	}
}
