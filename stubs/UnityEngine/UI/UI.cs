// Stand-in for the Unity engine (UnityEngine.UI): graphics, text, images, slider, button and layout
// measurement. They only hold their values; nothing is drawn. Text size is estimated from the
// character count and font size.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {

public class Graphic : UIBehaviour {
    public Color color { get; set; } = Color.white;
    // UI objects carry a RectTransform (Unity adds one with the graphic)
    public RectTransform rectTransform => transform as RectTransform ?? gameObject.AddComponent<RectTransform>() ?? transform as RectTransform;
}

public class MaskableGraphic : Graphic { }

public class Text : MaskableGraphic {
    string content = "";
    public string text { get => content; set => content = value ?? ""; }
    public Font font { set { } }
    public int fontSize { get; set; } = 14;
    public TextAnchor alignment { set { } }
    public HorizontalWrapMode horizontalOverflow { get; set; } = HorizontalWrapMode.Wrap;

    // estimate: a glyph is half the font size wide, a line 1.15 font sizes high
    float glyph => fontSize * 0.5f;
    public float preferredWidth {
        get { float w = 0; foreach (var l in content.Split('\n')) w = Math.Max(w, l.Length * glyph); return w; }
    }
    public float preferredHeight {
        get {
            if (content.Length == 0) return 0;
            float box = transform is RectTransform rt ? rt.sizeDelta.x : 0;
            int lines = 0;
            foreach (var l in content.Split('\n')) {
                float w = l.Length * glyph;
                lines += horizontalOverflow == HorizontalWrapMode.Wrap && box > 0 && w > box ? (int)Math.Ceiling(w / box) : 1;
            }
            return lines * fontSize * 1.15f;
        }
    }

    public override string describe() => content;
}

public class RawImage : MaskableGraphic {
    public Texture texture { get; set; }
    public override string describe() => texture != null ? texture.describe_texture() : null;
}

public class Image : MaskableGraphic {
    public float fillAmount { set { } }
}

public class Selectable : UIBehaviour { }

public class Button : Selectable {
    public class ButtonClickedEvent : UnityEvent { }
    public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
}

public class Slider : Selectable {
    public float value { set { } }
}

public static class LayoutUtility {
    public static float GetPreferredWidth(RectTransform rect) { var t = rect != null ? rect.GetComponent<Text>() : null; return t != null && t.enabled ? t.preferredWidth : 0; }
    public static float GetPreferredHeight(RectTransform rect) { var t = rect != null ? rect.GetComponent<Text>() : null; return t != null && t.enabled ? t.preferredHeight : 0; }
}
}
