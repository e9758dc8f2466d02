/*
 * Draws a fixed development-build warning label on every immediate-mode GUI pass.
 */
using UnityEngine;
using ElsatorAPI;

public class PrototypeIndicator : MonoBehaviour {


	void OnGUI()
	{
		GUILayout.Label(
			"Development version\n" +
			"NOT FOR PUBLISH");
	}

}
