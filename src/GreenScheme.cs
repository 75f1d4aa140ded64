/*
 * Palette built from a green scheme texture passed to BitmapScheme, with a green outline at
 * default alpha.
 */
using UnityEngine;

public sealed class GreenScheme : BitmapScheme
{
	public GreenScheme()
		: base((Texture2D) Resources.Load("Schemes/SchemeGreen"))
	{
		OutlineColor = new Color(0f, 1f, 0f, DefaultOutlineAlpha);
	}
}
