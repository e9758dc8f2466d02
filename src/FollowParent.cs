using UnityEngine;

public class FollowParent : MonoBehaviour {

	public GameObject parent;

    // Update is called once per frame
    void Update()
    {
		// Copies only the local rotation; position and scale are left unchanged.
		this.gameObject.transform.localRotation = parent.transform.localRotation;
    }
}
