using System;
using System.Collections.Generic;

/// <summary>
/// Lazily created singleton dispatching named events: one callback per name (a scene that starts
/// again replaces its own), then the same pair goes to LoggingManager.
/// </summary>
public class EventManager {
	protected static EventManager instance = null;

	Dictionary<string, Action<object>> callbacks = new Dictionary<string, Action<object>>();

	private EventManager () {
	}

	public void add_callback (string name, Action<object> callback) {
		lock (callbacks) {
			callbacks [name] = callback;
		}
	}

	public void execute (string name, object data) {
		Action<object> callback = null;
		lock (callbacks) {
			callbacks.TryGetValue (name, out callback);
		}
		if (callback != null) {
			callback (data);
		}
		LoggingManager.get_instance ().execute (name, data);
	}

	public static EventManager get_instance () {
		if (instance == null) {
			instance = new EventManager ();
		}
		return instance;
	}
}
