using Parse;

/// <summary>
/// Base of the Parse-backed models: each instance wraps its own backing Parse object, named after
/// the model class.
/// </summary>
public class ParseModelBase {
	public ParseObject parse_object;

	public ParseModelBase () {
		parse_object = new ParseObject (GetType ().Name);
	}
}
