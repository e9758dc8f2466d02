using Parse;

/// <summary>
/// Row of Levels/ElsatorStoreLevel; the table ships empty and no field is read.
/// </summary>
[ParseClassName("StoreLevel")]
public class ElsatorStoreLevel {
	
}
