/*
 * Holds one button's focus progress: a filling from 0 to 1 that grows from one timestamp while
 * active and shrinks from another while inactive, at 1/speed per second. hit_by_ray and fillable
 * are written from outside each frame, and update_active turns them into active. FocusState calls
 * increase, decrease and the do_* actions as it changes state. The constructor callbacks tell a
 * button about filling, emptying, completion and focus changes.
 */
using System;
using UnityEngine;

public class FocusData
{
	private	bool active;
	private float filling;
	/// <summary>
	/// Lets filling resume from where it stopped when the direction flips, rather than from 0 or 1.
	/// </summary>
	private float filling_start; // The filling before state change.

	private float min = 0.0f;
	private float max = 1.0f;

    public Collider collider;

	private int activate_time;
	private int deactivate_time; 

	public bool refocus; //If new hit just re-execute on_focus_action. 
	public bool continuous;
	/// <summary>
	/// When false, set_active leaves the timers alone and increase holds filling at 0, so only a
	/// press completes the focus.
	/// </summary>
	public bool fillable = true;
    public bool hit_by_ray;

	private Action on_filled_action;
	private Action<FocusData> on_filling_action;
	private Action<FocusData> on_defilling_action;
	private Action<FocusData> on_focus_action;
	private Action<FocusData> on_defocus_action;

    private float speed = 2f;

    public FocusData(Collider collider, Action on_filled_action = null, Action<FocusData> on_filling_action  = null, Action<FocusData> on_defilling_action = null, Action<FocusData> on_focus_action  = null, Action<FocusData> on_defocus_action = null, float speed = 2f, bool refocus = false, bool continuous = false) {
        this.collider = collider;

		this.on_filled_action = on_filled_action;
		this.on_filling_action = on_filling_action;
		this.on_defilling_action = on_defilling_action;
		this.on_focus_action = on_focus_action;
		this.on_defocus_action = on_defocus_action;
        this.speed = speed;
		this.refocus = refocus;
		this.continuous = continuous;
	}

	/// <summary>
	/// Hits are found but the result is never stored, so this call leaves hit_by_ray and active
	/// unchanged.
	/// </summary>
	public void update() {
		Ray ray = Camera.main.ViewportPointToRay (new Vector3 (0.5f, 0.5f, 0));
		RaycastHit[] hits = Physics.RaycastAll (ray);

		bool is_hit = false;
		foreach (RaycastHit hit in hits)
		{ 
			if (hit.collider == collider) 
			{
				is_hit = true;
				break;
			}
		}
	}

	/// <summary>
	/// Changes active only on an edge of hit_by_ray, so the timers restart only when the ray enters or
	/// leaves.
	/// </summary>
	public void update_active() {
		bool active = is_active();
		if (hit_by_ray && !active) {
			set_active (true);
		} else if (!hit_by_ray && active) {
			set_active (false);
		}
	}

	public bool is_active() {
		return active;
	}

	public void set_active(bool active) {
		this.active = active;
        if (fillable)
        {
            // Both directions restart from the current value: leaving at 0.4 makes decrease count
            // down from 0.4.
            if (active)
            {
                filling_start = current_filling(); //save filling
                activate_time = TimeUtils.now_in_milliseconds();
            }
            else
            {
                filling_start = current_filling(); //save filling
                deactivate_time = TimeUtils.now_in_milliseconds();
            }
        }
	}

	public void increase() {
        if (fillable)
        {
		  // With speed 2 and filling_start 0.2, 1000 ms later filling is 0.2 + 1.0/2 = 0.7. Past
		  // max it clamps and skips on_filling_action that call; exactly 1.0 still reports.
		  filling = filling_start + (TimeUtils.elapsed_in_milliseconds(activate_time) / 1000.0f) / speed;
		  if (filling > max) {
		  	filling = max;
		  } else if (on_filling_action != null) {
                on_filling_action(this);
            }
        }
        else
        {
            reset_filling();
        }
	}

	public void decrease() {
        if (fillable)
        {
		  // Same rate downward: from 0.6 with speed 2, 600 ms gives 0.3. Below 0 it clamps, and
		  // the defilling callback runs on every call, clamped or not.
		  filling = filling_start - (TimeUtils.elapsed_in_milliseconds(deactivate_time) / 1000.0f) / speed;
		  if (filling < min) {
		  	filling = min;
		  }
		  if (on_defilling_action != null) {
                on_defilling_action(this);
		  }
        }
	}

	public void reset_filling() {
		filling = 0.0f;
	}


	public float current_filling() {
		return filling;
	}

	public bool is_filled() {
		if (filling >= max) {
			return true;
		}
		return false;
	}

	public bool is_unfilled() {
		if (filling <= min) {
			return true;
		}
		return false;
	}

	public string debug_print() {
		return "Active: " + active + " Fill: " + filling + " continuous: " + continuous;
	}

	public void do_on_filled_action() {
		if (on_filled_action != null) {
			// With no on_filled_action nothing happens, not even this reset. Continuous mode
			// restarts from zero with a fresh activate_time, so the focus fills again while it
			// stays active.
			if (continuous) {
				reset_filling ();
				set_active (true);
			}
			on_filled_action ();
		}
	}

	public void do_on_focus_action() {
        Debug.Log ("do_on_focus_action");
		if (on_focus_action != null) {
			on_focus_action (this);
		}
	}

	public void do_on_defocus_action() {
        Debug.Log ("do_on_defocus_action");
		if (on_defocus_action != null) {
			on_defocus_action (this);
		}
	}

	/// <summary>
	/// FocusDataManager.on_press uses this: an active focus completes at once, whatever its
	/// filling.
	/// </summary>
	public bool on_press_for_active() {
		if (is_active ()) {
			do_on_filled_action ();
			return true;
		}
		return false;
	}
}
