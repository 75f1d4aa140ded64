/*
 * Ratings for the levels of one set, with totals across all entries.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

[XmlType("RatingSet"), XmlRoot("RatingSet")]
public class RatingSet : List<RatingEntry>
{
	public bool OverallMinimal
	{
		get
		{
			// True only if every entry has the SolvedOptimal bit; an empty set yields true.
			var minimal = true;
			foreach (var entry in this)
				minimal &= ((int)entry.Rate & (int)GameController.Rating.SolvedOptimal) > 0;
			return minimal;
		}
	}

	public long OverallScore
	{
		get
		{
			long score = 0;
			foreach (var entry in this)
				score += entry.Score;
			return score;
		}
	}

	public int OverallRating
	{
		get
		{
			int rating = 0;
			// Sums each entry's star count from AsScore; Game compares this total with unlock
			// thresholds.
			foreach (var entry in this)
				rating += entry.AsScore;
			return rating;
		}
	}
}
