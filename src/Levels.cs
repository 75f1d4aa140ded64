/*
 * List of level sets serialized under a Levels root element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

[XmlRoot("Levels")]
public class Levels : List<LevelSet>
{
	/// <summary>
	/// Removes the level from every set that holds it, appends it to the target set and records
	/// that index; nothing happens when Set already matches, and an out-of-range set throws.
	/// </summary>
	public void ChangeSet(Level level, int set)
	{
		if (level.Set != set)
		{
			foreach (var oldSet in this)
			{
				if (oldSet.IndexOf(level) != -1)
				{
					oldSet.Remove(level);
				}
			}
			this[set].Add(level);
			level.Set = set;
		}
	}
}
