using Parse;

/// <summary>
/// Row of Levels/ElsatorSidebarLevel; the table ships empty and no field is read.
/// </summary>
[ParseClassName("SidebarLevel")]
public class ElsatorSidebarLevel {
	
}
