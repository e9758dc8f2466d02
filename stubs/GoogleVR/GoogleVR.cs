// Stand-in for the Google VR SDK for Unity (GvrViewer, GvrController): holds the values set on it.
using UnityEngine;

public class GvrViewer : MonoBehaviour {
    public enum DistortionCorrectionMethod { None, Unity }
    public bool VRModeEnabled { get; set; } = true;
    public DistortionCorrectionMethod DistortionCorrection { get; set; } = DistortionCorrectionMethod.Unity;
}

public static class GvrController {
    // Daydream controller click this frame; set by a host or test in place of the controller.
    public static bool ClickButtonDown { get; set; }
}
