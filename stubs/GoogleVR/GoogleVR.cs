// Stand-in for the Google VR SDK for Unity (GvrViewer, GvrController): holds the values set on it; the
// controller's click is the host's button press (one frame).
using UnityEngine;

public class GvrViewer : MonoBehaviour {
    public enum DistortionCorrectionMethod { None, Unity }
    public bool VRModeEnabled { get; set; } = true;
    public DistortionCorrectionMethod DistortionCorrection { get; set; } = DistortionCorrectionMethod.Unity;
}

public static class GvrController {
    public static bool ClickButtonDown => Engine.button_down;
}
