/*
 * Loads translated UI text from an XML resource once, on first use, into two dictionaries: single
 * strings and arrays of message lines. The English bundle is read first; a bundle for the device
 * language, if present, then overwrites matching keys, so keys it lacks fall back to English. The
 * nested classes and properties read fixed keys, and a key missing from every bundle throws
 * KeyNotFoundException. A few strings are fixed in code rather than read from the file.
 */
using System.Xml;
using UnityEngine;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

public static class Localization
{
	public static class Common
	{
		/// <summary>
		/// Returns a fixed store address, not a bundle entry.
		/// </summary>
		public static string AppStoreLink { get { return "https://play.google.com/store/apps/details?id=com.example.LostQubixle"; } }
		public static string LiteVersion { get { return _literals["app.liteVersion"]; } }
		public static string Yes { get { return _literals["common.yes"]; } }
		public static string No { get { return _literals["common.no"]; } }
		public static string Restart { get { return _literals["common.restart"]; } }
		public static string ClosePrompt { get { return _literals["common.closePrompt"]; } }
		public static string RatePrompt { get { return _literals["common.ratePrompt"]; } }
		public static string NotEnoughStar { get { return _literals["common.notEnoughStar"]; } }
		public static string NotEnoughStars { get { return _literals["common.notEnoughStars"]; } }
		public static string NotYet { get { return _literals["common.notYet"]; } }
		public static string RateIt { get { return _literals["common.rateIt"]; } }
		/// <summary>
		/// Fixed text, not looked up in the bundles.
		/// </summary>
		public static string Copyright { get { return "Copyright 2015\nby Sam Example"; } }
	}

	public static class Rating
	{
		public static string Correct { get { return _literals["rating.correct"]; } }
		/// <summary>
		/// The Optimal label reads the rating.minimal key.
		/// </summary>
		public static string Optimal { get { return _literals["rating.minimal"]; } }
		public static string Quick { get { return _literals["rating.quick"]; } }
	}

	public static class Tutorial
	{
		public static string TutorialLevel { get { return _literals["tutorial"]; } }
		/// <summary>
		/// Each array holds one string per child node of the matching message element.
		/// </summary>
		public static string[] Story { get { return _messages["tutorial.story"]; } }
		public static string[] ReproduceBuild { get { return _messages["tutorial.reproduceBuild"]; } }
		public static string[] ReproduceOptimization { get { return _messages["tutorial.reproduceOptimization"]; } }
		public static string[] AlmostDone { get { return _messages["tutorial.almostDone"]; } }
		public static string[] Finish { get { return _messages["tutorial.finish"]; } }
	}

	#region resource consts

	private const string LocalizationFile = "Localization";
    /// <summary>
    /// Bundles are matched by the enum name in lower case, so English selects lang='english'.
    /// </summary>
    public const SystemLanguage DefaultLanguage = SystemLanguage.English;

	#endregion

	#region local variables

	public static string[] SetNames { get { return _messages["set.names"]; } }
	public static string TwitterText { get { return _literals["twitter.text"]; } }
	public static string[] FirstLevelMessage { get { return _messages["ingame.firstLevel"]; } }
	public static string Credits { get { return _literals["intro.credits"]; } }
	/// <summary>
	/// Maps a literal key to its text; a later bundle overwrites earlier values.
	/// </summary>
	private static readonly Dictionary<string, string> _literals;
	
	public static string Left { get { return _literals["view.left"]; } }
	public static string Right { get { return _literals["view.right"]; } }
	public static string Front { get { return _literals["view.front"]; } }
	public static string Back { get { return _literals["view.back"]; } }
	public static string Top { get { return _literals["view.top"]; } }
	public static string Side { get { return _literals["view.side"]; } }
	public static string TimeExpired { get { return _literals["rating.timeExpired"]; } }
	public static string TimeLabel { get { return _literals["rating.timeLabel"]; } }
	public static string ScoreFormat { get { return _literals["rating.score"]; } }
	public static string Highscore { get { return _literals["rating.highscore"]; } }
	public static string NewHighscore { get { return _literals["rating.newHighscore"]; } }
	public static string LevelNameFormat { get { return _literals["rating.levelName"]; } }

	/// <summary>
	/// Two-field and three-field time patterns for string.Format.
	/// </summary>
	public const string TimeFormatShort = "{0}:{1}";
	public const string TimeFormat = "{0}:{1}:{2}";

	/// <summary>
	/// Maps a message key to its ordered lines.
	/// </summary>
	private static readonly Dictionary<string, string[]> _messages;

	#endregion

	static Localization()
	{
		_literals = new Dictionary<string, string>();
		_messages = new Dictionary<string, string[]>();
        var xmlFile = Resources.Load<TextAsset>(LocalizationFile);
		var document = new XmlDocument();
		// With a null resolver, DTDs and external entities in the file are not fetched.
		document.XmlResolver = null;
		// The Localization text asset must exist; a null xmlFile would throw here.
		document.LoadXml(xmlFile.text);
        var node = document.SelectSingleNode("localization/bundles/bundle[@lang='" + DefaultLanguage.ToString().ToLower() + "']");
        LoadLocalizationBundle(node);
        // A second bundle loads only for a device language other than English.
        if (Application.systemLanguage != DefaultLanguage)
        {
            var langNode = document.SelectSingleNode("localization/bundles/bundle[@lang='" + Application.systemLanguage.ToString().ToLower() + "']");
            // A language without a bundle has no node, leaving the English text in place.
            if (langNode != null)
            {
                LoadLocalizationBundle(langNode);
            }
        }
	}

	#region private methods
	/// <summary>
	/// Either the literals or the messages element may be absent; each child read below needs a key
	/// attribute.
	/// </summary>
	private static void LoadLocalizationBundle(XmlNode node)
	{
		var literalNode = node["literals"];
		if (literalNode != null)
		{
			foreach (XmlNode lit in literalNode.ChildNodes)
			{
				var key = lit.Attributes["key"].Value;
				_literals[key] = lit.InnerText;
			}	
		}
		
		var messageNode = node["messages"];
		if (messageNode != null)
		{
			foreach (XmlNode msg in messageNode.ChildNodes)
			{
				// Every child node becomes one line, so a message with two children gives a
				// two-line array.
				var messages = new string[msg.ChildNodes.Count];
				for (int i = 0; i < msg.ChildNodes.Count; i++)
				{
					var text = msg.ChildNodes[i].InnerText;
					messages[i] = text;
				}
				var key = msg.Attributes["key"].Value;
				_messages[key] = messages;
			}	
		}
	}
	#endregion

	/// <summary>
	/// Built in code; SmallIndent puts a small blank line between the credit groups.
	/// </summary>
	public static string CreditsText
	{
		get
		{
			return "Code, Design:\nSam Example" +
			       "\n\nThanks to:" +
			       "\nMax Example" +
			       "\nfor Level Design" +
			       SmallIndent + "Alex and my colleagues" +
			       "\nfor Testing" +
			       SmallIndent + "Chris Sample" +
			       "\nfor the Track" +
			       "\nFrequency Band";
		}
	}

	/// <summary>
	/// The blank line between the two breaks is wrapped in a rich-text size 15 tag.
	/// </summary>
	private const string SmallIndent = "\n<size=15>\n</size>";


	/// <summary>
	/// Above one star the plural template is used, so 0 and 1 take the singular; starCount is the
	/// first format argument.
	/// </summary>
	public static string FormatUnlockMessage(int starCount)
	{
		if (starCount > 1)
			return string.Format(Common.NotEnoughStars, starCount);
		return string.Format(Common.NotEnoughStar, starCount);
	}
}
