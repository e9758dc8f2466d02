// Stand-in for the Google VR SDK for Unity (GvrViewer, GvrController): the viewer takes its settings and
// draws nothing; the controller's click is the host's button press (one frame).
using UnityEngine;

public class GvrViewer : MonoBehaviour {
    public enum DistortionCorrectionMethod { None, Unity }
    public bool VRModeEnabled { set { } }
    public DistortionCorrectionMethod DistortionCorrection { set { } }
}

public static class GvrController {
    public static bool ClickButtonDown => Engine.button_down;
}
