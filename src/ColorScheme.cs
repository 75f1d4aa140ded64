/*
 * Abstract base for colour palettes: sets a semi-transparent black outline, a default lerp damping
 * and two grey ground colours, which subclass constructors may replace through the protected
 * setters.
 */
using UnityEngine;

public abstract class ColorScheme
{
	protected const float DefaultLerpDamping = .7f;
	protected const float DefaultOutlineAlpha = .6f;
	public const float TrailAlpha = .1f;
	
	/// <summary>
	/// Without arguments the primary palette starts empty.
	/// </summary>
	protected ColorScheme() : this(new Color[]{}) { }

	protected ColorScheme(Color[] primaryColors)
	{
		OutlineColor = new Color(0f, 0f, 0f, DefaultOutlineAlpha);
		PrimaryColors = primaryColors;
		LerpDamping = DefaultLerpDamping;
		// The first ground grey reuses the .7 damping constant as its RGB value.
		GroundColors = new[] { new Color(DefaultLerpDamping, DefaultLerpDamping, DefaultLerpDamping), new Color(0.55f, 0.55f, 0.55f) };
	}
	
	public virtual Color[] PrimaryColors { get; protected set; }
	public virtual Color[] GroundColors { get; protected set; }
	public virtual Color OutlineColor { get; protected set; }
	public virtual float LerpDamping { get; protected set; }
}
