using Parse;

/// <summary>
/// Row of Levels/ElsatorLinkLevel; the table ships empty and no field is read.
/// </summary>
[ParseClassName("LinkLevel")]
public class ElsatorLinkLevel {
	
}
