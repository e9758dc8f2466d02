using Parse;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Process-wide singleton keeping a stack of visited level names for back navigation.
/// </summary>
public class Router {
	protected static Router instance = null;
	
	private Dictionary<string, System.Action> special_routes = new Dictionary<string, System.Action>();
	private Stack<string> histories = new Stack<string> ();
	
	private Router () {
	}
	
	public void navigate (string level_name) {
		Debug.Log ("navigate :" + level_name);
		// The target is pushed before loading, so the top of the stack is always the current
		// level.
		histories.Push (level_name);
		
		if (special_routes.ContainsKey (level_name)) {
			special_routes[level_name].Invoke();
		} else {
			UnityEngine.Application.LoadLevel(level_name);
		}
	}
	
	/// <summary>
	/// Pops the current level, then pops the previous one because navigate pushes it again; with
	/// fewer than two entries Stack.Pop throws.
	/// </summary>
	public void back () {
		histories.Pop();
		navigate (histories.Pop());
	}
	
	/// <summary>
	/// A registered action replaces the scene load for that name; a later call for the same name
	/// overwrites it.
	/// </summary>
	public void set_special_route (string level_name, System.Action action) {
		special_routes[level_name] = action;
	}

	public static Router get_instance () {
		if (instance == null) {
			instance = new Router();
		}
		return instance;
	}
}
