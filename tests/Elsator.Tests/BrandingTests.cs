/*
 * These tests cover the branding screens shown before the viewer and the readers for branding
 * values. at_home starts the example tour and waits for its home template canvas. The tests then
 * move through brandings by gaze, by events or by on_next_branding, and check the active branding,
 * the active media and the loaded level. The last tests link small bundles with TestData and check
 * the fallbacks of get_float, get_text and get_bool, and number parsing on a comma decimal locale.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class BrandingTests {
	// The example tour on its home template screen.
	static void at_home () {
		Player.start ();
		Assert.True (Player.until (() => Player.find ("canvas_download_or_streaming(Clone)") != null));
	}

	/// <summary>
	/// This throws a NullReferenceException if no media is active.
	/// </summary>
	static string media_id => ElsatorMedia.active_media._id;

	[Fact]
	public void template_screens_come_in_order_then_the_viewer_on_the_first_media () {
		at_home ();
		Assert.Equal ("branding_home_download", ElsatorBranding.active_branding._id);
		Assert.Equal ("template_media", media_id);
		// Holding the gaze 3 s on the home screen's button presses it and moves on to the auth
		// branding.
		Player.run ("look 9.5 3.8", "wait 3");
		Assert.True (Player.until (() => Player.find ("canvas_auth(Clone)") != null));
		Assert.Equal ("branding_auth", ElsatorBranding.active_branding._id);
		// The home canvas is destroyed once the auth screen opens.
		Assert.Null (Player.find ("canvas_download_or_streaming(Clone)"));
		// Executing on_input_done through EventManager acts like pressing OK and ends the last
		// branding.
		EventManager.get_instance ().execute ("on_input_done", null);
		Assert.True (Player.until (() => media_id == "media_lobby" && Player.find ("canvas_auth(Clone)") == null));
		// The viewer runs in the elsator_cinema level.
		Assert.Equal ("elsator_cinema", Application.loadedLevelName);
	}

	/// <summary>
	/// Only template 3 in dual view skips the auth template and starts the viewer on media_lobby;
	/// the other three rows keep template_media while auth is active.
	/// </summary>
	[Theory]
	[InlineData (false, 2, "template_media")]
	[InlineData (true, 2, "template_media")]
	[InlineData (false, 3, "template_media")]
	[InlineData (true, 3, "media_lobby")]
	public void next_branding_skips_template_3_in_dual_view (bool dual_view, int template, string media) {
		at_home ();
		DataManager.get_instance ().before_brandings[1].template_level_id = template;
		Core.get_instance ().dual_view = dual_view;
		ElsatorBranding.on_next_branding ();
		// One step lets the branding change take effect.
		Player.step ();
		Assert.Equal ("branding_auth", ElsatorBranding.active_branding._id);
		Assert.Equal (media, media_id);
	}

	/// <summary>
	/// After the last branding, a template_media in view is replaced by the first real media,
	/// media_lobby, while a real media such as media_garden stays.
	/// </summary>
	[Theory]
	[InlineData ("template_media", "media_lobby")]
	[InlineData ("media_garden", "media_garden")]
	public void after_the_last_branding_the_viewer_keeps_a_real_media_else_starts_at_the_first (string active, string expected) {
		at_home ();
		var data = DataManager.get_instance ();
		ElsatorBranding.active_branding = data.before_brandings.Last ();
		ElsatorMedia.active_media = active == "template_media" ? ElsatorBranding.active_branding.template_media : data.medias.First (m => m._id == active);
		ElsatorBranding.on_next_branding ();
		Assert.True (Player.until (() => media_id == expected && Player.find ("canvas_auth(Clone)") == null));
	}

	/// <summary>
	/// With the home template not skipped and no media active, navigating to the next branding must
	/// create a new viewer rather than reuse the current one.
	/// </summary>
	[Fact]
	public void a_branding_screen_opens_before_any_media_when_home_is_not_skipped () {
		at_home ();
		ElsatorTemplateLevel.get_home_template ().app_3d = false;
		ElsatorMedia.active_media = null;
		var viewer = elsator_cinema.active;
		ElsatorBranding.active_branding.get_next ().navigate ();
		Assert.True (Player.until (() => elsator_cinema.active != viewer && elsator_cinema.active != null));
	}

	[Fact]
	public void numbers_in_texts_read_the_same_on_a_comma_decimal_locale () {
		// Branding level 176 holds the text 0.5, and level 105 has empty text.
		TestData.link (TestData.bundle (brandings: "{'_id': 'd', 'branding_level_id': 176, 'text': '0.5'}, {'_id': 'e', 'branding_level_id': 105, 'text': ''}"));
		var culture = CultureInfo.CurrentCulture;
		try {
			// de-DE uses a comma as its decimal separator, so parsing that depends on the culture
			// would misread "0.5".
			CultureInfo.CurrentCulture = new CultureInfo ("de-DE");
			Assert.Equal (0.5f, ElsatorBranding.get_float (176, 0));
			// Empty text falls back to the given default of 2.
			Assert.Equal (2f, ElsatorBranding.get_float (105, 2));
			// The alpha 0.5 in rgba text must also parse to 0.5 under de-DE.
			Assert.Equal (new Color (1, 0, 0, 0.5f), new ElsatorBaseReader ().text_to_color ("rgba(255,0,0,0.5)"));
		} finally {
			// The culture is restored so later tests parse numbers as before.
			CultureInfo.CurrentCulture = culture;
		}
	}

	/// <summary>
	/// Level 145 returns its branding text either way. Level 257 has no branding and returns the
	/// placeholder Enter your ID only when a default is wanted. Level 9999 has neither and returns
	/// an empty string.
	/// </summary>
	[Theory]
	[InlineData (145, true, "Custom")]
	[InlineData (145, false, "Custom")]
	[InlineData (257, true, "Enter your ID")]
	[InlineData (257, false, "")]
	[InlineData (9999, true, "")]
	public void get_text_gives_the_branding_text_else_the_level_placeholder (int id, bool want_default, string expected) {
		TestData.link (TestData.bundle (brandings: "{'_id': 'b', 'branding_level_id': 145, 'text': 'Custom'}"));
		Assert.Equal (expected, ElsatorBranding.get_text (id, want_default));
		// The overload that takes a string returns that string whenever no branding text exists.
		Assert.Equal (id == 145 ? "Custom" : "given", ElsatorBranding.get_text (id, "given"));
	}

	/// <summary>
	/// Level 294 is switched off and reads false even with a true default. Level 110 has no enable
	/// field and still reads true. Level 56 is absent, so it returns the default.
	/// </summary>
	[Theory]
	[InlineData (294, true, false)]
	[InlineData (110, false, true)]
	[InlineData (56, false, false)]
	[InlineData (56, true, true)]
	public void get_bool_gives_the_branding_switch_else_the_default (int id, bool default_value, bool expected) {
		TestData.link (TestData.bundle (brandings: "{'_id': 'off', 'branding_level_id': 294, 'enable': false}, {'_id': 'on', 'branding_level_id': 110}"));
		Assert.Equal (expected, ElsatorBranding.get_bool (id, default_value));
	}
}
