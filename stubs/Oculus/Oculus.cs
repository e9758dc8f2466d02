// Stand-in for the Oculus Utilities for Unity (OVRManager, OVRInput): no headset, so no button is
// ever down.
using UnityEngine;

public class OVRManager : MonoBehaviour { }

public static class OVRInput {
    public enum RawButton { A }
    public enum Button { PrimaryIndexTrigger, PrimaryTouchpad }
    public enum Controller { Active }

    public static bool GetDown(RawButton b, Controller c) => false;
    public static bool GetDown(Button b, Controller c) => false;
}
