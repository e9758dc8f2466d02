using Parse;

/// <summary>
/// Row of Levels/ElsatorErrorLevel; the table ships empty and no field is read.
/// </summary>
[ParseClassName("ErrorLevel")]
public class ElsatorErrorLevel {
	
}
