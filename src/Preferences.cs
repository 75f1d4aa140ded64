/*
 * Wraps PlayerPrefs for a bit-flag set, the selected level set and a play counter. The static
 * constructor reads the stored flags or creates them, then keeps them in memory; setting Flags
 * writes and saves at once. SelectedSet and PlayCount read PlayerPrefs on each access and are
 * written without an explicit save.
 */
using System;
using UnityEngine;

public static class Preferences
{
	public const float MinSensitivity = 0.1f;
	public const float MaxSensitivity = 1f;
	
	[Flags]
	public enum PreferenceFlags
	{
		None = 0,
		PlayedTutorial = 1,
		/// <summary>
		/// Flags combine bitwise, so a stored 3 means both the tutorial and app-rating bits are
		/// set.
		/// </summary>
		RatedApp = 1 << 1,
	}

	private static class Keys
	{
		public const string Flags = "Flags";
		public const string SelectedSet = "SelectedSet";
		public const string PlayCount = "PlayCount";
	}

	private static PreferenceFlags _flags;

	static Preferences()
	{
		if (PlayerPrefs.HasKey(Keys.Flags))
		{
			_flags = (PreferenceFlags) PlayerPrefs.GetInt(Keys.Flags);
		}
		else
		{
			_flags = PreferenceFlags.None;
			// Seeds the key with None on first run so later reads find it.
			PlayerPrefs.SetInt(Keys.Flags, (int)_flags);
		}
	}

	public static PreferenceFlags Flags
	{
		get { return _flags; }
		set
		{
			_flags = value;
			PlayerPrefs.SetInt(Keys.Flags, (int) _flags);
			SavePreferences();
		}
	}

	public static int SelectedSet
	{
		// A missing key means set 0.
		get { return PlayerPrefs.HasKey(Keys.SelectedSet) ? PlayerPrefs.GetInt(Keys.SelectedSet) : 0; }
		set
		{
			// Clamped to 0..Levels.Count inclusive, so with 3 sets a value of 5 becomes 3.
			value = Mathf.Clamp(value, 0, Game.Levels.Count);
			PlayerPrefs.SetInt(Keys.SelectedSet, value);
		}
	}

	public static int PlayCount
	{
		get { return PlayerPrefs.HasKey(Keys.PlayCount) ? PlayerPrefs.GetInt(Keys.PlayCount) : 0; }
		set
		{
			PlayerPrefs.SetInt(Keys.PlayCount, value);
		}
	}

	public static void SavePreferences()
	{
		PlayerPrefs.Save();
	}
}
