using UnityEngine;

public class FocusButtonDefaultBehaviour : MonoBehaviour {

    // Start is called before the first frame update
    void Start()
    {
		// Turns the button toward the camera once; later camera moves are not followed.
		this.gameObject.transform.LookAt (Camera.main.transform.position);
    }
}
