/*
 * Static helpers for stereo and 360 video screens. classify guesses a VRType first from file-name
 * markers and, failing that, by comparing pixels between image halves. load_screen_object maps a
 * VRType and eye to a screen prefab under Resources, and get_vr_mode_icon_path maps a VRType to an
 * icon path. set_layer applies a layer to a whole object hierarchy. A device-name list decides
 * distortion-correction support, and get_vr_mode_from_string parses a stored mode name.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class VRUtils
{
    /// <summary>
    /// These layer numbers are public, static and not readonly, so any caller can change them at
    /// runtime.
    /// </summary>
    public static int left_eye_layer_id = 20;
    public static int right_eye_layer_id = 21;

    /// <summary>
    /// Member names, spelling included, are the strings that get_vr_mode_from_string accepts, so
    /// renaming a member breaks parsing of stored names.
    /// </summary>
    public enum VRType {
        Single,
        Single180,
        LeftRight,
        TopBottom,
        Spherical,
        LeftRight180,
        TopBottom180,
        LeftRightSpherial,
        TopBottomSpherial,
        SphericalFacebook,
        SphericalFacebookDual,
        SphericalCube,
        SphericalPyramid,
        cubic_3d_sbs,
        cubic_3d_stack,
        fisheye_dual
    };

    public enum VREye {
        Left,
        Right
    };

    public enum VRHeadTrakingMode {
        Rich,
        RichRollKiller,
        Simple,
        Nothing
    };

    /// <summary>
    /// The larger half-difference sum must exceed the smaller by more than this factor before
    /// classify reports a stereo layout.
    /// </summary>
    private static float threshold = 2.0f;

    /// <summary>
    /// Paths are relative to a Resources folder and have no extension, as Resources.Load expects.
    /// </summary>
    private static string screen_single_model       = "Models/screens/screen_single";
    private static string screen_left_model         = "Models/screens/screen_left";
    private static string screen_right_model        = "Models/screens/screen_right";
    private static string screen_top_model          = "Models/screens/screen_top";
    private static string screen_bottom_model       = "Models/screens/screen_bottom";
    private static string half_sphere               = "Models/screens/half_sphere";
    private static string half_sphere_left          = "Models/screens/half_sphere_left";
    private static string half_sphere_right         = "Models/screens/half_sphere_right";
    private static string half_sphere_top           = "Models/screens/half_sphere_top";
    private static string half_sphere_bottom        = "Models/screens/half_sphere_bottom";
    private static string sphere_model              = "Models/screens/sphere";
    private static string sphere_top                = "Models/screens/sphere_top";
    private static string sphere_bottom             = "Models/screens/sphere_bottom";
    private static string sphere_box                = "Models/screens/spherical_box";
    private static string sphere_pyramid            = "Models/screens/spherical_pyramid";
    private static string cubic_3d_sbs_left_model   = "Models/screens/cubic_3d_sbs_left";
    private static string cubic_3d_sbs_right_model  = "Models/screens/cubic_3d_sbs_right";
    private static string cubic_3d_stack_left_model = "Models/screens/cubic_3d_stack_left";
    private static string cubic_3d_stack_right_model= "Models/screens/cubic_3d_stack_right";
    private static string fisheye_dual_model        = "Models/screens/fisheye_dual";

    /// <summary>
    /// Recurses through every descendant, because setting a parent's layer does not change the
    /// layers of its children.
    /// </summary>
    public static void set_layer(GameObject gameobject, int layer) {
        gameobject.layer = layer;
        foreach (Transform child in gameobject.transform) {
            set_layer (child.gameObject, layer);
        }
    }

    private int classify_count = 256;

    /// <summary>
    /// Name rules run in a fixed order, so the first matching substring wins. Matching is
    /// case-sensitive, except that both SBS and sbs are checked.
    /// </summary>
    public static VRType classify(Texture2D image, string path = "") {
        // use the file name to classify, this will be more realiable
        if (path.Contains ("360_3D"))
            return VRType.TopBottomSpherial;
        if (path.Contains ("RealPorn")){
            if (path.Contains ("GearVR")){
                return VRType.TopBottom180;
            }else{
                return VRType.LeftRight180;
            }
        }
        if (path.Contains ("ScareCampaign"))
            return VRType.TopBottomSpherial;
        // For example, dive_360.mp4 gives Spherical. dive_360_3d.mp4 also gives Spherical, because
        // the 3D check is case-sensitive.
        if (path.Contains ("360") ) {
            if (path.Contains ("3D"))
                return VRType.TopBottomSpherial;
            else
                return VRType.Spherical;
        }
        // For example, clip_180_sbs.mp4 gives LeftRight180 and clip_180.mp4 gives Single180. A
        // name containing both 360 and 180 was already taken by the 360 rule.
        if (path.Contains ("180")) {
            if (path.Contains ("SBS") || path.Contains ("sbs"))
                return VRType.LeftRight180;
            else
                return VRType.Single180;
        }
        // A 3D marker without SBS falls back to the over-under layout.
        if (path.Contains ("3D")) {
            if (path.Contains ("SBS") || path.Contains ("sbs"))
                return VRType.LeftRight;
            else
                return VRType.TopBottom;
        }


        // if image is not valid, just fallback to single
        if (image == null)
            return VRType.Single;

        // Integer division means that with an odd size the last column or row is never sampled;
        // width 1921 gives half 960, and the highest sampled x is 1919.
        int half_width = image.width / 2;
        int half_height = image.height / 2;

        // check the image value
        float x_diff = 0.0f;
        float y_diff = 0.0f;
        // GetPixel throws on a texture that is not readable, so one probe read decides whether
        // pixel analysis can run at all.
        try{
            Color dummy = image.GetPixel (0, 0);
        }catch{
            return VRType.Single;
        }

        // Takes 300 random points in the top-left quadrant. Each is compared with the same point
        // shifted right by half the width (x_diff) and down by half the height (y_diff), adding up
        // squared RGB distances.
        for (int i = 0; i < 300; ++i) {
            int x = Random.Range (0, half_width);
            int y = Random.Range (0, half_height);

            // Random.Range with int arguments excludes its maximum, so x stays below half_width
            // and the shifted reads stay inside the texture.
            Color p1 = image.GetPixel (x, y);        
            Color p2 = image.GetPixel (x + half_width, y);
            Color p3 = image.GetPixel (x, y + half_height);
            Vector3 v1 = new Vector3 (p1.r, p1.g, p1.b);
            Vector3 v2 = new Vector3 (p2.r, p2.g, p2.b);
            Vector3 v3 = new Vector3 (p3.r, p3.g, p3.b);
            x_diff += (v1 - v2).sqrMagnitude;
            y_diff += (v1 - v3).sqrMagnitude;
        }

        float alpha = 0.0f;
        for (int i = 0; i < image.height; ++i) {
            Color p1 = image.GetPixel (0, i);
            Color p2 = image.GetPixel (image.width - 1, i);
            Vector3 v1 = new Vector3 (p1.r, p1.g, p1.b);
            Vector3 v2 = new Vector3 (p2.r, p2.g, p2.b);
            alpha += (v1 - v2).sqrMagnitude;
        }

        // Matching halves give a small sum. If left and right match, x_diff is small and
        // y_diff/x_diff is large, so the result is LeftRight; for example, x_diff 30 and y_diff 90
        // give a ratio of 3, which is above 2. With y_diff 50 the ratio is 1.67, so the result is
        // Single. If both sums are 0, the ratio is NaN and the result is also Single.
        if (x_diff > y_diff) {
            if (x_diff / y_diff > threshold){ 
                return VRType.TopBottom;
            }
        } else {
            if (y_diff / x_diff > threshold){
                return VRType.LeftRight;
            }
        }
        return VRType.Single;
    }

    /// <summary>
    /// Entries must match SystemInfo.deviceName exactly, case included; any other name, an unknown
    /// one too, counts as supported.
    /// </summary>
    private static List<string> black_list = new List<string>() { "samsung GT-I9100", 
                                                                    "samsung GT-I9300", 
                                                                    "HUAWEI HUAWEI P6-U06" };
    public static bool is_support_distortion_correction() {
        var device_name = SystemInfo.deviceName;

        if (black_list.Contains(device_name))
            return false;

        return true;
    }

    /// <summary>
    /// Enum.Parse here is case-sensitive and throws on a name that is not a member. Numeric strings
    /// also parse, even when they are out of range.
    /// </summary>
    public static VRType get_vr_mode_from_string(string mode_string) {
        return (VRType)System.Enum.Parse (typeof(VRType), mode_string);
    }

    /// <summary>
    /// Types without a case fall back to the single icon. These are LeftRightSpherial, the
    /// Facebook, cube and pyramid variants, cubic_3d_sbs, cubic_3d_stack and fisheye_dual, so
    /// fisheye_dual gives Textures/filtered/icons/icon_video_single.
    /// </summary>
    public static string get_vr_mode_icon_path(VRType t) {
        string dir = "Textures/filtered/icons/";
        string filename = "icon_video_single";

        switch (t) {
            case VRType.Single: filename = "icon_video_single"; break;
            case VRType.Single180: filename = "icon_video_single_180"; break; 
            case VRType.LeftRight: filename = "icon_video_left_right"; break; 
            case VRType.LeftRight180: filename = "icon_video_left_right_180"; break; 
            case VRType.Spherical: filename = "icon_video_spherical"; break; 
            case VRType.TopBottom: filename = "icon_video_top_bottom"; break; 
            case VRType.TopBottom180: filename = "icon_video_top_bottom_180"; break; 
            case VRType.TopBottomSpherial: filename = "icon_video_top_bottom_spherical"; break; 
            default: break;
        }

        return dir + filename;
    }

    /// <summary>
    /// Returns the loaded prefab asset, not an instance. Mono layouts load the same model for both
    /// eyes, and stereo layouts pick a model per eye. LeftRightSpherial has no case and returns
    /// null. A missing or non-GameObject resource also returns null through the as casts.
    /// </summary>
    public static GameObject load_screen_object(VRType vr_type, VREye eye) {
        switch (vr_type) {
        case VRUtils.VRType.Single:   return eye == VREye.Left ? Resources.Load (screen_single_model) as GameObject: Resources.Load (screen_single_model) as GameObject;
        case VRUtils.VRType.Single180:return eye == VREye.Left ? Resources.Load (half_sphere) as GameObject : Resources.Load (half_sphere) as GameObject;
        case VRUtils.VRType.LeftRight:return eye == VREye.Left ? Resources.Load (screen_left_model) as GameObject: Resources.Load (screen_right_model) as GameObject;
        case VRUtils.VRType.TopBottom:return eye == VREye.Left ? Resources.Load (screen_top_model) as GameObject : Resources.Load (screen_bottom_model) as GameObject;
        case VRUtils.VRType.Spherical:return eye == VREye.Left ? Resources.Load (sphere_model) as GameObject: Resources.Load (sphere_model) as GameObject;
        case VRUtils.VRType.LeftRight180:return eye == VREye.Left ? Resources.Load (half_sphere_left) as GameObject : Resources.Load (half_sphere_right) as GameObject;
        case VRUtils.VRType.TopBottom180: return eye == VREye.Left ? Resources.Load (half_sphere_top) as GameObject : Resources.Load (half_sphere_bottom) as GameObject;
        // With Core's dual shader on, both eyes share the full sphere model; otherwise each eye
        // gets the sphere_top or sphere_bottom model.
        case VRUtils.VRType.TopBottomSpherial: 
            if (eye == VREye.Left){ 
                return Core.get_instance().use_shader_dual() ? 
                Resources.Load (sphere_model) as GameObject :
                Resources.Load (sphere_top) as GameObject;  
            }else{
                return Core.get_instance().use_shader_dual() ? 
                Resources.Load (sphere_model) as GameObject :
                Resources.Load (sphere_bottom) as GameObject; 
            }
        case VRUtils.VRType.SphericalFacebook: return eye == VREye.Left ? Resources.Load (sphere_box) as GameObject : Resources.Load (sphere_box) as GameObject;
        case VRUtils.VRType.SphericalFacebookDual: return eye == VREye.Left ? Resources.Load (sphere_box) as GameObject : Resources.Load (sphere_box) as GameObject;
        case VRUtils.VRType.SphericalCube: return eye == VREye.Left ? Resources.Load (sphere_box) as GameObject : Resources.Load (sphere_box) as GameObject;
        case VRUtils.VRType.SphericalPyramid: return eye == VREye.Left ? Resources.Load (sphere_pyramid) as GameObject : Resources.Load (sphere_pyramid) as GameObject;
        case VRUtils.VRType.cubic_3d_sbs: {return eye == VREye.Left ? Resources.Load(cubic_3d_sbs_left_model) as GameObject : Resources.Load(cubic_3d_sbs_right_model) as GameObject;}
        case VRUtils.VRType.cubic_3d_stack: {return eye == VREye.Left ? Resources.Load(cubic_3d_stack_left_model) as GameObject : Resources.Load(cubic_3d_stack_right_model) as GameObject;}
        case VRUtils.VRType.fisheye_dual: {return eye == VREye.Left ? Resources.Load(fisheye_dual_model) as GameObject : Resources.Load(fisheye_dual_model) as GameObject;}
        default: break;
        }
        return null;
    }
}
