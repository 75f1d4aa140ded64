/// <summary>
/// Shared constants for layout sizes, audio volumes, prefab resource paths, effect and UI timing,
/// plus a flag for visual effects.
/// </summary>
public static class Global
{
	public const float Padding = 20f;
	public const float Spacing = 3;
	public const float ButtonWidth = 100;
	public const float ButtonHeight = 35;
	public const float TileSpacing = 1;
	public const float AmbientVolume = 0.7f;
	public const float GUISoundVolume = 0.5f;
	private const int PhoneFontSize = 40;
	private const int TabletFontSize = 50;
	public const string CubePrefabPath = "Prefabs/Cube";
	public const string GroundTilePrefabPath = "Prefabs/GroundTile";
	public const string LateralTilePrefabPath = "Prefabs/LateralTile";
	/// <summary>
	/// Minimum gap in seconds between cube fade sounds, checked against the timestamp all cubes
	/// share.
	/// </summary>
	public const float GeneralFxTimeout = .1f;
	public const float UITransitionTime = 0.7f;
	public const int RatingPromptRaise = 15;

	public static bool EffectsEnabled { get; private set; }

	static Global()
	{
		// EffectsEnabled starts true and can only be changed inside this class.
		EffectsEnabled = true;
	}
}
