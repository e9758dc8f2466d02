/*
 * Base for canvases. On start it sets up the optional default background from branding level 6. It
 * also provides find_from_children, a depth-first search of a GameObject hierarchy by name.
 */
using UnityEngine;
using UnityEngine.UI;

public class canvas_base : parse_base {

    public GameObject default_background;

    public override void on_start()
    {
        base.on_start();

        if(default_background != null)
            init_default_background();
    }

    void init_default_background()
    {
        // In the cinema_1 scene the background is hidden and no branding is read.
        if (Application.loadedLevelName == "cinema_1")
        {
            default_background.SetActive(false);
            return;
        }

        default_background.SetActive(true);
        var level = ElsatorBrandingLevel.get(6);

        // Without level 6 the background is shown with whatever texture it already has.
        if (level == null)
            return;

        var raw_image= default_background.GetComponent<RawImage>();

        var branding = ElsatorBranding.get(6);
        if (branding != null && branding.file != null)
        {
            branding.file.assign_image(raw_image, true, null);
        }
        else
        {
            // With no branded file, a bundled texture named by the level's tag is loaded instead.
            raw_image.texture = Resources.Load("files/nofilter/" + level.tag) as Texture2D;
        }
    }
}

public static class canvas_base_extension
{
    /// <summary>
    /// Checks the object itself first, then each child's subtree in order, and returns the first
    /// match, or null when nothing matches.
    /// </summary>
    public static GameObject find_from_children(this GameObject go, string name)
    {
        if (go.name == name)
        {
            return go;
        }

        foreach (Transform obj in go.transform)
        {
            var result = obj.gameObject.find_from_children(name);

            if (result != null)
                return result;
        }
        return null;
    }
}
