using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the player afresh for a test, with the host's scenes, an empty data folder and the log
/// kept for the test to read.
/// </summary>
public sealed class Game : IDisposable
{
	public readonly List<string> Log = new List<string>();

	public Game()
	{
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "jellies-tests", Guid.NewGuid().ToString("N"));
		Player.Reset();
		Scenes.Register();
		WorldSelect.FromWorld = false;
		Application.logMessageReceived += Keep;
	}

	void Keep(string condition, string stackTrace, LogType type)
	{
		Log.Add(type == LogType.Log ? condition : type + ": " + condition);
	}

	/// <summary>Boots into the world-select scene and waits until it takes touches.</summary>
	public void StartWorldSelect()
	{
		Player.LoadFirstScene(Scenes.First);
		Xunit.Assert.True(Player.RunUntil(() => WorldSelect.Instance != null && WorldSelect.Instance.touchInputSystem.IsRunning(), 200));
	}

	/// <summary>Saved worlds, as folders holding a world record, oldest first.</summary>
	public long[] SaveWorlds(int count)
	{
		long[] ids = new long[count];
		for (int i = 0; i < count; i++)
		{
			ids[i] = 1000 + i;
			Directory.CreateDirectory(DataManager.WorldPath(ids[i]));
			string file = Path.Combine(DataManager.WorldPath(ids[i]), "world.bytes");
			File.WriteAllBytes(file, new byte[12]);
			File.SetLastWriteTimeUtc(file, new DateTime(2020, 1, 1).AddMinutes(i));
		}
		return ids;
	}

	/// <summary>A finger down and up on the world point, as the main camera shows it.</summary>
	public static void Tap(Vector3 world)
	{
		Vector2 screen = Camera.main.WorldToScreenPoint(world);
		Input.TouchDown(0, screen);
		Player.Run(2);
		Input.TouchUp(0, screen);
		Player.Run(2);
	}

	/// <summary>A finger dragged across the screen in a few steps.</summary>
	public static void Drag(Vector2 from, Vector2 to)
	{
		Input.TouchDown(0, from);
		Player.Run(1);
		for (int step = 1; step <= 4; step++)
		{
			Input.TouchMove(0, Vector2.Lerp(from, to, step / 4f));
			Player.Run(1);
		}
		Input.TouchUp(0, to);
		Player.Run(2);
	}

	public void Dispose()
	{
		Application.logMessageReceived -= Keep;
		Player.Reset();
		Directory.Delete(Application.persistentDataPath, true);
	}
}
