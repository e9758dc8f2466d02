/*
 * Startup scene that runs after elsator_awake. It initializes AWS logging, marks Parse as
 * initialized and runs the base rig setup. On Android and iOS, unless skip-home is on, it sends
 * stored cardboard parameters to the Parse installation. Non-dynamic builds go home at once;
 * dynamic builds start a data update, and on_update polls DataManager each frame until it reports
 * initialized, then goes home.
 */
using UnityEngine;

using Parse;

using System.IO;

public class elsator_begin : elsator_base {
	public override void on_awake () {
		// Development builds pass the "dev."-prefixed name as the second argument.
		if (Core.get_instance().is_development()) {
			AWSUtils.get_instance().init ("YOUR_COGNITO_IDENTITY_POOL_ID", "dev.com.elravex.elsator.log");
		} else {
			AWSUtils.get_instance().init ("YOUR_COGNITO_IDENTITY_POOL_ID", "com.elravex.elsator.log");
		}

		base.on_awake();
	}

	public override void on_start () {
		Debug.Log ("get_external_storage_path(): " + file_io_unity.get_instance().get_external_storage_path());


		// Must precede base.on_start, which otherwise skips background and rig setup.
		ParseUtils.get_instance().set_initialized (true);
		base.on_start();

		ElravexDeviceInfo.get_instance().apply_default();
		if (!Core.get_instance().skip_home_enabled() && Core.get_instance().is_android_or_ios()) {
			store_cardboard_profile();
		}
		
		Debug.Log ("Core.get_instance ().is_dynamic ():" + Core.get_instance().is_dynamic ());
		if (!Core.get_instance().is_dynamic()) {
			Core.get_instance().to_home (Core.get_instance().is_editor_mode());
		} else {
			// initialize_started ensures update_data starts only once across scene loads.
			if (!DataManager.get_instance().initialize_started) {
				DataManager.get_instance().initialize_started = true;
				Core.get_instance().update_data();
			}
		}
	}
	
	public override void on_update () {
		base.on_update();
		
		if (Core.get_instance().is_dynamic()) {
			// to_home is called on every frame in which DataManager reports initialized.
			if (DataManager.get_instance().initialized) {
				Core.get_instance().to_home(Core.get_instance().is_editor_mode());
			} else {
				// When no initialization has started yet but data is ready, customizations are
				// applied from the bundle instead.
				if (!DataManager.get_instance().initialize_started && DataManager.get_instance().ready_to_initialize) {
					ElsatorBundle.init_customizes();
				}
			}
		}
	}
	
	private void init_push () {
		ParsePush.ParsePushNotificationReceived += (object sender, ParsePushNotificationEventArgs args) => {
			AndroidJavaClass parsePlugins = new AndroidJavaClass("com.parse.ParseUnityHelper");
			AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject activity = player.GetStatic<AndroidJavaObject>("currentActivity");
			parsePlugins.CallStatic("handleParsePushNotificationReceived", activity, args.StringPayload);
		};
	}
	
	/// <summary>
	/// Reads "Elravex/current_device_params" under external storage. Nothing is sent when that file
	/// is absent.
	/// </summary>
	private void store_cardboard_profile () {
		string externalStoragePath = Path.Combine (file_io_unity.get_instance().get_external_storage_path(), "Elravex");
		string paramsFilepath = Path.Combine (externalStoragePath, "current_device_params");
		
		ElravexDeviceInfo.get_instance().init();
		
		if (File.Exists (paramsFilepath)) {
			byte[] bytes = File.ReadAllBytes (paramsFilepath);
			save_to_parse (bytes);
		}
	}
	
	private void save_to_parse (byte[] bytes) {
		// The raw parameter bytes and SystemInfo fields are always set. The lens, FOV and
		// distortion fields are set only when found is true.
		if (ParseInstallation.CurrentInstallation != null) {
			ParseInstallation.CurrentInstallation["cardboardDeviceParams"] = bytes;
			if (ElravexDeviceInfo.get_instance().found) {
				ParseInstallation.CurrentInstallation["vendor"] = ElravexDeviceInfo.get_instance().vendor;
				ParseInstallation.CurrentInstallation["model"] = ElravexDeviceInfo.get_instance().model;

				ParseInstallation.CurrentInstallation["screenDistance"] = ElravexDeviceInfo.get_instance().screen_to_lense_distance;
				ParseInstallation.CurrentInstallation["separation"] = ElravexDeviceInfo.get_instance().inter_lens_distance;
				ParseInstallation.CurrentInstallation["offset"] = ElravexDeviceInfo.get_instance().tray_bottom_to_lens_height;
				ParseInstallation.CurrentInstallation["has_magnet"] = ElravexDeviceInfo.get_instance().has_magnet;
				
				ParseInstallation.CurrentInstallation["fov_0"] = ElravexDeviceInfo.get_instance().fov_0;
				ParseInstallation.CurrentInstallation["fov_1"] = ElravexDeviceInfo.get_instance().fov_1;
				ParseInstallation.CurrentInstallation["fov_2"] = ElravexDeviceInfo.get_instance().fov_2;
				ParseInstallation.CurrentInstallation["fov_3"] = ElravexDeviceInfo.get_instance().fov_3;
				
				ParseInstallation.CurrentInstallation["distortion_0"] = ElravexDeviceInfo.get_instance().distortion_0;
				ParseInstallation.CurrentInstallation["distortion_1"] = ElravexDeviceInfo.get_instance().distortion_1;
			}
			
			ParseInstallation.CurrentInstallation["deviceModel"] = SystemInfo.deviceModel;
			ParseInstallation.CurrentInstallation["deviceName"] = SystemInfo.deviceName;
			ParseInstallation.CurrentInstallation["deviceId"] = SystemInfo.deviceUniqueIdentifier;
			ParseInstallation.CurrentInstallation["support_gyro"] = SystemInfo.supportsGyroscope;
			ParseInstallation.CurrentInstallation["support_accel"] = SystemInfo.supportsAccelerometer;
			ParseInstallation.CurrentInstallation["timezone_value"] = GlobalizationUtils.get_timezone_value();
			
			// The continuation logs "saved" whether the save succeeded or faulted.
			ParseInstallation.CurrentInstallation.SaveAsync().ContinueWith(t=> {
				Debug.Log ("saved");
			});
		}
	}
	
	private void get_device () {
		
	}
}
