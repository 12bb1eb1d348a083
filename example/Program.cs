// The host: does what the Unity player does for the game's code. It registers the scene builders,
// loads the first scene, runs the player loop and plays an input script.
//
//   dotnet run --project example -- [script] [data folder]
//
// Script lines: "down X Y", "move X Y", "up X Y" (a finger at a screen point), "key NAME",
// "pause", "resume", "wait N" (run N frames), "quit", and "send OBJECT METHOD [TEXT]", a message that
// the device sends to the game by name (a web view closed by its user). Each input line is followed by
// one frame.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		string script = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "play.txt");
		Application.persistentDataPath = args.Length > 1 ? args[1] : Path.Combine(Directory.GetCurrentDirectory(), "example-data");
		Scenes.Register();
		Player.LoadFirstScene(Scenes.First);
		foreach (string line in File.ReadAllLines(script))
		{
			if (Player.QuitRequested)
			{
				break;
			}
			if (line.Trim().Length > 0 && !line.StartsWith("#"))
			{
				Play(line.Trim().Split(' '));
			}
		}
		Player.Shutdown();
		return 0;
	}

	static void Play(string[] words)
	{
		switch (words[0])
		{
			case "down":
				Input.TouchDown(0, Point(words));
				break;
			case "move":
				Input.TouchMove(0, Point(words));
				break;
			case "up":
				Input.TouchUp(0, Point(words));
				break;
			case "send":
				GameObject.Find(words[1]).transform.SendMessage(words[2], words.Length > 3 ? words[3] : "");
				break;
			case "key":
				Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
				break;
			case "pause":
				Player.Pause(true);
				break;
			case "resume":
				Player.Pause(false);
				break;
			case "wait":
				Player.Run(int.Parse(words[1]));
				return;
			case "quit":
				Application.Quit();
				return;
			default:
				throw new ArgumentException("Unknown script line: " + string.Join(" ", words));
		}
		Player.Run(1);
	}

	static Vector2 Point(string[] words)
	{
		return new Vector2(float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture), float.Parse(words[2], System.Globalization.CultureInfo.InvariantCulture));
	}
}
