// Stand-in for the Oculus Utilities for Unity (OVRManager, OVRInput): every button is down in the frame
// of the host's button press.
using UnityEngine;

public class OVRManager : MonoBehaviour { }

public static class OVRInput {
    public enum RawButton { A }
    public enum Button { PrimaryIndexTrigger, PrimaryTouchpad }
    public enum Controller { Active }

    public static bool GetDown(RawButton b, Controller c) => Engine.button_down;
    public static bool GetDown(Button b, Controller c) => Engine.button_down;
}
