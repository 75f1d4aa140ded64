using UnityEngine;

/// <summary>
/// Reads its primary colours from a palette texture: one colour per pixel of the bottom row, left to
/// right.
/// </summary>
public class BitmapScheme : ColorScheme
{
	public BitmapScheme(Texture2D palette) : base(ReadColors(palette))
	{
	}

	private static Color[] ReadColors(Texture2D palette)
	{
		var colors = new Color[palette.width];
		for (int x = 0; x < colors.Length; x++)
		{
			colors[x] = palette.GetPixel(x, 0);
		}
		return colors;
	}
}
