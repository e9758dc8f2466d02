// Stand-in for the Oculus Utilities for Unity (OVRManager, OVRInput): no headset; buttons reported
// down are the ones a host or test puts in OVRInput.pressed.
using System.Collections.Generic;
using UnityEngine;

public class OVRManager : MonoBehaviour { }

public static class OVRInput {
    public enum RawButton { None, A, B, X, Y, Back }
    public enum Button { None, One, Two, Back, PrimaryIndexTrigger, PrimaryTouchpad }
    public enum Controller { None, Touchpad, Remote, Active }

    public static readonly HashSet<object> pressed = new HashSet<object>();
    public static bool GetDown(RawButton b, Controller c = Controller.Active) => pressed.Contains(b);
    public static bool GetDown(Button b, Controller c = Controller.Active) => pressed.Contains(b);
}
