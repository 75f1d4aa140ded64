using System;
using UnityEngine;

/// <summary>
/// The game's start: registers the Intro and Main scenes with the engine, loads the Intro scene and
/// runs the frame loop on the device, which reads its commands from standard input.
/// </summary>
public static class Program
{
	public static void Main(string[] args)
	{
		Scenes.Register(Array.IndexOf(args, "editor") > -1);
		Player.LoadScene("Intro");
		Device.Run(Console.In);
	}
}
