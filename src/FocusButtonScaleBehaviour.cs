using UnityEngine;

public class FocusButtonScaleBehaviour : MonoBehaviour {
	
	public void OnFocus(FocusData focus) {
		this.gameObject.transform.LookAt (Camera.main.transform.position);
		float ratio = 0f;
		if (focus.current_filling () > 0f) {
			// Scale grows with the filling: 5 at filling 1, 2.5 at 0.5; zero filling gives zero
			// scale.
			ratio = 5f * focus.current_filling ();
		}
		gameObject.transform.localScale = new Vector3 (ratio, ratio, ratio);
	}

	void Start() {
		this.gameObject.transform.LookAt (Camera.main.transform.position);
	}

	public void OnPressed() {
		Destroy (this.gameObject);
	}
}
