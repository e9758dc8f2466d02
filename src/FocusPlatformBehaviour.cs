/*
 * Deactivates its GameObject at start on Daydream and leaves it active on other platforms.
 */
using UnityEngine;

public class FocusPlatformBehaviour : MonoBehaviour {

	void Start(){
		if (Core.get_instance ().is_daydream ()) {
			this.gameObject.SetActive (false);
		}
	}
}
