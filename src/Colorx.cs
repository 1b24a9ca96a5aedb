/*
 * Colour extension helpers that go through HSBColor. Slerp blends two colours in hue, saturation
 * and brightness instead of RGB. Each H, S and B overload writes a colour with one HSB component
 * replaced into its ref argument.
 */
using UnityEngine;


public static class Colorx
{


	public static Color Slerp(this Color a, Color b , float t)
	{
		HSBColor hsb=HSBColor.Lerp (HSBColor.FromColor(a),HSBColor.FromColor(b),t);
		return hsb.ToColor ();
	}
    // methods like ctx.r = 1; is not allowed...

	public static void H (this Color c, int hue0to360, ref Color thisColor) 
	{
		HSBColor newc = HSBColor.FromColor(c);
		// The int overloads read the component on a 0 to 360 scale, so 180 becomes 0.5.
		newc.h = hue0to360/360f;
		thisColor = HSBColor.ToColor(newc);
	}

	public static void H (this Color c, float hue0to1, ref Color thisColor) 
	{
		// This overload starts from the ref colour, not from the colour it extends.
		HSBColor newc = HSBColor.FromColor(thisColor);
		newc.h = hue0to1;
		thisColor = HSBColor.ToColor(newc);
	}

	public static void S (this Color c, int saturation0to360, ref Color thisColor) 
	{
		HSBColor newc = HSBColor.FromColor(thisColor);
		newc.s = saturation0to360/360f;
		thisColor = HSBColor.ToColor(newc);
	}

	public static void S (this Color c, float saturation0to1, ref Color thisColor) 
	{
		HSBColor newc = HSBColor.FromColor(thisColor);
		newc.s = saturation0to1;
		thisColor = HSBColor.ToColor(newc);
	}

	public static void B (this Color c, int brightness0to360, ref Color thisColor) 
	{
		HSBColor newc = HSBColor.FromColor(thisColor);
		newc.b = brightness0to360/360f;
		thisColor = HSBColor.ToColor(newc);
	}

	public static void B (this Color c, float brightness0to1, ref Color thisColor)
	{
		HSBColor newc = HSBColor.FromColor(thisColor);
		newc.b = brightness0to1;
		thisColor = HSBColor.ToColor(newc);
	}

}
