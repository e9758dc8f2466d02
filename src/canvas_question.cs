using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows ElsatorQuestion.active_question with one focus button per choice. The buttons are named
/// "on_choice_N", so a press raises that event; the choice is submitted and the canvas closes.
/// </summary>
public class canvas_question : canvas_base {

	ElsatorQuestion question;

	public override void on_start () {

		base.on_start ();

		question = ElsatorQuestion.active_question;
		init_events ();
		init_ui ();
	}

	void init_events () {

		// Six buttons, as a question holds choice_0 to choice_5.
		for (int i = 0; i < 6; i++) {
			int index = i;
			EventManager.get_instance ().add_callback ("on_choice_" + i, (object d) => {

				this.on_choice (index);

			});
		}
	}

	void init_ui () {

		gameObject.find_from_children ("question_text").GetComponent<Text> ().text = question != null ? question.question : string.Empty;

		for (int i = 0; i < 6; i++) {
			GameObject choice = gameObject.find_from_children ("on_choice_" + i);
			bool shown = question != null && i < question.choice_count;
			choice.SetActive (shown);
			if (shown)
				choice.GetComponentInChildren<Text> ().text = question.get_choice_text_by_index (i);
		}
	}

	void on_choice (int index) {

		if (question == null)
			return;

		// submit reads the choice text from active_question, so it is cleared only afterwards.
		question.submit ("choice_" + index, index);
		question = null;
		ElsatorQuestion.active_question = null;

		// In world space the cinema keeps the canvas under "canvas_question_parent"; that goes too.
		GameObject top = transform.parent != null ? transform.parent.gameObject : gameObject;
		Destroy (top);
	}
}
