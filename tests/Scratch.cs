using System;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class Scratch
{
	readonly ITestOutputHelper output;
	public Scratch(ITestOutputHelper output) { this.output = output; }

	[Fact]
	public void Look()
	{
		using (Game game = new Game())
		{
			GameState.PrepareNewWorld(0);
			GameTests.StartGame();
			var lux = Jellies.CharacterManager.CharacterControllers[1];
			output.WriteLine("ground " + Jellies.JellyManager.JellyAtPosition(new Vector2(0.5f, -0.5f)) + " full " + lux.GetFullBounds() + " crouch " + lux.GetCrouchBounds());
			for (int f = 0; f < 8; f++)
			{
				for (int k = 0; k < 20; k++) { if (f >= 2 && f < 5) lux.PerformAction(new CharacterAction(CharacterActionType.MoveRight, 1)); if (f == 5 && k == 0) lux.PerformAction(new CharacterAction(CharacterActionType.Jump, 2)); Player.Run(1); }
				foreach (var c in Jellies.CharacterManager.CharacterControllers)
				{
					output.WriteLine(f + " " + (c == null ? "null" : c.name + " pos " + c.Data.Position + " active " + c.Active + " vis " + c.IsVisible() + " st " + typeof(JCharacterController).GetField("state", System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Instance).GetValue(c) + " v " + c.Collider.Velocity));
				}
			}
			foreach (string l in game.Log) if (l.StartsWith("Error") || l.StartsWith("Exception")) output.WriteLine(l);
		}
	}
}
