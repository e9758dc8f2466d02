using Parse;

/// <summary>
/// Row of Levels/ElsatorAddonLevel; the table ships empty and no field is read.
/// </summary>
[ParseClassName("AddonLevel")]
public class ElsatorAddonLevel {
	
}
