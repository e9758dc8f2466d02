using Parse;

/// <summary>
/// A font a marker or hotspot text may choose; label is its resource name under files/nofilter/.
/// </summary>
[ParseClassName("FontLevel")]
public class ElsatorFontLevel {
	[ParseFieldName("font_level_id")]
	public int font_level_id;

	[ParseFieldName("label")]
	public string label = string.Empty;
}
