/*
 * Live question element built on ElsatorBase3d: question text, a choice count, up to six choice
 * strings and a timing tag. set_should_ask toggles a flag. submit passes the answer to
 * LoggingManager together with the text of the chosen option, which is looked up on the static
 * active_question.
 */
using Google.ProtocolBuffers;
using brivivo;

public class ElsatorQuestion : ElsatorBase3d
{
    public bool should_ask = false;

    public string timing = string.Empty;
    public string question = string.Empty;
    public int choice_count = 2;
    public string choice_0 = string.Empty;
    public string choice_1 = string.Empty;
    public string choice_2 = string.Empty;
    public string choice_3 = string.Empty;
    public string choice_4 = string.Empty;
    public string choice_5 = string.Empty;

    public static ElsatorQuestion active_question = null;

    public void set_should_ask(bool enable)
    {
        should_ask = enable;
    }


    public void submit(string choice_key, int choice_index)
    {
        // The logged choice text is read from ElsatorQuestion.active_question, not from this
        // instance, so that static must be set before submit is called.
        LoggingManager.get_instance().question_answer(this.hash,this.question, choice_key, get_choice_text_by_index(choice_index), timing);
    }

    public string get_choice_text_by_index(int index)
    {
        // Indexes 0 to 5 map to choice_0 to choice_5; any other index, negative ones included,
        // returns an empty string.
        switch(index)
        {
            case 0:
                return ElsatorQuestion.active_question.choice_0;
            case 1:
                return ElsatorQuestion.active_question.choice_1;
            case 2:
                return ElsatorQuestion.active_question.choice_2;
            case 3:
                return ElsatorQuestion.active_question.choice_3;
            case 4:
                return ElsatorQuestion.active_question.choice_4;
            case 5:
                return ElsatorQuestion.active_question.choice_5;
        }
        return string.Empty;
    }
}
