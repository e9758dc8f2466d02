using Parse;

/// <summary>
/// Row of Levels/ElsatorGradeLevel; the table ships empty and no field is read.
/// </summary>
[ParseClassName("GradeLevel")]
public class ElsatorGradeLevel {
	
}
