/*
 * A center loading indicator. When Core displays the circle center, it registers with
 * FocusDataManager, which sends it the highest filling among all focuses as a float every frame;
 * otherwise it deactivates itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class FocusButtonLoadingBehaviour : MonoBehaviour {
	private Image image;

	// Use this for initialization
	void Start () {
		if(Core.get_instance().display_circle_center)
		{
			image = this.gameObject.GetComponent<Image>();
			FocusDataManager.get_instance ().loadings.Add (this.gameObject);
		} else {
			this.gameObject.SetActive (false);
		}
	}	

	public void OnFocus(float focus) {
		if (image == null) {
			return;
		}

		image.fillAmount = focus;
	}		
}
