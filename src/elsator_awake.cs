/*
 * First scene: marks Parse as initialized and makes sure a bundle is cached, copying the streaming
 * asset bundle.txt when no cache exists. Later frames of on_update run Core and config
 * initialization once, then route to the splash movie or to elsator_begin. The flags
 * bundle_solved, next_started, next_completed and next_invoked gate each step, so it runs a single
 * time across frames.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.IO;

public class elsator_awake : elsator_base {
	private bool bundle_solved;
	private bool next_started;
	private bool next_completed;
	private bool next_invoked;
	
	private bool core_init_required;

	public override void on_awake () {
		Debug.Log ("elsator_awake.on_awake");
		base.on_awake();
	}

	public override void on_start () {
		Debug.Log ("elsator_awake.on_start");
		ParseUtils.get_instance().set_initialized (true);
		base.on_start();

		Core.get_instance();
		solve_bundle();
	}
	
	public override void on_update () {
		base.on_update();
		
		if (bundle_solved) {
			if (!next_started) {
				Debug.Log ("next_started");
				next_started = true;
				// Core.init is rerun only when a fresh bundle was copied into the cache by
				// copy_bundle.
				if (core_init_required) {
					Core.get_instance().init();
				}
				// next_completed is set right after this call rather than in the empty callback,
				// so next() runs in this same frame.
				ConfigManager.get_instance().init(() => {});
				next_completed = true;
			}
			
			if (next_completed && !next_invoked) {
				next_invoked = true;
				next();
			}
		}
	}
	
	private void solve_bundle () {
		Debug.Log ("solve_bundle : ");
		if (ElsatorBundle.cache_exist()) {
			Debug.Log ("cache_exist : ");
			bundle_solved = true;
		} else {
			Debug.Log ("copy_bundle : ");
			// The coroutine is started by name, so this string must keep matching the method name.
			StartCoroutine ("copy_bundle");
		}
	}
	
	private IEnumerator copy_bundle () {
		WWW data = new WWW (Path.Combine (Application.streamingAssetsPath, "bundle.txt"));
		yield return data;
		// Both success and error set bundle_solved, so startup always continues. Empty text leaves
		// the cache and core_init_required untouched.
		if (string.IsNullOrEmpty (data.error)) {
			if (data.text != string.Empty) {
				ElsatorBundle.raw_result = data.text;
				ElsatorBundle.save_to_cache();
				core_init_required = true;
			}
		
			bundle_solved = true;
		} else {
			bundle_solved = true;
		}
	}
	
	private void next () {
		// Branding 82 selects a splash video; the editor always skips it and goes straight to
		// elsator_begin.
		ElsatorBranding branding = DataManager.get_instance().brandings.FirstOrDefault (b => b.branding_level_id == 82);
		Debug.Log ("screeen branding : " + branding);
		if (branding != null && branding.file != null && branding.file.element == "video") {
			if (Core.get_instance().is_editor_mode()) {
				Router.get_instance().navigate ("elsator_begin");
			} else {
				Router.get_instance().navigate ("elsator_splash_movie");
			}
		} else {
			Router.get_instance().navigate ("elsator_begin");
		}
	}
}
