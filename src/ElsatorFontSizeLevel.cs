using Parse;

/// <summary>
/// Row of Levels/ElsatorFontSizeLevel; the table ships empty and no field is read.
/// </summary>
[ParseClassName("FontSizeLevel")]
public class ElsatorFontSizeLevel {
	
}
