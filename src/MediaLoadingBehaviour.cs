/*
 * Shows this object's RawImage only while there is active media and that media reports it is not
 * ready, and hides it otherwise, checking every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using ElsatorAPI;

public class MediaLoadingBehaviour : MonoBehaviour
{
	private RawImage image;

	void Start ()
	{
		image = gameObject.GetComponent<RawImage> ();
	} 

	void Update ()
	{
			if(ElsatorMedia.active_media != null){
			if(ElsatorMedia.active_media.is_not_ready()){
				show();
			}else{
				hide();
			}
		}else{
			hide();
		}

	} 
		
	private void hide(){
		if (image != null) {
			image.enabled=false;
		}
	}
	
	private void show(){
		if (image != null) {
			image.enabled=true;
		}
	}

}
