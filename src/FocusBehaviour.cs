using UnityEngine;

/// <summary>
/// An element that can hold the focus; while focus is true, buttons depending on it hide and stop
/// filling.
/// </summary>
public class FocusBehaviour : MonoBehaviour {

	public bool focus = false;
}
