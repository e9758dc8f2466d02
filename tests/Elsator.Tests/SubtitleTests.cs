/*
 * Checks the subtitle parser and its time lookup on one three-block SRT text. Parsing must handle
 * CRLF breaks, a dot before the milliseconds, several text lines and a last block with no blank
 * line. The lookups show that get_active_subtitle only moves forward from the active line, while
 * sync_time repositions it in either direction.
 */
using Xunit;

public class SubtitleTests {
	/// <summary>
	/// Block 2 uses a dot before its milliseconds and spans two text lines; block 3 has no trailing
	/// blank line. For example 00:01:00,000 gives the 60000 checked for block 2's end.
	/// </summary>
	const string srt = "1\r\n00:00:01,000 --> 00:00:02,000\r\nOne\r\n\r\n2\r\n00:00:03.500 --> 00:01:00,000\r\nTwo a\r\nTwo b\r\n\r\n3\r\n00:02:00,000 --> 00:03:00,000\r\nLast without blank line";

	[Fact]
	public void blocks_parse_with_crlf_dot_millis_and_several_text_lines () {
		var s = new ElsatorSubtitle (srt);
		Assert.Equal (1000, s.active_line.start_time);
		Assert.Equal ("One\n", s.get_active_subtitle (1500));
		s.sync_time (4000);
		Assert.Equal (3500, s.active_line.start_time);
		Assert.Equal (60000, s.active_line.end_time);
		Assert.Equal ("Two a\nTwo b\n", s.get_active_subtitle (4000));
		s.sync_time (150000);
		Assert.Equal ("Last without blank line\n", s.get_active_subtitle (150000));
		// 180000 is block 3's end, so no line is active there.
		s.sync_time (180000);
		Assert.Null (s.active_line);
		Assert.Equal ("Only\n", new ElsatorSubtitle ("1\n00:00:01,000 --> 00:00:02,000\nOnly").get_active_subtitle (1000));
		// A block with a time line but no text throws instead of yielding an empty line.
		Assert.Throws<System.ArgumentOutOfRangeException> (() => new ElsatorSubtitle ("1\n00:00:01,000 --> 00:00:02,000\n"));
	}

	[Theory]
	[InlineData (999, "")]
	[InlineData (1000, "One\n")]
	[InlineData (1999, "One\n")]
	public void a_line_shows_from_its_start_until_before_its_end (int ms, string text) {
		Assert.Equal (text, new ElsatorSubtitle (srt).get_active_subtitle (ms));
	}

	[Fact]
	public void at_an_end_the_line_advances_gaps_are_empty_and_sync_goes_back () {
		var s = new ElsatorSubtitle (srt);
		Assert.Equal ("One\n", s.get_active_subtitle (1000));
		Assert.Equal ("", s.get_active_subtitle (2000));
		Assert.Equal ("", s.get_active_subtitle (3000));
		Assert.Equal ("Two a\nTwo b\n", s.get_active_subtitle (3500));
		// Asking for an earlier time after advancing gives no text; only sync_time brings block 1
		// back.
		Assert.Equal ("", s.get_active_subtitle (1500));
		s.sync_time (1500);
		Assert.Equal ("One\n", s.get_active_subtitle (1500));
		s.sync_time (2000);
		Assert.Equal ("", s.get_active_subtitle (2000));
		Assert.Equal ("Two a\nTwo b\n", s.get_active_subtitle (3600));
	}
}
