using Parse;

/// <summary>
/// Row of Levels/ElsatorSettingLevel; the table ships empty and no field is read.
/// </summary>
[ParseClassName("SettingLevel")]
public class ElsatorSettingLevel {
	
}
