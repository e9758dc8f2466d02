using Parse;

/// <summary>
/// Row of Levels/ElsatorAwsLevel; the table ships empty and no field is read.
/// </summary>
[ParseClassName("AwsLevel")]
public class ElsatorAwsLevel {
	
}
