using UnityEngine;

public class AVProVideoTest : MonoBehaviour {

	public string path = string.Empty;

	// Use this for initialization
	void Start () {
		// GameObject.Find only matches an active object named "sphere"; otherwise go is null.
		GameObject go = GameObject.Find("sphere");

		AVProVideoManager.get_instance().load_and_play(path, true, true, go);

	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
