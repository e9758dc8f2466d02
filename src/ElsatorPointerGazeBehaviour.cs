using UnityEngine;

/// <summary>
/// Gaze pointer of the FocusDataManager. With no pointer object the gaze ray goes through the
/// centre of the main camera's view.
/// </summary>
public class ElsatorPointerGazeBehaviour : MonoBehaviour {

	public GameObject pointer;

	public GameObject target () {
		if (pointer != null && pointer.activeInHierarchy)
			return pointer;
		return null;
	}
}
