using Parse;

/// <summary>
/// Row of Levels/ElsatorCategoryLevel; the table ships empty and no field is read.
/// </summary>
[ParseClassName("CategoryLevel")]
public class ElsatorCategoryLevel {
	
}
