/*
 * These tests check gaze focus. A FocusData fills over its speed in seconds while the ray hits it,
 * and a FocusState moves from idle to pressed one frame at a time, calling the fired, focused and
 * defocused callbacks that the fields count. The first test drives the whole player: keypad keys
 * are filled by gaze or pressed by click, a click on nothing goes to Core, and on Daydream only
 * the controller button fires.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FocusTests {
	/// <summary>
	/// xUnit creates a new instance for each test, so these counters start at zero every time.
	/// </summary>
	int fired, focused, defocused;

	/// <summary>
	/// Each FocusData fills in 2 s; refocus and continuous are off unless asked for.
	/// </summary>
	FocusData data (bool refocus = false, bool continuous = false) =>
		new FocusData (null, () => fired++, null, null, _ => focused++, _ => defocused++, 2f, refocus, continuous);

	// Frames of 0.1 s with the ray on (hit) or off the button, as FocusDataManager and
	// FocusButtonBehaviour drive them.
	static FocusState frames (FocusData f, FocusState s, bool hit, float seconds) {
		// The 0.01 margin absorbs float drift so that, for example, 1 s gives exactly ten 0.1 s
		// frames. The hit flag is set before update_active so the state sees the current frame.
		for (float t = 0; t < seconds - 0.01f; t += 0.1f) {
			Engine.step (0.1f);
			f.hit_by_ray = hit;
			f.update_active ();
			s = s.execute (f);
		}
		return s;
	}

	[Fact]
	public void gaze_fills_and_presses_a_key_once_click_fires_the_active_one_and_nothing_goes_to_core () {
		Player.start ();
		Assert.True (Player.until (() => Player.find ("on_streaming") != null && Player.find ("on_download_play") == null));
		Player.run ("look 9.5 3.8");
		Assert.True (Player.until (() => Player.find ("on_input_done") != null));
		var input = Player.find ("input_text").GetComponent<Text> ();
		Player.run ("look -8.9 -3.8");
		// Holding the gaze on a key fills it and types 1.
		Assert.True (Player.until (() => input.text == "1", 3));
		Player.wait (1);
		// Holding on for another second does not type the key again.
		Assert.Equal ("1", input.text);
		Player.run ("look -4.5 -3.8");
		Player.step (); Player.step ();
		// A click presses the key that the gaze is on, without filling it.
		FocusDataManager.get_instance ().on_press ();
		Assert.Equal ("12", input.text);
		int none = 0;
		Core.get_instance ().on_click_none_callback = () => none++;
		// Looking at empty space, a click goes to on_click_none_callback and types nothing.
		Player.run ("look 9.5 60");
		Player.step (); Player.step ();
		FocusDataManager.get_instance ().on_press ();
		Assert.Equal (1, none);
		Assert.Equal ("12", input.text);

		// On Daydream the gaze fills nothing; the controller's button fires what it points at.
		Player.reset ();
		Core.get_instance ().platform = "daydream";
		Engine.load_level ("elsator_awake");
		Assert.True (Player.until (() => Player.find ("on_streaming") != null));
		Player.run ("look 9.5 3.8", "wait 2.5");
		Assert.Null (Player.find ("on_input_done"));
		Player.run ("button", "wait 0.1");
		Assert.NotNull (Player.find ("on_input_done"));
	}

	[Fact]
	public void fills_in_speed_seconds_and_fires_once_while_held () {
		var f = data ();
		var s = frames (f, new FocusStateIdle (), true, 0.95f);
		// Ten frames of 0.1 s against a 2 s fill give at most half.
		Assert.InRange (f.current_filling (), 0.4f, 0.5f);
		Assert.Equal (0, fired);
		// The fill completes during these frames and fires once.
		s = frames (f, s, true, 1.2f);
		Assert.Equal (1, fired);
		// Holding on stays pressed without firing again.
		s = frames (f, s, true, 4f);
		Assert.Equal (1, fired);
		Assert.IsType<FocusStatePressed> (s);
		// Without refocus, leaving and coming back does not fire again.
		frames (f, s, false, 1f);
		frames (f, s, true, 3f);
		Assert.Equal (1, fired);
	}

	[Fact]
	public void leaving_drains_the_fill_back_to_idle_and_returning_resumes () {
		var f = data ();
		var s = frames (f, new FocusStateIdle (), true, 1.05f);
		float half = f.current_filling ();
		s = frames (f, s, false, 0.6f);
		Assert.Equal (2, defocused);
		// Draining runs at the filling rate, so 0.6 s off removes about 0.3 of the fill.
		Assert.InRange (f.current_filling (), half - 0.3f, half - 0.2f);
		// A draining ring shrinks with it.
		new GameObject ("camera") { tag = "MainCamera" }.AddComponent<Camera> ();
		var ring = new GameObject ("ring").AddComponent<FocusButtonScaleBehaviour> ();
		ring.OnFocus (f);
		// The ring's scale is bounded by five times the fill reached before draining.
		Assert.InRange (ring.transform.localScale.x, 0f, 5f * half);
		s = frames (f, s, false, 1f);
		Assert.True (f.is_unfilled ());
		Assert.IsType<FocusStateIdle> (s);
		// Returning for 1.5 s starts again from empty and stays short of the 2 s fill, so nothing
		// fires.
		s = frames (f, s, true, 1.5f);
		Assert.Equal (0, fired);
		Assert.Equal (2, focused);
	}

	/// <summary>
	/// Continuous holding for 6.5 s fires at every full 2 s fill, three times, and a short return
	/// adds none. Refocus fires once on the first hold and again after leaving and holding 2.5 s.
	/// </summary>
	[Theory]
	[InlineData (false, true, 3)]
	[InlineData (true, false, 2)]
	public void continuous_refires_and_refocus_fires_again_after_leaving (bool refocus, bool continuous, int expected) {
		var f = data (refocus, continuous);
		var s = frames (f, new FocusStateIdle (), true, continuous ? 6.5f : 2.5f);
		s = frames (f, s, false, 1.5f);
		frames (f, s, true, continuous ? 0.5f : 2.5f);
		Assert.Equal (expected, fired);
	}

	[Fact]
	public void a_controller_hit_never_fills_but_a_click_fires_only_the_active () {
		var f = data ();
		var other = data ();
		// A FocusData that cannot fill stands for the controller's ray: a hit makes it the active
		// one but never fills it.
		f.fillable = false;
		var s = frames (f, new FocusStateIdle (), true, 3f);
		frames (other, new FocusStateIdle (), false, 0.2f);
		Assert.Equal (0f, f.current_filling ());
		Assert.Equal (0, fired);
		// Only the active FocusData responds to a press, and the other was never hit.
		Assert.True (f.on_press_for_active ());
		Assert.False (other.on_press_for_active ());
		Assert.Equal (1, fired);
	}
}
