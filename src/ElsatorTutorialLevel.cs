/*
 * Declares an empty type bound to the Parse class "TutorialLevel".
 */
using Parse;

[ParseClassName("TutorialLevel")]
public class ElsatorTutorialLevel {
	
}
