/*
 * Drives the game end to end, one job a player sees per test. Each test builds a Session, which
 * resets preferences and ratings and loads the Main scene, then feeds it device scripts of click,
 * tap, hold, drag, wait and screen lines. Results are read back from the printed screen dump, the
 * collected output log, the UI state and the current GameController. A few tests set the static
 * Game.Ratings or Preferences directly before driving the UI. The persistence and language tests
 * instead start separate program runs that share a data folder passed to Session.RunProgram.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using States = UIController.States;

/// <summary>One test a job of shared/jobs.md, through the scenes the start builds and the device.</summary>
public class JobTests
{
	[Fact]
	public void Intro_FadesInThenLoadsMain_OrOnATouch()
	{
		// The session hooks up the output writer and resets the preferences; the intro scene
		// loaded next is what this test watches.
		new Session();
		Player.LoadScene(Scenes.IntroSceneName);
		// In the intro scene the main camera has no parent; a CameraController parent is how the
		// later asserts tell that Main has taken over.
		Assert.Null(Camera.main.transform.parent);
		Player.Run(2.5f);
		var developer = Player.Roots.Select(r => r.GetComponent<IntroController>()).First(c => c != null).Developer;
		// At 2.5 seconds the developer logo is partway through its fade, so its alpha must sit
		// strictly between hidden and fully shown.
		Assert.InRange(developer.canvasRenderer.GetAlpha(), 0.1f, 0.9f);
		Player.Run(2.5f);
		// After 5 seconds in all, the intro has handed over to Main without any input.
		Assert.NotNull(Camera.main.transform.parent.GetComponent<CameraController>());

		Player.LoadScene(Scenes.IntroSceneName);
		// A tap at 1.5 seconds, well before the timed hand-over, must reach Main on its own.
		Device.Run(new StringReader("wait 1.5\ntap 10 10"));
		Assert.NotNull(Camera.main.transform.parent.GetComponent<CameraController>());
	}

	[Fact]
	public void MainMenu_CubeOpensTutorialFirst_ThenLevelSelector_CreditsOpensCredits()
	{
		// Without the PlayedTutorial flag the Cube button leads into the tutorial; the default
		// session sets the flag, so the same click below opens the level selector instead.
		var first = new Session(playedTutorial: false);
		Assert.Equal(States.MainMenu, first.UI.State);
		Assert.Contains("button Cube", first.Screen());
		// The two-second wait lets the menu transition finish before the state is read.
		first.Do("click Cube\nwait 2");
		Assert.IsType<TutorialController>(first.Controller);

		var later = new Session();
		later.Do("click Cube\nwait 2");
		Assert.Equal(States.LevelSelector, later.UI.State);

		var credits = new Session();
		credits.Do("click Credits\nwait 2");
		Assert.Equal(States.CreditsMenu, credits.UI.State);
	}

	[Fact]
	public void Credits_ShowUpperCaseTexts_BackReturnsToMainMenu()
	{
		var session = new Session();
		string screen = session.Do("click Credits\nwait 2\nscreen");
		// The screen dump joins a text's lines with " / ", so each assert checks both lines of one
		// text, in upper case.
		Assert.Contains("text CreditsText: CODE, DESIGN: / SAM EXAMPLE", screen);
		Assert.Contains("text Copyright: COPYRIGHT 2015 / BY SAM EXAMPLE", screen);
		session.Do("click Back\nwait 2");
		Assert.Equal(States.MainMenu, session.UI.State);
	}

	[Fact]
	public void SignIn_ThenAchievementsButtonShowsReportedOnes_EachReportedOnce()
	{
		var session = new Session();
		// Signing in happens while the session is built, so its line is already in the output.
		Assert.Contains("signed in", session.Output);
		session.UI.Social.ReportProgress("ACHIEVEMENT_ID_RATE");
		// The second report of the same achievement must not add a second achievement line, as the
		// Single check below confirms.
		session.UI.Social.ReportProgress("ACHIEVEMENT_ID_RATE");
		string output = session.Do("click Achievements");
		Assert.Single(session.Output.Split('\n'), l => l.StartsWith("achievement ACHIEVEMENT_ID_RATE"));
		Assert.Matches("achievements: .*ACHIEVEMENT_ID_RATE", output);
	}

	[Fact]
	public void LevelSelector_ListsSet_LocksByStars_ShowsRibbons_SwitchesAndWrapsSets()
	{
		var session = new Session();
		// One rating of Solved and SolvedOptimal, that is two stars, is put into set 0 before the
		// selector opens.
		Game.Ratings.Add(new RatingSet { new RatingEntry { Rate = GameController.Rating.Solved | GameController.Rating.SolvedOptimal } });
		string screen = session.Do("click Cube\nwait 2\nscreen");
		Assert.Contains("text SetName: BEGINNER", screen);
		// Each set lists 15 level buttons; the pattern counts only buttons whose label is a
		// number.
		Assert.Equal(15, Regex.Matches(screen, @"button LevelItem\(Clone\): \d+\n").Count);
		// two stars unlock the levels that need 0, 1 and 2
		Assert.Equal(3, screen.Split('\n').Count(l => l == "image LevelImage: LevelNormal0"));
		// The two stars held show up as the Ribbon2 image.
		Assert.Contains("image Ribbon: Ribbon2", screen);

		// Level 4 sits at index 3, whose unlock count is 3 stars; with 2 stars held the message
		// asks for 1 more. The Frame click after it dismisses the message.
		Assert.Contains("text Message: You need 1 more star to unlock this level.", session.Do("click 4\nwait 3\nscreen"));
		session.Do("click Frame\nwait 1");
		screen = session.Do("click Next\nwait 1\nscreen");
		Assert.Contains("text SetName: INTERMEDIATE", screen);
		Assert.Equal(15, Regex.Matches(screen, @"button LevelItem\(Clone\): \d+\n").Count);
		Assert.Contains("text SetName: BEGINNER", session.Do("click Previous\nwait 1\nscreen"));
		// Previous from the first set wraps round to ADVANCED, and Next from there wraps back to
		// BEGINNER.
		Assert.Contains("text SetName: ADVANCED", session.Do("click Previous\nwait 1\nscreen"));
		Assert.Contains("text SetName: BEGINNER", session.Do("click Next\nwait 1\nscreen"));
		// The selector's Tutorial button starts the tutorial even though this session has already
		// played it.
		session.Do("click Tutorial\nwait 2");
		Assert.IsType<TutorialController>(session.Controller);
	}

	[Fact]
	public void PlayLevel_ShowsViews_TapAddsHoldRemoves_DragAndViewButtonsTurn_UndoReverts()
	{
		// Level 0 has a target of 3 cubes, and its front grid prints two rows of two cells, each
		// 'w' or '.'.
		var session = new Session();
		session.OpenLevel(0);
		string screen = session.Screen();
		Assert.Contains("text CubeCount: 0/3", screen);
		Assert.Contains("text Timer: 0:00", screen);
		Assert.Matches("grid ViewFrontGrid: [w.]{2} [w.]{2}", screen);

		var camera = session.UI.CameraController;
		// Each view button sets the camera's target angle; Side turns it to the right-hand view.
		session.Do("click Side\nwait 1");
		Assert.Equal(CameraController.RightEuler, camera.TargetEuler);
		session.Do("click Front\nwait 1");
		Assert.Equal(CameraController.FrontEuler, camera.TargetEuler);
		session.Do("click Top\nwait 3");
		Assert.Equal(CameraController.TopEuler, camera.TargetEuler);
		Assert.True(session.UI.IngameMenu.ViewTop.Highlighted);

		// The screen dump gives each tagged object's screen position; the ViewBottom tile serves
		// as the tap point.
		var (x, y) = Session.Where(session.Screen(), "ViewBottom");
		session.Do($"tap {x} {y}\nwait 1");
		Assert.Equal(1, session.Controller.CurrentCubeCount);
		// A second tap at the same pixel adds another cube, and the checks below show it stacked
		// above the first at heights 0 and 1.
		session.Do($"tap {x} {y}\nwait 1");
		Assert.Equal(2, session.Controller.CurrentCubeCount);
		var built = Session.Cells(session.Controller.CurrentMatrix);
		Assert.Equal(new[] { 0, 1 }, built.Select(c => c.Y));
		// X * 10 + Z gives one number per column, unique here because no coordinate reaches 10; a
		// single distinct value means both cubes share X and Z.
		Assert.Single(built.Select(c => c.X * 10 + c.Z).Distinct());
		Assert.Contains("text CubeCount: 2/3", session.Screen());
		// Once cubes stand, the top grid shows a G or R cell.
		Assert.Matches("grid ViewTopGrid: .*[GR]", session.Screen());

		// Holding at the same point for one second removes a cube, and Undo brings it back.
		session.Do($"hold {x} {y} 1\nwait 1");
		Assert.Equal(1, session.Controller.CurrentCubeCount);
		session.Do("click Undo\nwait 1");
		Assert.Equal(2, session.Controller.CurrentCubeCount);

		float yaw = camera.TargetEuler.y;
		// A 100-pixel drag to the right must turn the target yaw by more than 20 degrees.
		session.Do("drag 240 300 340 300\nwait 1");
		Assert.True(camera.TargetEuler.y - yaw > 20);
	}

	[Fact]
	public void SolveLevel_RatesScoresSavesUnlocksReports_NextAndRestart()
	{
		// Building the target right after opening earns all three stars, SolvedFast included.
		var session = new Session();
		session.OpenLevel(0);
		session.BuildTarget();
		session.Do("wait 3");
		var controller = session.Controller;
		Assert.Equal(States.LevelEnded, session.UI.State);
		Assert.Equal(GameController.Rating.Solved | GameController.Rating.SolvedOptimal | GameController.Rating.SolvedFast, controller.LastRating);
		string screen = session.Screen();
		Assert.Contains("text Star1Label: SOLVED", screen);
		// Each earned star shows one Shine image, three here.
		Assert.Equal(3, screen.Split('\n').Count(l => l == "image Shine: Shine"));
		// With ratings cleared by the session, the new score is also the high score, printed with
		// thousands separators.
		Assert.Contains($"text RatingLabel: BEGINNER 01 / SCORE: {controller.Score:N0} / HIGHSCORE: {controller.Score:N0}", screen);
		Assert.True(File.Exists(Path.Combine(Session.DataPath, "Ratings.xml")));
		// Three stars in set 0 reach the unlock count of level index 3, so that level opens.
		Assert.True(Game.IsLevelUnlocked(0, 3));
		Assert.Contains("score " + controller.Score + " on LEADERBOARD_ID_SET1", session.Output);
		Assert.Contains("analytics levelCompleted", session.Output);

		// Next on the end screen goes back to the selector; the second level is then opened,
		// solved and restarted from its end screen, which returns to Ingame with no cubes.
		session.Do("click Next\nwait 2");
		Assert.Equal(States.LevelSelector, session.UI.State);
		session.Do("click 2\nwait 3");
		session.BuildTarget();
		session.Do("wait 3\nclick Restart\nwait 3");
		Assert.Equal(States.Ingame, session.UI.State);
		Assert.Equal(0, session.Controller.CurrentCubeCount);
	}

	[Fact]
	public void BackInLevel_AsksFirst_NoStays_RestartReloads_YesLeaves()
	{
		var session = new Session();
		session.OpenLevel(0);
		// One cube is placed so that No and Restart can be told apart by the cube count.
		session.Add(new Vector(0, 0, 0));
		Assert.Contains("text Message: Do you want to leave this level?", session.Do("click Back\nwait 1\nscreen"));
		session.Do("click No\nwait 2");
		Assert.Equal(States.Ingame, session.UI.State);
		Assert.False(session.UI.Narrator.MessageBox.Visible);
		Assert.Equal(1, session.Controller.CurrentCubeCount);

		// Restart from the same question reloads the level empty; Yes then leaves to the selector.
		session.Do("click Back\nwait 1\nclick Restart\nwait 2");
		Assert.Equal(0, session.Controller.CurrentCubeCount);
		session.Do("click Back\nwait 1\nclick Yes\nwait 2");
		Assert.Equal(States.LevelSelector, session.UI.State);
	}

	[Fact]
	public void TimeLimit_ExpiresAfter300Seconds_ThenNoQuickStar()
	{
		var session = new Session();
		session.OpenLevel(0);
		// 302 seconds runs past the 300-second limit, after which the timer text reads TIME IS UP.
		Assert.Contains("text Timer: TIME IS UP", session.Do("wait 302\nscreen"));
		session.BuildTarget();
		// Solving after the limit still counts as solved and optimal but loses the SolvedFast
		// star.
		Assert.Equal(GameController.Rating.Solved | GameController.Rating.SolvedOptimal, session.Controller.LastRating);
	}

	[Fact]
	public void FirstLevel_RightViewsWithTooManyCubes_NarratorTells_ThenPlayGoesOn()
	{
		var session = new Session();
		session.OpenLevel(0);
		// The three projections of the target bound which cells can be filled without breaking any
		// view.
		var target = session.Controller.TargetMatrix;
		var front = GameController.GetMatrixFromPerspective(GameController.Perspective.Front, target);
		// The left view stores Z reversed, so in the loop below cell z reads column 1 - z of this
		// 2-wide level.
		var left = GameController.GetMatrixFromPerspective(GameController.Perspective.Left, target);
		var top = GameController.GetMatrixFromPerspective(GameController.Perspective.Top, target);
		// every cell that all three views allow, the ones the target leaves empty first
		foreach (bool spare in new[] { true, false })
			for (int x = 0; x < 2; x++)
				for (int y = 0; y < 2; y++)
					for (int z = 0; z < 2; z++)
						if (front[x, y] && left[1 - z, y] && top[x, z] && target[x, y, z] != spare)
							session.Add(new Vector(x, y, z));
		// Filling the empty cells first keeps the views from matching before the extra cube is in;
		// the result is 4 cubes against a target of 3.
		Assert.Equal(4, session.Controller.CurrentCubeCount);
		// With all views right but more cubes than the target, the narrator speaks and play pauses
		// in IngameNarration.
		Assert.Contains("text Message: All three views are right", session.Do("wait 4\nscreen"));
		Assert.Equal(States.IngameNarration, session.UI.State);
		// Two Frame clicks take the narration back to Ingame.
		session.Do("click Frame\nwait 4\nclick Frame\nwait 3");
		Assert.Equal(States.Ingame, session.UI.State);
	}

	/// <summary>
	/// A 2 by 2 by 2 block at X and Z from 1 to 2 and Y from 0 to 1; adding it while the tutorial
	/// waits for the reproduced build earns Well done.
	/// </summary>
	private static readonly Vector[] TutorialBlock =
	{
		new Vector(2, 0, 2), new Vector(2, 0, 1), new Vector(1, 0, 2), new Vector(1, 0, 1),
		new Vector(2, 1, 2), new Vector(2, 1, 1), new Vector(1, 1, 2), new Vector(1, 1, 1)
	};

	[Fact]
	public void Tutorial_StoryPreviewRebuildOptimizeFinish_BackAborts()
	{
		var session = new Session(playedTutorial: false);
		// These waits and Frame clicks step through the tutorial's story until it has built its
		// own 8 cubes.
		session.Do("click Cube\nwait 8\nclick Frame\nwait 8\nclick Frame\nwait 6\nclick Frame\nwait 20");
		Assert.Equal(8, session.Controller.CurrentCubeCount);
		Assert.Contains("text Message: Now it is your turn.", session.Screen());
		session.Do("click Frame\nwait 3");
		// Frame after the turn message puts the tutorial into WaitForReproduceBuild, where the
		// player's build is checked.
		Assert.Equal(TutorialController.InternalStates.WaitForReproduceBuild, ((TutorialController)session.Controller).InternalState);
		session.Add(TutorialBlock);
		Assert.Contains("text Message: Well done!", session.Do("wait 6\nscreen"));
		// After Well done the tutorial shows 4 cubes, then returns to 8 for the player to thin
		// out.
		session.Do("click Frame\nwait 12");
		Assert.Equal(4, session.Controller.CurrentCubeCount);
		session.Do("click Frame\nwait 3");
		Assert.Equal(8, session.Controller.CurrentCubeCount);
		// Removing these four leaves two opposite corners per layer, (2,0,2), (1,0,1), (2,1,1) and
		// (1,1,2); every front, left and top cell of the block is still covered, so 4 cubes give
		// the same views and earn Perfect.
		foreach (var cell in new[] { new Vector(1, 0, 2), new Vector(2, 0, 1), new Vector(2, 1, 2), new Vector(1, 1, 1) })
			session.Controller.HandleRemoveCube(cell);
		Assert.Contains("text Message: Perfect!", session.Do("wait 6\nscreen"));
		session.Do("click Frame\nwait 3");
		Assert.Equal(States.LevelSelector, session.UI.State);
		Assert.Contains("analytics tutorialCompleted", session.Output);
		Assert.Contains("achievement TUTORIAL_ACHIEVEMENT_ID", session.Output);
		// Finishing the tutorial sets the PlayedTutorial flag in Preferences.
		Assert.True((Preferences.Flags & Preferences.PreferenceFlags.PlayedTutorial) != 0);

		// a second pointing story asked for while the first one's pointer still moves waits its turn
		string pointed = "";
		session.UI.Narrator.PointAt(() => pointed += "1", false, Vector3.zero);
		session.Do("wait 0.6");
		// The second request comes 0.6 seconds in, while the first pointer still moves; after 5
		// seconds both callbacks have run, in request order.
		session.UI.Narrator.PointAt(() => pointed += "2", false, Vector3.one);
		session.Do("wait 5");
		Assert.Equal("12", pointed);

		var aborted = new Session(playedTutorial: false);
		aborted.Do("click Cube\nwait 8\nclick Frame\nwait 8\nclick Frame\nwait 6\nclick Frame\nwait 20\nclick Frame\nwait 3\nclick Back\nwait 2");
		Assert.Equal(States.LevelSelector, aborted.UI.State);
		// The text after the abort event must name the state the tutorial was in when Back was
		// clicked.
		Assert.Contains("atState=WaitForReproduceBuild", aborted.Output.Split("analytics tutorialAborted")[1]);
	}

	[Fact]
	public void RatingPrompt_AtPlayCount15_YesOpensStoreAndSetsRated_NotYetLeavesIt()
	{
		// Starting from 14 plays, solving and then going Next brings up the rating prompt; its
		// analytics line reports playCount 16.
		var session = new Session(playCount: 14);
		session.OpenLevel(0);
		session.BuildTarget();
		string screen = session.Do("wait 3\nclick Next\nwait 3\nscreen");
		Assert.Contains("text Message: Do you like the game?", screen);
		session.Do("click Rate it\nwait 1");
		// Rate it opens the store page and sets RatedApp.
		Assert.Contains("open https://play.google.com/store/apps/details?id=", session.Output);
		Assert.Contains("analytics promptAnswered dialogName=RatingPrompt dialogResult=Yes playCount=16", session.Output);
		Assert.True((Preferences.Flags & Preferences.PreferenceFlags.RatedApp) != 0);
		Assert.Equal(16, Preferences.PlayCount);

		var later = new Session(playCount: 30);
		// With 30 plays the prompt appears on clicking Cube; Not yet leaves RatedApp clear and
		// opens nothing.
		later.Do("click Cube\nwait 3\nclick Not yet\nwait 1");
		Assert.Equal(0, (int)(Preferences.Flags & Preferences.PreferenceFlags.RatedApp));
		Assert.DoesNotContain("open ", later.Output);
	}

	[Fact]
	public void Share_TakesScreenshotAfterFrameAndOpensTweet()
	{
		var session = new Session();
		session.OpenLevel(0);
		session.BuildTarget();
		// The share button opens a prefilled post link and writes Screenshot.png into the data
		// folder.
		session.Do("wait 3\nclick Twitter");
		Assert.Contains("open https://twitter.com/intent/tweet?text=I%20solved", session.Output);
		byte[] png = File.ReadAllBytes(Path.Combine(Session.DataPath, "Screenshot.png"));
		// The first four bytes are the PNG file signature, so an image file was written.
		Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png.Take(4).ToArray());
	}

	[Fact]
	public void ColourSchemes_CubesTakeTheSetsBitmapColours_FadeToGreenWhileRight()
	{
		var session = new Session();
		var provider = session.UI.ColorProvider;
		// The scheme in use at start has (40, 90, 200) as its first primary colour.
		AssertColor(new Color(40 / 255f, 90 / 255f, 200 / 255f), provider.CurrentColorScheme.PrimaryColors[0]);
		session.Do("wait 6");
		// After 6 seconds, material 1 has taken on the scheme's second primary colour.
		AssertColor(provider.CurrentColorScheme.PrimaryColors[1], provider.Materials[1].color);
		session.OpenLevel(0);
		session.BuildTarget();
		Assert.IsType<GreenScheme>(provider.CurrentColorScheme);
		session.Do("wait 8");
		// After 8 more seconds, material 1 has faded to the green scheme's colour.
		AssertColor(new Color(80 / 255f, 210 / 255f, 90 / 255f), provider.Materials[1].color);
	}

	/// <summary>
	/// Compares red, green and blue only, by their summed absolute difference: 0.01 off in red plus
	/// 0.009 in green makes 0.019, which passes. Alpha is ignored.
	/// </summary>
	private static void AssertColor(Color expected, Color actual)
	{
		Assert.True(System.Math.Abs(expected.r - actual.r) + System.Math.Abs(expected.g - actual.g) + System.Math.Abs(expected.b - actual.b) < 0.02f, expected + " != " + actual);
	}

	[Fact]
	public void Sound_MusicCrossFades_TonesCycle_CubesPlayFades()
	{
		var session = new Session();
		// The screen dump names the music playing and its volume.
		Assert.Contains("music MenuMusic volume=0.70", session.Screen());
		session.OpenLevel(0);
		string screen = session.Screen();
		// Opening a level swaps the menu music for the ambient track.
		Assert.Contains("music AmbientTrack volume=0.70", screen);
		Assert.DoesNotContain("music MenuMusic", screen);
		Assert.Contains("sound Tone1\n", session.Output);
		// View clicks step through the tones: after Tone1 on entry, two Top clicks reach Tone3,
		// and a third wraps back to Tone1.
		Assert.Contains("sound Tone3\n", session.Do("click Top\nclick Top"));
		Assert.Contains("sound Tone1\n", session.Do("click Top"));
		session.Add(new Vector(0, 0, 0));
		// A cube added and then undone plays both the fade-in and the fade-out sound.
		session.Do("wait 1\nclick Undo");
		Assert.Contains("sound CubeFadeIn", session.Output);
		Assert.Contains("sound CubeFadeOut", session.Output);
	}

	[Fact]
	public void Scenery_StarsTwinkle_TilesTurn_PillarStands_CubesPooled_MeshesPrewarmed()
	{
		var session = new Session();
		// Find returns the first component of that type on any scene root.
		T Find<T>() => Player.Roots.Select(r => r.GetComponent<T>()).First(c => c != null);
		var stars = Find<StarController>().GetComponentsInChildren<Star>(true);
		Assert.Equal(50, stars.Length);
		// Of the 50 stars, at least one is active by now.
		Assert.Contains(stars, s => s.gameObject.activeSelf);
		var tiles = Find<Tiles>().GetComponentsInChildren<Rotate>();
		Assert.Equal(625, tiles.Length);
		float before = tiles[0].transform.localEulerAngles.y;
		session.Do("wait 1");
		// The tiles turn 6 degrees per second, checked to two decimal places.
		Assert.Equal(before + 6f, tiles[0].transform.localEulerAngles.y, 2);
		Assert.Equal(8, Find<Pillar>().GetComponentsInChildren<MeshRenderer>().Length);
		var playground = session.UI.Playground;
		// No Prebuilder is left on the playground, while 30 cubes, active or not, already sit
		// pooled under it.
		Assert.Null(playground.GetComponent<Prebuilder>());
		Assert.Equal(30, playground.GetComponentsInChildren<Cube>(true).Length);
		Assert.Equal(3, Find<Prewarm>().GetComponentsInChildren<MeshFilter>().Length);
	}

	[Fact]
	public void SavedState_SurvivesARestart()
	{
		// Three program runs share one data folder: the second still opens on BEGINNER and moves
		// to the next set, and the third opens on INTERMEDIATE. So the chosen set survives a
		// restart; each run first waits 8 seconds for the intro.
		string data = Session.NewDataPath();
		Session.RunProgram("wait 8\nclick Cube\nwait 2\n", data);
		string second = Session.RunProgram("wait 8\nclick Cube\nwait 2\nscreen\nclick Next\nwait 2\n", data);
		Assert.Contains("text SetName: BEGINNER", second);
		string third = Session.RunProgram("wait 8\nclick Cube\nwait 2\nscreen\n", data);
		Assert.Contains("text SetName: INTERMEDIATE", third);
	}

	[Fact]
	public void Analytics_LevelEventsCarryTheirData()
	{
		var session = new Session();
		session.OpenLevel(0);
		session.Add(new Vector(0, 0, 0));
		session.Do("click Back\nwait 1\nclick Restart\nwait 2\nclick Back\nwait 1\nclick Yes\nwait 2");
		// The restart event reports the one placed cube against the target of 3.
		Assert.Contains("analytics levelRestarted levelSet=0 levelIdx=0 currentCubeCount=1 targetCubeCount=3 elapsedTime=", session.Output);
		// The abort after the restart reports the emptied level, zero cubes and zero moves.
		Assert.Matches("analytics levelAborted levelSet=0 levelIdx=0 currentCubeCount=0 .* moves=0 playCount=0 liteVersion=False", session.Output);
	}

	[Fact]
	public void Texts_ComeFromTheSystemLanguageBundleOverEnglish()
	{
		string data = Session.NewDataPath();
		// The preferences file written first makes Cube lead straight to the level selector, as
		// the asserted set name shows.
		File.WriteAllText(Path.Combine(data, "PlayerPrefs.txt"), "Flags=1\n");
		// A German locale in LANG selects the German texts, while set names stay in English.
		string german = Session.RunProgram("wait 8\nscreen\nclick Cube\nwait 2\nscreen\n", data, "de_DE.UTF-8");
		Assert.Contains("text CreditsLabel: MITWIRKENDE", german);
		Assert.Contains("text TutorialLabel: ANLEITUNG", german);
		Assert.Contains("text SetName: BEGINNER", german);
		// LANG set to C falls back to the English texts.
		string english = Session.RunProgram("wait 8\nscreen\n", Session.NewDataPath(), "C");
		Assert.Contains("text CreditsLabel: CREDITS", english);
	}
}
