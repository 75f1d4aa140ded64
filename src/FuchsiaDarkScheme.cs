/*
 * Near-black two-colour palette whose outline is magenta at the default .6 alpha instead of black.
 */
using UnityEngine;

public sealed class FuchsiaDarkScheme : ColorScheme
{
	private static readonly Color[] Colors =
	{
		new Color(.05f, .05f, .05f), new Color(.09f, .09f, .09f)
	};

	public FuchsiaDarkScheme() : base(Colors)
	{
		OutlineColor = new Color(1f, 0f, 1f, DefaultOutlineAlpha);
	}
}
