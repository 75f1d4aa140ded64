/*
 * Per-set rating lists; SumRatings returns a set's star total, or 0 for a set that has no list
 * yet.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

[XmlRoot("RatingList")]
public class RatingList : List<RatingSet>
{
	public int SumRatings(int setIndex)
	{
		if (setIndex < Count)
			return this[setIndex].OverallRating;
		else
			return 0;
	}
}
