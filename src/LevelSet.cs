/*
 * Ordered list of levels serialized as a Set element, with a helper to move a level.
 */
using System.Xml.Serialization;

[XmlRoot("Set"), XmlType("Set")]
public class LevelSet : System.Collections.Generic.List<Level>
{
	public void ChangeIndex(Level level, int newIndex)
	{
		// Moves only a contained level to an index already in range; otherwise nothing changes.
		if(newIndex > -1 && newIndex < Count)
		{
			if(Contains(level))
			{
				Remove(level);
				Insert(newIndex, level);
			}
		}
	}
}
