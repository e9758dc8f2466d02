using Parse;

/// <summary>
/// Row of Levels/ElsatorLocationLevel; the table ships empty and no field is read.
/// </summary>
[ParseClassName("LocationLevel")]
public class ElsatorLocationLevel {
	
}
