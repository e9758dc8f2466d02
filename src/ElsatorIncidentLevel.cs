using Parse;

/// <summary>
/// Row of Levels/ElsatorIncidentLevel; the table ships empty and no field is read.
/// </summary>
[ParseClassName("IncidentLevel")]
public class ElsatorIncidentLevel {
	
}
