// Stand-in for the TextureScale community script: bilinear resize of a texture in place.
using UnityEngine;

/// <summary>
/// Resizes textures in place.
/// </summary>
public class TextureScale
{
    /// <summary>
    /// Each new pixel blends the four source pixels around its matching point.
    /// </summary>
    public static void Bilinear(Texture2D tex, int newWidth, int newHeight)
    {
        int width = tex.width;
        int height = tex.height;
        Color[] source = tex.GetPixels();
        Color[] result = new Color[newWidth * newHeight];
        float xRatio = newWidth > 1 ? (width - 1f) / (newWidth - 1f) : 0f;
        float yRatio = newHeight > 1 ? (height - 1f) / (newHeight - 1f) : 0f;
        for (int y = 0; y < newHeight; y++)
        {
            float sy = y * yRatio;
            int y0 = (int)sy;
            int y1 = y0 + 1 < height ? y0 + 1 : y0;
            float fy = sy - y0;
            for (int x = 0; x < newWidth; x++)
            {
                float sx = x * xRatio;
                int x0 = (int)sx;
                int x1 = x0 + 1 < width ? x0 + 1 : x0;
                float fx = sx - x0;
                Color top = Mix(source[y0 * width + x0], source[y0 * width + x1], fx);
                Color bottom = Mix(source[y1 * width + x0], source[y1 * width + x1], fx);
                result[y * newWidth + x] = Mix(top, bottom, fy);
            }
        }
        tex.Resize(newWidth, newHeight);
        tex.SetPixels(result);
        tex.Apply();
    }

    private static Color Mix(Color a, Color b, float t)
    {
        return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
    }
}
