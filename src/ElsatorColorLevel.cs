using Parse;

/// <summary>
/// Row of Levels/ElsatorColorLevel; the table ships empty and no field is read.
/// </summary>
[ParseClassName("ColorLevel")]
public class ElsatorColorLevel {
	
}
