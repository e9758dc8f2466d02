using Parse;

/// <summary>
/// Row of Levels/ElsatorResourceLevel; the table ships empty and no field is read.
/// </summary>
[ParseClassName("ResourceLevel")]
public class ElsatorResourceLevel {
	
}
