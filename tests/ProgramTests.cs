/*
 * Runs the built game as its own process through Session.RunProgram, piping device commands into
 * standard input and checking what it prints. The editor test then reads the saved level file back
 * with XmlSerializer.
 */
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Xunit;

/// <summary>The program run as the README starts it, on typed device commands.</summary>
public class ProgramTests
{
	[Fact]
	public void Start_ShowsTheMainMenu_ThenCubeReachesTheTutorialsFirstMessage()
	{
		string output = Session.RunProgram("wait 8\nscreen\nclick Cube\nwait 4\nscreen\n", Session.NewDataPath());
		Assert.Contains("button Cube", output);
		Assert.Contains("text CreditsLabel: CREDITS", output);
		Assert.Contains("text Message: Hello, I am Qubie.", output);
	}

	[Fact]
	public void Editor_BrowsesEditsMovesAndReordersLevels_AndSavesThem()
	{
		string data = Session.NewDataPath();
		File.WriteAllText(Path.Combine(data, "PlayerPrefs.txt"), "Flags=1\n");
		// Splitting on "music " cuts the output at each screen dump's music line, so steps[k]
		// holds the k-th dump and whatever follows it.
		string[] steps = Session.RunProgram(
			"wait 8\nclick Cube\nwait 2\nclick 1\nwait 3\nscreen\n" +
			"gui >>\nwait 0.1\nscreen\nkey LeftArrow\nwait 0.1\nscreen\ngui >\nwait 0.1\nscreen\n" +
			"gui New\nwait 0.1\nscreen\nkey F\ngui Save\nwait 0.1\nscreen\nkey O\nwait 0.1\nscreen\n" +
			"gui Delete\nwait 0.1\nscreen\ngui Intermediate (15)\nwait 0.1\nscreen\nkey S\n",
			data, "C", "editor").Split("music ");
		Assert.DoesNotContain("no GUI control", string.Concat(steps));

		Assert.Contains("gui 1/15 [<<] [>>] [Save] [New] [Delete] [<] [>] [*Beginner (15)] [Intermediate (15)] [Advanced (15)]", steps[1]);
		Assert.Contains("gui 2/15", steps[2]);
		Assert.Contains("text CubeCount: 2/2", steps[2]);
		Assert.Contains("gui 1/15", steps[3]);
		Assert.Contains("gui 2/15", steps[4]);
		Assert.Contains("text CubeCount: 3/3", steps[4]);
		// New appends a 16th level to the set.
		Assert.Contains("gui 16/16", steps[5]);
		Assert.Contains("text CubeCount: 64/0", steps[6]);
		// Key O brings the 64-cube build down to between 16 and 63 cubes.
		int optimized = int.Parse(steps[7].Split("text CubeCount: ")[1].Split('/')[0]);
		Assert.InRange(optimized, 16, 63);
		Assert.Contains("[*Beginner (15)]", steps[8]);
		Assert.Contains("[*Beginner (14)] [Intermediate (16)]", steps[9]);

		Levels levels;
		using (var reader = File.OpenText(Path.Combine(data, "LevelAsset.xml")))
			levels = (Levels)new XmlSerializer(typeof(Levels)).Deserialize(reader);
		// The saved sets hold 14, 16 and 15 levels, the moved level sits last in Intermediate with
		// Set 1, and the first set stays sorted.
		Assert.Equal(new[] { 14, 16, 15 }, levels.Select(set => set.Count));
		Assert.Equal(1, levels[1][15].Set);
		for (int i = 1; i < levels[0].Count; i++)
			Assert.True(levels[0][i - 1].CompareTo(levels[0][i]) <= 0);
	}
}
