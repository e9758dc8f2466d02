using Parse;

/// <summary>
/// Row of Levels/ElsatorFeatureLevel; the table ships empty and no field is read.
/// </summary>
[ParseClassName("FeatureLevel")]
public class ElsatorFeatureLevel {
	
}
