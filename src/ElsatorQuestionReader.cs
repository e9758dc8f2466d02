/*
 * Reader record mirroring ElsatorQuestion's fields: a timing tag, the question, a choice count
 * defaulting to 2 and six choice strings.
 */
using UnityEngine;

public class ElsatorQuestionReader : ElsatorBaseReader{
   	
	public string type = "Question";
	public string timing = string.Empty;
	public string question = string.Empty;
	public int choice_count = 2;
	public string choice_0 = string.Empty;
	public string choice_1 = string.Empty;
	public string choice_2 = string.Empty;
	public string choice_3 = string.Empty;
	public string choice_4 = string.Empty;
	public string choice_5 = string.Empty;
}
