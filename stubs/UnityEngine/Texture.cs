// Stand-in for the Unity engine (UnityEngine): Texture and Texture2D. Pixels are held in memory
// (RGBA, row 0 at the bottom as in Unity); PNG/JPEG are decoded with StbImageSharp. Nothing is drawn.
using System;
using StbImageSharp;

namespace UnityEngine {

public class Texture : Object {
    public int width { get; protected set; }
    public int height { get; protected set; }
    internal string describe_texture() => (string.IsNullOrEmpty(name) ? "texture" : name) + " " + width + "x" + height;
}

public class Texture2D : Texture {
    byte[] pixels; // width*height*4 bytes, bottom row first

    public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new byte[Math.Max(0, width * height * 4)]; }

    public bool LoadImage(byte[] data) {
        if (data == null || data.Length == 0) return false;
        ImageResult r;
        try { r = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha); } catch (Exception) { return false; }
        if (r == null || r.Data == null) return false;
        int row = r.Width * 4;
        var p = new byte[row * r.Height];
        for (int y = 0; y < r.Height; y++) Buffer.BlockCopy(r.Data, (r.Height - 1 - y) * row, p, y * row, row);
        width = r.Width; height = r.Height; pixels = p;
        return true;
    }

    // out-of-range coordinates repeat, as with Unity's default wrap mode
    int index(int x, int y) {
        x %= width; if (x < 0) x += width;
        y %= height; if (y < 0) y += height;
        return (y * width + x) * 4;
    }

    public Color GetPixel(int x, int y) {
        if (width <= 0 || height <= 0) return Color.clear;
        int i = index(x, y);
        return new Color32(pixels[i], pixels[i + 1], pixels[i + 2], pixels[i + 3]);
    }

    public void SetPixel(int x, int y, Color color) {
        if (width <= 0 || height <= 0) return;
        int i = index(x, y);
        Color32 c = color;
        pixels[i] = c.r; pixels[i + 1] = c.g; pixels[i + 2] = c.b; pixels[i + 3] = c.a;
    }

    public void Apply() { }
}
}
