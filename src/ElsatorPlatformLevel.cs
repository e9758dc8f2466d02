using Parse;

/// <summary>
/// Row of Levels/ElsatorPlatformLevel; the table ships empty and no field is read.
/// </summary>
[ParseClassName("PlatformLevel")]
public class ElsatorPlatformLevel {
	
}
