using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The Main scene as the start builds it, run in this process on the stand-in engine and driven
/// through its device. The game keeps its state in statics, so each session sets the preferences and
/// ratings it starts from.
/// </summary>
public sealed class Session
{
	public static readonly string DataPath = Path.Combine(Path.GetTempPath(), "cube-views-tests-" + Environment.ProcessId);

	private readonly StringWriter _output = new StringWriter();

	[ModuleInitializer]
	internal static void UseTemporaryDataPath()
	{
		Directory.CreateDirectory(DataPath);
		Environment.SetEnvironmentVariable(UnityEngine.Application.DataPathVariable, DataPath);
		Environment.SetEnvironmentVariable("LANG", "en_US.UTF-8");
	}

	public Session(bool playedTutorial = true, int playCount = 0, bool editor = false)
	{
		Player.Output = _output;
		Scenes.Register(editor);
		Preferences.Flags = playedTutorial ? Preferences.PreferenceFlags.PlayedTutorial : Preferences.PreferenceFlags.None;
		Preferences.PlayCount = playCount;
		Preferences.SelectedSet = 0;
		Game.Ratings.Clear();
		foreach (var file in Directory.GetFiles(DataPath))
			File.Delete(file);
		Player.LoadScene(Scenes.MainSceneName);
		UI = Camera.main.transform.parent.GetComponent<CameraController>().UI;
		Do("wait 2");
	}

	public UIController UI { get; private set; }
	public GameController Controller { get { return UI.CurrentController; } }
	public string Output { get { return _output.ToString(); } }

	/// <summary>Runs device commands, a line each; returns what they printed.</summary>
	public string Do(string commands)
	{
		int start = _output.GetStringBuilder().Length;
		Device.Run(new StringReader(commands));
		return _output.ToString().Substring(start);
	}

	public string Screen() { return Do("screen"); }

	/// <summary>Opens a level from the level selector.</summary>
	public void OpenLevel(int level)
	{
		Do("click Cube\nwait 2");
		Do("click " + (level + 1) + "\nwait 3");
		Assert.Equal(UIController.States.Ingame, UI.State);
	}

	/// <summary>Adds cubes at these cells as a tap on a cube face or lateral tile does.</summary>
	public void Add(params Vector[] cells)
	{
		foreach (var cell in cells)
			Controller.HandleAddCube(cell);
	}

	/// <summary>Builds the target of the current level, cube by cube.</summary>
	public void BuildTarget()
	{
		Add(Cells(Controller.TargetMatrix).ToArray());
	}

	public static System.Collections.Generic.List<Vector> Cells(bool[,,] matrix)
	{
		var cells = new System.Collections.Generic.List<Vector>();
		for (int x = 0; x < matrix.GetLength(0); x++)
			for (int y = 0; y < matrix.GetLength(1); y++)
				for (int z = 0; z < matrix.GetLength(2); z++)
					if (matrix[x, y, z]) cells.Add(new Vector(x, y, z));
		return cells;
	}

	/// <summary>Where the screen shows the first object of that tag.</summary>
	public static (int x, int y) Where(string screen, string tag)
	{
		var match = Regex.Match(screen, "tag=" + tag + @" at (\d+),(\d+)");
		Assert.True(match.Success, "no " + tag + " on the screen");
		return (int.Parse(match.Groups[1].Value), int.Parse(match.Groups[2].Value));
	}

	/// <summary>Runs the program as the README starts it, in its own data folder.</summary>
	public static string RunProgram(string input, string dataPath, string lang = "en_US.UTF-8", params string[] args)
	{
		var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
		start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Game.dll"));
		foreach (var arg in args) start.ArgumentList.Add(arg);
		start.Environment[UnityEngine.Application.DataPathVariable] = dataPath;
		start.Environment["LANG"] = lang;
		using (var process = Process.Start(start))
		{
			process.StandardInput.Write(input);
			process.StandardInput.Close();
			string output = process.StandardOutput.ReadToEnd();
			Assert.True(process.WaitForExit(120000));
			return output;
		}
	}

	public static string NewDataPath()
	{
		string path = Path.Combine(Path.GetTempPath(), "cube-views-run-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(path);
		return path;
	}
}
