using Parse;

/// <summary>
/// Row of Levels/ElsatorDialogLevel; the table ships empty and no field is read.
/// </summary>
[ParseClassName("DialogLevel")]
public class ElsatorDialogLevel {
	
}
