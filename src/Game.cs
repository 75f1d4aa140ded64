/*
 * Static game state: level data loaded from a bundled resource, player ratings read from and
 * written to XML in the persistent data folder, and the current set and level indices. The static
 * constructor fills Primes before loading both readonly data objects on first use of Game.
 * HandleControllerState merges a finished round into Ratings, growing the lists as needed, and
 * saves only when a record improves. A level unlocks when its set's star total reaches a threshold
 * from Primes.
 */
using System.IO;
using UnityEngine;
using System;
using System.Xml;
using System.Xml.Serialization;

public static class Game
{
	#region resource consts

	private const string MainSceneName = "Main";
	private const string LevelRessourceName = "LevelAsset";
	private const string RatingsRessourceName = "Ratings";
	/// <summary>
	/// With RootPath this gives a path such as the persistent folder plus Ratings.xml.
	/// </summary>
	private const string XmlFile = "{0}.xml";
	public const float PlayingTime = 300;

	#endregion

	#region data objects

	public static readonly Levels Levels;
	public static readonly RatingList Ratings;

	#endregion

	#region private properties
	
	private static int _currentLevelIndex = 0;
	/// <summary>
	/// Star thresholds indexed by level number: level 0 needs 0 stars, level 4 needs 5 and level 5
	/// needs 7.
	/// </summary>
	private static readonly int[] Primes;

	#endregion

	#region initialisation and load

	static Game()
	{
		Primes = new[] {0, 1, 2, 3, 5, 7, 11, 13, 17, 19, 23, 29, 31, 37, 41, 43, 47, 53};
		Levels = DeserializeLevelData();
		Ratings = DeserializeRatingsData();
	}
	
	#endregion

	#region public props

	public static int CurrentSetIndex{ get { return Preferences.SelectedSet; } set { Preferences.SelectedSet = value; }}
	/// <summary>
	/// The setter wraps modulo the selected set's level count, so 5 in a 4-level set becomes 1.
	/// </summary>
	public static int CurrentLevelIndex{get{return _currentLevelIndex;} set { _currentLevelIndex = value%Levels[Preferences.SelectedSet].Count; }}
	public static string RootPath { get { return Application.persistentDataPath + "/"; } }

	#endregion

	#region public methods

	public static void LoadMain()
	{
		Application.LoadLevel(MainSceneName);
	}

	public static int CaculateUnlockCount(int setIndex, int levelIndex)
	{
		// The threshold depends only on levelIndex, and Primes has 18 entries.
		return Primes[levelIndex];
	}

	public static bool IsLevelUnlocked(int setIndex, int levelIndex)
	{
		// A set with no rating list counts as zero stars, so only a zero threshold (level 0) is
		// met there.
		int stars = setIndex < Ratings.Count ? Ratings[setIndex].OverallRating : 0;
		return stars >= CaculateUnlockCount(setIndex, levelIndex);
	}

	public static bool IsRated(int setIndex, int levelIndex)
	{
		return setIndex > -1 && setIndex < Ratings.Count && levelIndex < Ratings[setIndex].Count;
	}

	public static void HandleControllerState(GameController controller)
	{
		// Padding below uses Preferences.SelectedSet while the comparisons index by level.Set;
		// both refer to the same entry only when the level belongs to the selected set.
		var level = Levels[Preferences.SelectedSet][CurrentLevelIndex];
		if (level.Set > -1 && level.Set < Levels.Count)
		{
			// Appends empty sets and entries until the selected set and current level exist in
			// Ratings.
			for (int i = Ratings.Count; i <= Preferences.SelectedSet; i++)
			{
				Ratings.Add(new RatingSet());
			}
			for (int i = Ratings[Preferences.SelectedSet].Count; i <= CurrentLevelIndex; i++)
			{
				Ratings[Preferences.SelectedSet].Add(new RatingEntry());
			}

			bool write = false;
			// Ratings are compared as integers, so a higher enum value replaces a lower one; score
			// is checked on its own.
			if ((int)controller.LastRating > Ratings[level.Set][CurrentLevelIndex].IntRate)
			{
				Ratings[level.Set][CurrentLevelIndex].Rate = controller.LastRating;
				write = true;
			}
			if (controller.Score > Ratings[level.Set][CurrentLevelIndex].Score)
			{
				Ratings[level.Set][CurrentLevelIndex].Score = controller.Score;
				write = true;
			}
			// The file is rewritten only when the rating or score beats the stored record.
			if (write)
			{
				SerializeData(RatingsRessourceName, Ratings);
			}

		}
	}

	public static void SerializeLevelData()
	{
	    SerializeData(LevelRessourceName, Levels);
	}

	private static void SerializeData<T>(string ressourceName, T obj)
	{
		// FileMode.Create replaces any existing file.
		using (var fileStream = new FileStream(RootPath + string.Format(XmlFile, ressourceName), FileMode.Create))
		{
			var serializer = new XmlSerializer(typeof(T));
			var settings = new XmlWriterSettings();
			// No XML declaration is written, and the empty namespace mapping drops the xsi and xsd
			// attributes from the root.
			settings.OmitXmlDeclaration = true;
			var xmlns = new XmlSerializerNamespaces();
			xmlns.Add(string.Empty, string.Empty);
			var writer = XmlWriter.Create(fileStream, settings);
			serializer.Serialize(writer, obj, xmlns);
		}
	}

	public static RatingList DeserializeRatingsData()
	{
		// A missing file yields null, which becomes an empty list, so a first run starts with no
		// ratings.
		RatingList list = DeserializeFromPath<RatingList>(RootPath + string.Format(XmlFile, RatingsRessourceName));
		if (list == null)
		{
			list = new RatingList();
		}
		return list;
	}

	public static Levels DeserializeLevelData()
	{
	    var result = DeserializeFromResources<Levels>(LevelRessourceName);
		// Without the bundled asset, falls back to three sets, each holding one default 4×4×4
		// level with no cubes.
		if (result == null)
		{
			result = new Levels();
			for (int i = 0; i < 3; i++)
			{
				result.Add(new LevelSet());
				result[i].Add(new Level());
			}
		}
		return result;
	}

	#endregion

	#region private methods

	private static T DeserializeFromResources<T>(string resourceName)
	{
		// Reads from a Resources folder in the build, not from the persistent path.
		var xmlFile = Resources.Load<TextAsset>(resourceName);
		if (xmlFile != null)
		{
			return DeserializeFromString<T>(xmlFile.text);
		}
		return default(T);
	}

	private static T DeserializeFromPath<T>(string path)
	{
		if (File.Exists(path))
		{
			using (var xmlReader = new XmlTextReader(path))
			{
				// With a null resolver, DTDs and external entities are not fetched.
				xmlReader.XmlResolver = null;
				var serializer = new XmlSerializer(typeof(T));
				return (T) serializer.Deserialize(xmlReader);
			}
		}
		return default(T);
	}

	private static T DeserializeFromString<T>(string text)
	{
		if (!string.IsNullOrEmpty(text))
		{
			using (var reader = new StringReader(text))
			{
				var serializer = new XmlSerializer(typeof(T));
				return (T)serializer.Deserialize(reader);
			}
		}
		return default(T);
	}

	#endregion
}
