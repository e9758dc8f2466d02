using UnityEngine;
using System;
using System.Collections.Concurrent;

/// <summary>
/// Base of the scene controllers and canvases: forwards the engine messages to public virtuals,
/// sets the frame rate before on_start, and runs work queued from other threads each frame.
/// </summary>
public class parse_base : MonoBehaviour {
	static ConcurrentQueue<Action> main_thread_actions = new ConcurrentQueue<Action>();

	/// <summary>
	/// Thread-safe; the action runs in the next Update of any parse_base.
	/// </summary>
	public static void run_on_main_thread (Action action) {
		if (action != null) {
			main_thread_actions.Enqueue (action);
		}
	}

	static void run_main_thread_actions () {
		// Only what was queued before this frame runs now; actions queued meanwhile wait a frame.
		int count = main_thread_actions.Count;
		Action action;
		while (count-- > 0 && main_thread_actions.TryDequeue (out action)) {
			try {
				action ();
			} catch (Exception e) {
				Debug.LogError (e.ToString ());
			}
		}
	}

	protected void Awake () {
		on_awake ();
	}

	protected void Start () {
		on_target_frame_rate ();
		on_start ();
	}

	protected void Update () {
		run_main_thread_actions ();
		on_update ();
	}

	protected void OnDestroy () {
		on_destroy ();
	}

	protected void OnGUI () {
		on_gui ();
	}

	protected void OnApplicationQuit () {
		on_application_quit ();
	}

	public virtual void on_awake () {
	}

	public virtual void on_start () {
	}

	public virtual void on_update () {
	}

	public virtual void on_destroy () {
	}

	public virtual void on_gui () {
	}

	public virtual void on_application_quit () {
	}

	public virtual void on_target_frame_rate () {
	}
}
