/*
 * Best rating and score for one level, serialized as XML attributes. The rating enum is stored
 * through IntRate, and AsScore turns its flag bits into a star count.
 */
using System.Xml.Serialization;

[XmlRoot("Rating"), XmlType("Entry")]
public class RatingEntry
{
	[XmlAttribute]
	public long Score;

	[XmlAttribute]
	public int IntRate;

	/// <summary>
	/// Rating flags that each add one star.
	/// </summary>
	private static readonly GameController.Rating[] PositiveRate = { GameController.Rating.Solved, GameController.Rating.SolvedOptimal, GameController.Rating.SolvedFast };

	public RatingEntry()
	{
		Rate = GameController.Rating.Unrated;
		Score = 0;
	}

	[XmlIgnore]
	public GameController.Rating Rate
	{
		get
		{
			return (GameController.Rating) IntRate;
		}
		set
		{
			IntRate = (int) value;
		}
	}

	[XmlIgnore]
	public int AsScore
	{
		get
		{
			return RateToInt(Rate);
		}
	}

	/// <summary>
	/// Counts how many of the positive flags are set in rating; for example, a rating with the
	/// Solved and SolvedFast bits gives 2.
	/// </summary>
	public static int RateToInt(GameController.Rating rating)
	{
		int count = 0;
		foreach (var rate in PositiveRate)
		{
			if ((rating & rate) != 0)
				count++;
		}
		return count;
	}
}
