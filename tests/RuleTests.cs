/*
 * Checks the rules the game's jobs rest on: how a 3D cube matrix projects to views, shuffle
 * transformations and their inverses, star counting, unlock thresholds, time-scaled scoring and
 * rating persistence. It also covers fade endings, dropped state changes, message box queueing,
 * text formatting and level ordering. Most tests call static helpers directly, and the rest drive
 * a Session. The ratings test clears the static Game.Ratings at both ends because other tests
 * share it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Rating = GameController.Rating;
using States = UIController.States;

/// <summary>The rules the jobs rest on.</summary>
public class RuleTests
{
	/// <summary>
	/// Builds a level from a size and its cubes and returns the level's occupancy matrix.
	/// </summary>
	private static bool[,,] Matrix(Vector size, params Vector[] cubes)
	{
		return new Level(size, cubes).Matrix;
	}

	[Fact]
	public void Projections_FrontXByY_LeftReversedZByY_TopXByZ_OthersNone()
	{
		// A 2 by 3 by 4 space with cubes at (1,2,0) and (0,0,3).
		var matrix = Matrix(new Vector(2, 3, 4), new Vector(1, 2, 0), new Vector(0, 0, 3));
		var front = GameController.GetMatrixFromPerspective(GameController.Perspective.Front, matrix);
		var left = GameController.GetMatrixFromPerspective(GameController.Perspective.Left, matrix);
		var top = GameController.GetMatrixFromPerspective(GameController.Perspective.Top, matrix);
		Assert.Equal(new[] { 2, 3 }, new[] { front.GetLength(0), front.GetLength(1) });
		Assert.True(front[1, 2] && front[0, 0] && !front[0, 2]);
		Assert.Equal(new[] { 4, 3 }, new[] { left.GetLength(0), left.GetLength(1) });
		// Left runs Z backwards: cube z = 0 lands at index 4 - 1 - 0 = 3, and z = 3 at index 0.
		Assert.True(left[3, 2] && left[0, 0] && !left[3, 0]);
		Assert.True(top[1, 0] && top[0, 3] && !top[1, 3]);
		// Only front, left and top have projections; Back gives null.
		Assert.Null(GameController.GetMatrixFromPerspective(GameController.Perspective.Back, matrix));
		// Front is 2 by 3 and top 2 by 4, so they are not equal.
		Assert.False(ArrayExt.ArrayEquality(front, top));
	}

	[Fact]
	public void ShuffleTransformations_MirrorAndExchange_AreTheirOwnInverses()
	{
		var size = new Vector(4, 4, 2);
		// Mirroring maps a coordinate c to size - 1 - c: x 0 becomes 3 in size 4, and z 1 becomes
		// 0 in size 2.
		Assert.Equal(new Vector(3, 1, 1), new Mirroring(Mirroring.Axis.X, size).Transform(new Vector(0, 1, 1)));
		Assert.Equal(new Vector(0, 1, 0), new Mirroring(Mirroring.Axis.Z, size).Transform(new Vector(0, 1, 1)));
		// The XY exchange swaps X and Y, both 4 long here.
		Assert.Equal(new Vector(1, 3, 0), new Exchange(Exchange.Exchanges.XY, size).Transform(new Vector(3, 1, 0)));
		// X and Z differ in size, so that exchange leaves the point where it is
		Assert.Equal(new Vector(3, 1, 0), new Exchange(Exchange.Exchanges.XZ, size).Transform(new Vector(3, 1, 0)));

		// A mirror on the same axis undoes itself; a different axis or a different kind of
		// transformation is not its inverse.
		Assert.True(new Mirroring(Mirroring.Axis.Y, size).IsInverseTransformation(new Mirroring(Mirroring.Axis.Y, size)));
		Assert.False(new Mirroring(Mirroring.Axis.Y, size).IsInverseTransformation(new Mirroring(Mirroring.Axis.X, size)));
		Assert.False(new Exchange(Exchange.Exchanges.XY, size).IsInverseTransformation(new Mirroring(Mirroring.Axis.X, size)));
		Assert.True(new Exchange(Exchange.Exchanges.YZ, size).IsInverseTransformation(new Exchange(Exchange.Exchanges.YZ, size)));
	}

	[Fact]
	public void Ratings_CountStars_UnlockByPrimes_RatedOnlyInRange()
	{
		Assert.Equal(0, RatingEntry.RateToInt(Rating.Unrated));
		// RateToInt counts the set flags: Solved and SolvedFast give 2 stars.
		Assert.Equal(2, RatingEntry.RateToInt(Rating.Solved | Rating.SolvedFast));
		var set = new RatingSet
		{
			new RatingEntry { Rate = Rating.Solved | Rating.SolvedOptimal | Rating.SolvedFast, Score = 10 },
			new RatingEntry { Rate = Rating.Solved, Score = 5 }
		};
		// Stars add up to 3 + 1 = 4, and scores to 10 + 5 = 15.
		Assert.Equal(4, set.OverallRating);
		Assert.Equal(15, set.OverallScore);
		Assert.False(set.OverallMinimal);
		Assert.True(new RatingSet().OverallMinimal);

		Game.Ratings.Clear();
		// These are the stars needed to unlock level indices 0 to 5 of set 0.
		Assert.Equal(new[] { 0, 1, 2, 3, 5, 7 }, Enumerable.Range(0, 6).Select(i => Game.CaculateUnlockCount(0, i)));
		Assert.True(Game.IsLevelUnlocked(0, 0));
		Assert.False(Game.IsLevelUnlocked(0, 1));
		Game.Ratings.Add(set);
		// With 4 stars, index 3 needs 3 and opens, while index 4 needs 5 and stays shut.
		Assert.True(Game.IsLevelUnlocked(0, 3));
		Assert.False(Game.IsLevelUnlocked(0, 4));
		// Entries exist only for indices 0 and 1 of set 0, so index 2 and any level of set 1 count
		// as unrated.
		Assert.True(Game.IsRated(0, 1));
		Assert.False(Game.IsRated(0, 2));
		Assert.False(Game.IsRated(1, 0));
		// A set index with no ratings sums to 0.
		Assert.Equal(0, Game.Ratings.SumRatings(5));
		Game.Ratings.Clear();
	}

	[Fact]
	public void Scoring_RewardsEachViewCellOnce_LessAsTimeGoesBy()
	{
		var quick = new Session();
		quick.OpenLevel(0);
		quick.BuildTarget();
		// 500000 / 9 is integer division, giving 55555 per rewarded view cell; nine cells make
		// 499995 for an immediate solve.
		Assert.Equal(9 * (500000 / 9), quick.Controller.Score);

		var slow = new Session();
		slow.OpenLevel(0);
		slow.Do("wait 150");
		slow.BuildTarget();
		// At 150 seconds each cell earns (int)(55555 * 0.25) = 13888, which is 124992 in all.
		Assert.Equal(9 * (int)(500000 / 9 * 0.25f), slow.Controller.Score);

		var late = new Session();
		late.OpenLevel(0);
		late.Do("wait 400");
		late.BuildTarget();
		// At 400 seconds the factor is 0.05, which is 2777 per cell and 24993 in all.
		Assert.Equal(9 * (int)(500000 / 9 * 0.05f), late.Controller.Score);
	}

	[Fact]
	public void RatingsKeptOnDisk_OnlyImprovementsWritten()
	{
		var session = new Session();
		session.OpenLevel(0);
		session.BuildTarget();
		var saved = Game.DeserializeRatingsData();
		Assert.Equal(Rating.Solved | Rating.SolvedOptimal | Rating.SolvedFast, saved[0][0].Rate);
		long score = saved[0][0].Score;
		Assert.True(score > 0);

		// Restarting and waiting 160 seconds makes the second solve score lower.
		session.Do("wait 3\nclick Restart\nwait 160");
		session.BuildTarget();
		Assert.True(session.Controller.Score < score);
		// The lower score is not written, so the file keeps the first one.
		Assert.Equal(score, Game.DeserializeRatingsData()[0][0].Score);
	}

	[Fact]
	public void Fades_EndExactlyOnTheirLastFrame()
	{
		var session = new Session();
		var group = session.UI.MainMenu.GetComponent<CanvasGroup>();
		Assert.Equal(1f, group.alpha);
		session.Do("click Credits\nwait 2");
		Assert.False(session.UI.MainMenu.gameObject.activeSelf);

		session.Do("click Back\nwait 2\nclick Cube\nwait 2\nclick 1\nwait 3");
		session.Add(new Vector(0, 0, 0));
		var cube = session.UI.Playground.GetComponentsInChildren<Cube>().Single();
		session.Do("wait 0.6");
		// The fade-in must land on exactly full scale, not just near it.
		Assert.Equal(Vector3.one, cube.transform.localScale);
		session.Do("click Undo\nwait 0.3");
		// The fade-out on Undo ends by deactivating the cube within 0.3 seconds.
		Assert.False(cube.gameObject.activeSelf);
	}

	[Fact]
	public void States_ChangesDuringATransitionAreDropped_BackHasNoRouteInMainMenu()
	{
		var session = new Session();
		// Back has no route from the main menu, so the device reports it disabled.
		Assert.Contains("cannot click Back: disabled", session.Do("click Back"));
		session.UI.State = States.CreditsMenu;
		// This second change arrives while the move to credits is still running and is dropped.
		session.UI.State = States.LevelSelector;
		session.Do("wait 2");
		Assert.Equal(States.CreditsMenu, session.UI.State);
	}

	[Fact]
	public void MessageBox_TwoCaptionsHideTheThird_AQueuedMessageIsNotReplaced()
	{
		var session = new Session();
		var results = new List<MessageBox.DialogResult>();
		session.UI.Narrator.Ask("Keep going?", new[] { "Go", "Stop" }, results.Add);
		session.UI.Narrator.TellStory(results.Add, "Another story");
		string screen = session.Do("wait 1\nscreen");
		Assert.Contains("text Message: Keep going?", screen);
		Assert.Contains("button ButtonNegative: Stop", screen);
		// With two captions only two buttons show, and the second caption goes on the negative
		// one.
		Assert.DoesNotContain("ButtonAlternative", screen);
		session.Do("click Go\nwait 1");
		// Only the question's answer is recorded: the story told meanwhile waits its turn instead
		// of replacing it, and its callback has not run.
		Assert.Equal(new[] { MessageBox.DialogResult.Yes }, results);
	}

	[Fact]
	public void Texts_UnlockMessageSingularOrPlural_TimeAsMinutesAndSeconds()
	{
		Assert.Equal("You need 1 more star to unlock this level.", Localization.FormatUnlockMessage(1));
		Assert.Equal("You need 3 more stars to unlock this level.", Localization.FormatUnlockMessage(3));
		Assert.Equal("2:05", MathExt.TimeToStringShort(125.5f));
		// 125.5 seconds is 2 minutes 5 seconds; the long form adds the half second as 50.
		Assert.Equal("2:05:50", MathExt.TimeToString(125.5f));
	}

	[Fact]
	public void Levels_SortBySetThenDifficulty_MoveWithinAndBetweenSets()
	{
		var flat = new Level(0, new Vector(2, 1, 2), new[] { new Vector(0, 0, 0), new Vector(1, 0, 1) });
		var column = new Level(0, new Vector(1, 3, 1), new[] { new Vector(0, 0, 0), new Vector(0, 1, 0), new Vector(0, 2, 0) });
		var later = new Level(1, new Vector(1), new[] { new Vector(0, 0, 0) });
		var sorted = new List<Level> { later, column, flat };
		sorted.Sort();
		// Set decides first; within set 0, the two-cube flat level sorts before the three-cube
		// column.
		Assert.Equal(new[] { flat, column, later }, sorted);

		var levels = new Levels { new LevelSet { flat, column }, new LevelSet { later } };
		levels[0].ChangeIndex(column, 0);
		Assert.Equal(new[] { column, flat }, levels[0]);
		// An index equal to the set's count leaves the level first.
		levels[0].ChangeIndex(column, 2);
		Assert.Equal(column, levels[0][0]);
		// ChangeSet appends the level to the end of set 1 and updates its Set.
		levels.ChangeSet(flat, 1);
		Assert.Equal(new[] { later, flat }, levels[1]);
		Assert.Equal(1, flat.Set);
	}
}
