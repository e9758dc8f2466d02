/// <summary>
/// Lazily created singleton holding whether Parse has been marked initialised.
/// </summary>
public class ParseUtils {
	protected static ParseUtils instance = null;

	bool initialized = false;

	private ParseUtils () {
	}

	public void set_initialized (bool initialized) {
		this.initialized = initialized;
	}

	public bool is_initialized () {
		return initialized;
	}

	public static ParseUtils get_instance () {
		if (instance == null) {
			instance = new ParseUtils ();
		}
		return instance;
	}
}
