/*
 * Holds a colour as hue, saturation and brightness, converts it to and from RGB, and blends two
 * such colours the short way round the colour wheel. Util.GetRandomColor builds its sweep colours
 * through it.
 */
using UnityEngine;

/// <summary>
/// A colour as hue, saturation and brightness, each 0..1, with alpha.
/// </summary>
public struct HSBColor
{
    public float h;
    public float s;
    public float b;
    public float a;

    public HSBColor(float h, float s, float b, float a)
    {
        this.h = h;
        this.s = s;
        this.b = b;
        this.a = a;
    }

    public HSBColor(float h, float s, float b) : this(h, s, b, 1f)
    {
    }

    public static HSBColor FromColor(Color color)
    {
        float max = Mathf.Max(color.r, Mathf.Max(color.g, color.b));
        float min = Mathf.Min(color.r, Mathf.Min(color.g, color.b));
        float d = max - min;
        float h = 0;
        if (d > 0)
        {
            // The branch sets the hue by which channel is largest; e.g. RGB (1, 0, 0.5) gives (0 -
            // 0.5) / 1 = -0.5, then -0.5 / 6 + 1 ≈ 0.917.
            if (max == color.r)
                h = (color.g - color.b) / d;
            else if (max == color.g)
                h = 2 + (color.b - color.r) / d;
            else
                h = 4 + (color.r - color.g) / d;
            h /= 6;
            if (h < 0)
                h += 1;
        }
        // Black has max 0, so its saturation is set to 0 rather than divided by zero.
        return new HSBColor(h, max > 0 ? d / max : 0, max, color.a);
    }

    public static Color ToColor(HSBColor hsb)
    {
        // Keeps only the fractional part of the hue, so 1.25 and -0.75 both act as 0.25, then
        // scales it to the six sectors of the wheel.
        float h6 = (hsb.h - (float)System.Math.Floor(hsb.h)) * 6;
        int sector = (int)h6;
        float f = h6 - sector;
        float v = hsb.b;
        float p = v * (1 - hsb.s);
        float q = v * (1 - hsb.s * f);
        float t = v * (1 - hsb.s * (1 - f));
        switch (sector)
        {
            case 0: return new Color(v, t, p, hsb.a);
            case 1: return new Color(q, v, p, hsb.a);
            case 2: return new Color(p, v, t, hsb.a);
            case 3: return new Color(p, q, v, hsb.a);
            case 4: return new Color(t, p, v, hsb.a);
            default: return new Color(v, p, q, hsb.a);
        }
    }

    public Color ToColor()
    {
        return ToColor(this);
    }

    /// <summary>
    /// Blends the hue the short way round the colour wheel. An end without colour (grey or black)
    /// takes the other end's hue, so only its saturation and brightness blend.
    /// </summary>
    public static HSBColor Lerp(HSBColor a, HSBColor b, float t)
    {
        float ha = (a.s == 0 || a.b == 0) ? b.h : a.h;
        float hb = (b.s == 0 || b.b == 0) ? a.h : b.h;
        float d = hb - ha;
        // From 0.9 to 0.1 the raw gap -0.8 becomes 0.2, so halfway gives 1.0, which the wrap below
        // turns into 0.
        if (d > 0.5f)
            d -= 1;
        else if (d < -0.5f)
            d += 1;
        float h = ha + d * t;
        if (h < 0)
            h += 1;
        else if (h >= 1)
            h -= 1;
        return new HSBColor(h, a.s + (b.s - a.s) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
    }
}
