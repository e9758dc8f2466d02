/*
 * A per-button state machine that FocusButtonBehaviour advances once a frame; execute returns the
 * state for the next frame. The Decrease and Increase constructors fire the defocus and focus
 * callbacks. Idle moves to Decrease when the focus turns active, and Decrease moves on to Increase
 * the next frame. Increase fills until full, fires the filled action and moves to Pressed. Pressed
 * restarts filling in continuous mode; with refocus it returns to Decrease once inactive;
 * otherwise it stays.
 */
using UnityEngine;

public class FocusState
{
	protected FocusState next;

	public FocusState() {
	}

	public virtual void init() {
	}

	public virtual FocusState execute(FocusData focus) {
		// No state shown here assigns next, so the base call keeps the current state.
		if (next != null) {
			return next;
		}
		return this;
	}

	public virtual void notify(string message) {
	}
}

public class FocusStateDecrease : FocusState
{
	public FocusStateDecrease(FocusData focus) {
		// Entering this state fires defocus, including the one-frame pass from Idle on the way to
		// Increase.
		focus.do_on_defocus_action ();
	}

	// override
	public override FocusState execute(FocusData focus) {

		if (focus.is_active ()) {
		    return new FocusStateIncrease (focus);
		}
		focus.decrease ();
		// Reaching 0 while inactive ends in Idle; turning active again before that goes back to
		// Increase.
		if (focus.is_unfilled()) {
			return new FocusStateIdle ();
		} else {
			return base.execute(focus);
		}
	}
}

public class FocusStateIdle : FocusState
{
	public override FocusState execute(FocusData focus) {
		if (focus.is_active ()) {
			return new FocusStateDecrease (focus);
		} else {
			return base.execute(focus);
		}
	}
}

public class FocusStateIncrease : FocusState
{
	public FocusStateIncrease(FocusData focus) {
		focus.do_on_focus_action ();
	}

	// override
	public override FocusState execute(FocusData focus) {

		if (!focus.is_active ()) {
			return new FocusStateDecrease (focus);
		}
		focus.increase ();
		if (focus.is_filled()) {
			// In continuous mode this callback has already reset filling and restarted the timer
			// before Pressed sends it back to Increase.
			focus.do_on_filled_action ();
			return new FocusStatePressed ();
		} else {
			return base.execute(focus);
		}
	}
}

public class FocusStatePressed : FocusState
{
	public FocusStatePressed() {
	}
	public override FocusState execute(FocusData focus) {
		if (focus.continuous) {
			return new FocusStateIncrease(focus);
		} else if (focus.refocus) {
			if (!focus.is_active ()) {
				return new FocusStateDecrease(focus);
			}
		}	 
		return base.execute(focus);
	}
}
