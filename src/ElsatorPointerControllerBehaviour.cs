using UnityEngine;

/// <summary>
/// Controller pointer of the FocusDataManager. Its target is the controller's pointer object, or
/// null when no controller is connected, so that only the gaze ray is cast.
/// </summary>
public class ElsatorPointerControllerBehaviour : MonoBehaviour {

	public GameObject pointer;

	public GameObject target () {
		if (pointer != null && pointer.activeInHierarchy)
			return pointer;
		return null;
	}
}
