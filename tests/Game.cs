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
		Application.logMessageReceived += Keep;
	}

	void Keep(string condition, string stackTrace, LogType type)
	{
		Log.Add(type == LogType.Log ? condition : type + ": " + condition);
	}

	public void Dispose()
	{
		Application.logMessageReceived -= Keep;
		Player.Reset();
		Directory.Delete(Application.persistentDataPath, true);
	}
}
