/*
 * A world-space yes/no dialog built from the StickDialog prefab. init computes a position from u
 * and v, and create instantiates the prefab hidden, turns it toward the main camera and wires both
 * buttons to on_yes and on_no. Each answer hides the dialog, then runs its stored callback if one
 * is set.
 */
using UnityEngine;
using System;

using UnityEngine.UI;

public class ElsatorDialog {

	public GameObject opened;
	public Action on_next;
	public Action on_cancel;
	public Text text;
	public Vector3 position = Vector3.zero;

	public ElsatorDialog () {
	}

	public ElsatorDialog(float u, float v, GameObject parent){
		this.init(u, v, parent);
	}

	public void init(float u, float v, GameObject parent) {
		this.position = ElravexUtils.uv_to_spherical (400f, u, v);
		this.create (position, parent);
	}

	/// <summary>
	/// Empty in this class, so calling it on a plain ElsatorDialog shows nothing.
	/// </summary>
	public virtual void open(CacheFileRequest request, Action on_next, Action on_cancel) {
		
	}

	public void close(){
		if (this.opened != null) {
			this.opened.SetActive (false);
		}
	}

	public virtual void create(Vector3 position, GameObject parent){
		GameObject prefab = Resources.Load("Prefabs/StickDialog") as GameObject;
		opened = GameObject.Instantiate(prefab, position, Quaternion.identity);
		if (parent != null) {
			opened.transform.SetParent (parent.transform);
		}
		// Set after parenting, so the position is relative to the parent.
		opened.transform.localPosition = position;
		opened.transform.LookAt(Camera.main.transform.position);

		this.text = opened.transform.Find("Text").gameObject.GetComponent<Text>();

		FocusButtonBehaviour no_control = opened.transform.Find("ButtonNo").gameObject.GetComponent<FocusButtonBehaviour>();
		if (no_control != null) {
			no_control.on_pressed_action = (go) => {
				this.on_no();
			};
			Button button = no_control.gameObject.GetComponentInChildren<Button>();
			button.gameObject.SetInstance<ElsatorDialog>(this, false);
		}

		FocusButtonBehaviour yes_control = opened.transform.Find("ButtonYes").gameObject.GetComponent<FocusButtonBehaviour> ();
		if (yes_control != null) {
			yes_control.on_pressed_action = (go) => {
				this.on_yes();
			};
			Button button = yes_control.gameObject.GetComponentInChildren<Button>();
			button.gameObject.SetInstance<ElsatorDialog>(this,false);
		}
		// Starts hidden; close and open toggle visibility instead of recreating the object.
		opened.SetActive (false);
	}

	/// <summary>
	/// Chooses by the name of the pressed object's parent, so the button must sit directly under
	/// ButtonYes or ButtonNo.
	/// </summary>
	public void on_focus_button_pressed(GameObject go){
		if (go.transform.parent.name == "ButtonYes") {
			this.on_yes ();
		}
		if (go.transform.parent.name == "ButtonNo") {
			this.on_no ();
		}
	}

	public virtual void on_yes(){
		Debug.Log ("yes");
		// Hiding first lets the callback reopen the dialog.
		this.close ();
		if (this.on_next != null) {
			this.on_next ();
		}
	}

	public virtual void on_no(){
		Debug.Log ("no");
		this.close ();
		if (this.on_cancel != null) {
			this.on_cancel ();
		}
	}

	public virtual void destroy(){
		if (this.opened != null) {
			UnityEngine.GameObject.Destroy (this.opened);
			// Nulling the reference makes any later close or destroy call do nothing.
			this.opened = null;
		}
	}
}
