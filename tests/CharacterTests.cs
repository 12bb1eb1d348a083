/*
 * Plays game sessions frame by frame to check how the three characters move, act and react to
 * jelly types, and reads a character's saved record back in each file version. World tests start a
 * fresh world, build terrain with Put, and drive a character by touches (Drag) or by actions sent
 * each frame (Hold). They run frames with Player, then read rounded positions and the private
 * state field.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

public class CharacterTests
{
	/// <summary>
	/// The characters are taken by list index, so these names hold only while that order does; the
	/// first test checks that they stand at x -2, 0 and 2.
	/// </summary>
	static JCharacterController Jonze { get { return Jellies.CharacterManager.CharacterControllers[0]; } }
	static JCharacterController Lux { get { return Jellies.CharacterManager.CharacterControllers[1]; } }
	static JCharacterController XBird { get { return Jellies.CharacterManager.CharacterControllers[2]; } }

	/// <summary>A new world: flat grass below y = 0, the characters at x = -2 (punch), 0 (climb) and 2 (fly).</summary>
	static void StartGame()
	{
		GameState.PrepareNewWorld(0);
		GameTests.StartGame();
	}

	/// <summary>
	/// Fills width by height cells from the lower-left cell (x, y), each one addressed by its
	/// centre: Put(Brick, 4, 0, 3) fills the centres (4.5, 0.5), (5.5, 0.5) and (6.5, 0.5), a
	/// one-high step on the grass.
	/// </summary>
	static void Put(JellyType type, int x, int y, int width = 1, int height = 1)
	{
		for (int i = x; i < x + width; i++)
		{
			for (int j = y; j < y + height; j++)
			{
				Jellies.JellyManager.RemoveJellyAtPosition(new Vector2(i + 0.5f, j + 0.5f));
				Jellies.JellyManager.DropJellyAtPosition(new Jelly(new CompoundType(type)), new Vector2(i + 0.5f, j + 0.5f), JellyAnimationFlag.NONE, false);
			}
		}
	}

	/// <summary>Where the character stands, to a hundredth (a collider stops 0.0001 clear of what it meets).</summary>
	static Vector2 At(JCharacterController character)
	{
		// Rounding makes == checks possible: a character resting at y 1.0001 reads as 1, which
		// conditions such as At(Lux).y == 1f need.
		return new Vector2((float)Math.Round(character.Data.Position.x, 2), (float)Math.Round(character.Data.Position.y, 2));
	}

	static CharacterState State(JCharacterController character)
	{
		// The field is found by its name, so renaming it makes GetField return null and every
		// state check throw a NullReferenceException.
		return (CharacterState)typeof(JCharacterController).GetField("state", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(character);
	}

	/// <summary>
	/// A finger down on the character, moved a quarter of the way (past the pan's threshold; the
	/// first moment of a drag never jumps) and then by the offset, in world units, and held for the
	/// frames or until the condition holds.
	/// </summary>
	static void Drag(JCharacterController character, Vector2 offset, int frames, Func<bool> until = null)
	{
		Vector2 at = Camera.main.WorldToScreenPoint(character.GetFullBounds().center);
		// Screen.height over the frustum height gives pixels per world unit; if 720 pixels show 12
		// units, an offset of two units moves the finger 120 pixels.
		Vector2 to = at + offset * (Screen.height / GameCamera.Instance.GetFrustum().height);
		Input.TouchDown(0, at);
		Player.Run(1);
		Input.TouchMove(0, Vector2.Lerp(at, to, 0.25f));
		Player.Run(10);
		Input.TouchMove(0, to);
		// Without a condition the finger is held for the full count; the result is not checked
		// here, so callers check the outcome themselves.
		Player.RunUntil(until ?? (() => false), frames);
		Input.TouchUp(0, to);
		Player.Run(1);
	}

	[Fact]
	public void TheCharactersStandWalkJumpOntoAStepFallAndFlyClimbOrPunch()
	{
		using (Game game = new Game())
		{
			StartGame();
			// A one-high step at x 4 to 7 for Lux to walk up, a three-high wall at x 10 for it to
			// climb, and a two-high column at x -5 for Jonze to punch.
			Put(JellyType.Brick, 4, 0, 3);
			Put(JellyType.Brick, 10, 0, 1, 3);
			Put(JellyType.Brick, -5, 0, 1, 2);
			Player.Run(30);
			Assert.Equal(new[] { new Vector2(-2f, 0f), new Vector2(0f, 0f), new Vector2(2f, 0f) }, new[] { At(Jonze), At(Lux), At(XBird) });

			Drag(Jonze, Vector2.left * 2, 60, () => State(Jonze) == CharacterState.Punching);
			// The punch must clear the column's upper cell within 60 frames, and then its lower
			// cell.
			Assert.True(Player.RunUntil(() => Jellies.JellyManager.JellyAtPosition(new Vector2(-4.5f, 1.5f)) == null, 60));
			Assert.Null(Jellies.JellyManager.JellyAtPosition(new Vector2(-4.5f, 0.5f)));
			Drag(XBird, Vector2.up * 2, 60, () => State(XBird) == CharacterState.Flying);
			Assert.Equal(CharacterState.Flying, State(XBird));

			// Lux's walk takes four drags, each held until a milestone: up onto the step at y 1,
			// past its far side at x 7 back to y 0, onto the wall while climbing, and over its top
			// to stand at y 3.
			Drag(Lux, Vector2.right * 2, 200, () => At(Lux).y == 1f);
			Drag(Lux, Vector2.right * 2, 200, () => At(Lux).x > 7f && At(Lux).y == 0f);
			Drag(Lux, Vector2.right * 2, 300, () => State(Lux) == CharacterState.ClimbingWall);
			Drag(Lux, Vector2.right * 2, 300, () => At(Lux).y == 3f && State(Lux) == CharacterState.Normal);
			Assert.Equal(CharacterState.Normal, State(Lux));
			Assert.InRange(Lux.Data.Position.x, 10f, 11f);
			EditTests.AssertNoException(game);
		}
	}

	/// <summary>
	/// Sends one action per frame, each stamped with that frame's Time.time; a count of 1 is a
	/// single press, as for jumps and swim strokes.
	/// </summary>
	static void Hold(JCharacterController character, CharacterActionType action, int frames)
	{
		for (int i = 0; i < frames; i++)
		{
			character.PerformAction(new CharacterAction(action, Time.time));
			Player.Run(1);
		}
	}

	[Fact]
	public void StickyBouncyWaterTransportConveyorDanceAndCrumblingJelliesActOnTheCharacters()
	{
		using (Game game = new Game())
		{
			StartGame();
			// Jonze starts over a conveyor at x -20 to -17, Lux over sticky jelly at x -11 to -8,
			// and XBird four units above bouncy jelly at x 20.
			Jonze.SetPosition(new Vector2(-19.5f, 1f));
			Lux.SetPosition(new Vector2(-10.5f, 1f));
			XBird.SetPosition(new Vector2(20.5f, 4f));
			Put(JellyType.ConveyorDR, -20, 0, 3);
			Put(JellyType.Sticky, -11, 0, 3);
			Put(JellyType.Bouncy, 20, 0, 2);
			Assert.True(Player.RunUntil(() => XBird.Collider.Velocity.y > 10f, 60));
			Hold(Lux, CharacterActionType.MoveRight, 60);
			// Sticky jelly keeps Lux exactly in place through 60 frames of walking, while the
			// conveyor carries the idle Jonze one to 2.5 units right.
			Assert.Equal(new Vector2(-10.5f, 1f), At(Lux));
			Assert.InRange(Jonze.Data.Position.x, -18.5f, -17f);

			// Next, Jonze stands over one crumbling cell, Lux over a three-by-three pool at x 10
			// to 13 and y -3 to 0, and XBird on a dance cell.
			Jonze.SetPosition(new Vector2(-24.5f, 1f));
			Lux.SetPosition(new Vector2(11.5f, 1f));
			XBird.SetPosition(new Vector2(0.5f, 1f));
			Put(JellyType.Crumbling, -25, 0);
			Put(JellyType.Water, 10, -3, 3, 3);
			Put(JellyType.Dance, 0, 0);
			Assert.True(Player.RunUntil(() => At(Jonze).y == 0f, 60));
			Assert.Null(Jellies.JellyManager.JellyAtPosition(new Vector2(-24.5f, 0.5f)));
			Assert.True(Player.RunUntil(() => Lux.AvailableContextualActionType == CharacterActionType.Swim, 60));
			Assert.True(Player.RunUntil(() => Jellies.MusicManager.GetComponents<AudioSource>()[1].volume > 0f, 60));

			Lux.SetPosition(new Vector2(3.5f, 0f));
			// Walking from x 3.5 onto the four-cell transport row at x 5 to 9 starts a teleport,
			// which must end within 120 frames just past the row, between x 9 and 10.
			Put(JellyType.Transport, 5, 0, 4);
			Hold(Lux, CharacterActionType.MoveRight, 60);
			Assert.True(Lux.IsTeleporting);
			Assert.True(Player.RunUntil(() => !Lux.IsTeleporting, 120));
			Assert.InRange(Lux.Data.Position.x, 9f, 10f);
			EditTests.AssertNoException(game);
		}
	}

	[Fact]
	public void ACharacterRidesAMovingPlatform()
	{
		using (Game game = new Game())
		{
			StartGame();
			Jellies.CurrentWorld.CurrentRealm.AddNewObjectAt(new Vector2(6.5f, 3.5f), Jellies.JObjects.BlueprintForType(JObjectType.MovingObject));
			// Taking the section's first object works only while no other object lies in that
			// section.
			MovingPlatform platform = Jellies.CurrentWorld.CurrentRealm.SectionManager.SectionAtPosition(new Vector2(6.5f, 3.5f)).Objects[0].GetMovingPlatform();
			Player.Run(1);
			Lux.SetPosition(platform.Collider.Bounds.center + Vector2.up);
			Assert.True(Player.RunUntil(() => Lux.IsOnMovingPlatform(), 30));
			// Every 30 frames, four times over, Lux keeps its horizontal offset from the platform
			// to three decimals, so it is carried along, and its feet stay at the platform's top.
			for (int i = 0; i < 4; i++)
			{
				Vector2 offset = Lux.Data.Position - platform.Collider.Position;
				Player.Run(30);
				Assert.Equal(offset.x, (Lux.Data.Position - platform.Collider.Position).x, 3);
				Assert.Equal(platform.Collider.Bounds.yMax, Lux.Data.Position.y, 2);
			}
			EditTests.AssertNoException(game);
		}
	}

	[Fact]
	public void DraggingACharacterMovesItWithTheCameraAndATapSelectsIt()
	{
		using (Game game = new Game())
		{
			StartGame();
			Player.Run(10);
			// The camera follows the dragged character, so a finger held away from it keeps it walking.
			Drag(XBird, Vector2.left * 4, 90);
			// Dragged from x 2 four units left for 90 frames, XBird ends between x -3 and 0, with
			// the camera's x from half a unit left to one unit right of it.
			Assert.InRange(XBird.Data.Position.x, -3f, 0f);
			Assert.Equal(XBird, GameCamera.Instance.GetFollowedObject());
			Assert.InRange(GameCamera.Instance.GetCurrentPosition().x - XBird.Data.Position.x, -0.5f, 1f);
			Assert.Equal(WorldInputMode.Normal, Jellies.InputManager.Mode);

			Game.Tap(Lux.GetFullBounds().center);
			Assert.Equal(Lux, Jellies.GuiManager.GetSelectedCharacter());
			Assert.Equal(WorldInputMode.CharacterControl, Jellies.InputManager.Mode);
			Assert.True(Player.RunUntil(() => (GameCamera.Instance.GetCurrentPosition() - Lux.Data.Position - Vector2.up).magnitude < 0.1f, 60));

			// The bar's control makes the selected character take the action its place offers.
			Vector2 control = GUICamera.Instance.Camera.WorldToScreenPoint(Jellies.GuiManager.CharacterBar.transform.position);
			// Holding the bar's control makes Lux, on open ground, rise above y 1 within 30
			// frames; the release leaves the inventory closed.
			Input.TouchDown(0, control);
			Assert.True(Player.RunUntil(() => Lux.Data.Position.y > 1f, 30));
			Input.TouchUp(0, control);
			Player.Run(2);
			Assert.False(Jellies.GuiManager.Toolbar.Inventory.IsActive());

			Game.Tap(new Vector3(Lux.Data.Position.x - 4f, 4f));
			Assert.Null(Jellies.GuiManager.GetSelectedCharacter());
			Assert.Equal(WorldInputMode.Normal, Jellies.InputManager.Mode);
			EditTests.AssertNoException(game);
		}
	}

	[Fact]
	public void TheSweepStopsAtJellyOnEverySideAndAtAOneWayColliderOnlyFromAbove()
	{
		using (new Game())
		{
			StartGame();
			// A column at x 5 stops XBird, and a red pair over x -3 to -1 at y 3 is a ceiling over
			// Jonze. The one-way collider spans x -1 to 3 and y 2 to 2.2 over Lux, and its Down
			// direction makes it stop only downward moves.
			Put(JellyType.Red, 5, 0, 1, 2);
			Put(JellyType.Red, -3, 3, 2);
			Jellies.CurrentWorld.CurrentRealm.CollisionSystem.AddMovingPlatformCollider(new PrimitiveCollider(Jellies.CurrentWorld, new Vector2(-1f, 2f), new Rect(0f, 0f, 4f, 0.2f), CollisionLayer.MovingPlatforms, 0, CollisionDirection.Down));
			Player.Run(10);

			Hold(XBird, CharacterActionType.MoveRight, 90);
			// XBird halts with its position 0.3 short of the column's face at x 5, after rounding.
			Assert.Equal(new Vector2(4.7f, 0f), At(XBird));
			Hold(Jonze, CharacterActionType.Jump, 1);
			Assert.True(Player.RunUntil(() => Jonze.Collider.Velocity.y < 0f, 60));
			// Jonze's head stops just under the ceiling at y 3, so the top of its bounds lies from
			// 2.95 to 3.
			Assert.InRange(Jonze.GetFullBounds().yMax, 2.95f, 3f);

			// Lux rises through the one-way collider and lands on it.
			Hold(Lux, CharacterActionType.Jump, 1);
			Assert.True(Player.RunUntil(() => Lux.Data.Position.y > 2.2f, 60));
			Assert.True(Player.RunUntil(() => Lux.Collider.Velocity.y == 0f, 60));
			Assert.Equal(2.2f, At(Lux).y);

			// The vertical and horizontal masks take their own two directions and no other.
			Assert.True(CollisionDirection.Vertical.IsValidForDirection(Vector2.down) && CollisionDirection.Horizontal.IsValidForDirection(Vector2.left));
			Assert.False(CollisionDirection.Vertical.IsValidForDirection(Vector2.right) || CollisionDirection.Horizontal.IsValidForDirection(Vector2.up));
		}
	}

	[Fact]
	public void StatesFollowHeadFeetAndWater()
	{
		using (new Game())
		{
			StartGame();
			// The pair at x -6 to -4, y 1 leaves a one-unit gap above the grass, and the pair at x
			// -1 to 1, y 3 hangs over Lux. Water fills x 4 to 7, y -3 to 0.
			Put(JellyType.Red, -6, 1, 2);
			Put(JellyType.Red, -1, 3, 2);
			Put(JellyType.Water, 4, -3, 3, 3);
			Player.Run(10);

			// A low ceiling makes Jonze crouch under it and stand again past it.
			Hold(Jonze, CharacterActionType.MoveLeft, 60);
			// After 60 frames Jonze is under the low pair and crouching; 120 more frames take it
			// past the pair's left end at x -6, standing again.
			Assert.Equal(CharacterState.Crouching, State(Jonze));
			Hold(Jonze, CharacterActionType.MoveLeft, 120);
			Assert.Equal(CharacterState.Normal, State(Jonze));
			Assert.True(Jonze.Data.Position.x < -6f);

			// Lux, a climber, jumps up to the ceiling, hangs there, and drops.
			Hold(Lux, CharacterActionType.Jump, 1);
			Assert.True(Player.RunUntil(() => State(Lux) == CharacterState.ClimbingCeiling, 60));
			Assert.Equal(CharacterActionType.Drop, Lux.AvailableContextualActionType);
			Hold(Lux, CharacterActionType.Drop, 5);
			Assert.True(Player.RunUntil(() => State(Lux) == CharacterState.Normal, 60));

			// XBird sinks in water, where a swim stroke is a jump.
			XBird.SetPosition(new Vector2(5.5f, 0f));
			// XBird, put in the pool's middle column, sinks until Swim is its contextual action;
			// one stroke then shows as jumping with upward speed.
			Assert.True(Player.RunUntil(() => XBird.AvailableContextualActionType == CharacterActionType.Swim, 60));
			Hold(XBird, CharacterActionType.Swim, 1);
			Assert.True(Player.RunUntil(() => State(XBird) == CharacterState.Jumping && XBird.Collider.Velocity.y > 0f, 10));
		}
	}
}

public class CharacterRecordTests
{
	static BinaryReader Reader(Action<BinaryWriter> write)
	{
		MemoryStream stream = new MemoryStream();
		BinaryWriter writer = new BinaryWriter(stream);
		write(writer);
		writer.Flush();
		stream.Position = 0;
		return new BinaryReader(stream);
	}

	[Fact]
	public void TheRecordOfEachVersionReadsBack()
	{
		JCharacter riding = new JCharacter { CharacterID = 2, Position = new Vector2(3.5f, -1f), HorizontalDirection = -1, CurrentRealm = 2 };
		riding.MovingPlatformState.IsOnMovingPlatform = true;
		riding.MovingPlatformState.MovingObjectPosition = new Vector2i(-4, 7);
		JCharacter standing = new JCharacter { CharacterID = 1, Position = new Vector2(1f, 2f) };

		// Versions 5 to 7 are what Write writes; the platform cell follows only its flag.
		BinaryReader reader = Reader(w => { riding.Write(w); standing.Write(w); });
		JCharacter read = JCharacterIO.ReadFromStream(reader, 7);
		Assert.Equal(new object[] { 2, new Vector2(3.5f, -1f), -1f, 2, true, new Vector2i(-4, 7) },
			new object[] { read.CharacterID, read.Position, read.HorizontalDirection, read.CurrentRealm, read.MovingPlatformState.IsOnMovingPlatform, read.MovingPlatformState.MovingObjectPosition });
		read = JCharacterIO.ReadFromStream(reader, 5);
		// The stream must end here, so neither version reads more or fewer bytes than Write wrote
		// for its record.
		Assert.Equal(new object[] { 1, new Vector2(1f, 2f), 1f, World.OutdoorRealmId, false }, new object[] { read.CharacterID, read.Position, read.HorizontalDirection, read.CurrentRealm, read.MovingPlatformState.IsOnMovingPlatform });
		Assert.Equal(reader.BaseStream.Length, reader.BaseStream.Position);

		// Versions 2 to 4 end with the realm.
		reader = Reader(w => { w.Write(0); w.Write(1f); w.Write(2f); w.Write(-1f); w.Write(2); w.Write(99); });
		// The record is read as an int id, floats x, y and direction, then the int realm; the
		// trailing 99 shows that reading stopped right after the realm.
		read = JCharacterIO.ReadFromStream(reader, 3);
		Assert.Equal(new object[] { 0, new Vector2(1f, 2f), -1f, 2 }, new object[] { read.CharacterID, read.Position, read.HorizontalDirection, read.CurrentRealm });
		Assert.Equal(99, reader.ReadInt32());

		// Version 1 has no id and no realm: it is read into the slot's character, outdoors.
		reader = Reader(w => { w.Write(4f); w.Write(5f); w.Write(1f); });
		// ReadFromStream gives no character for version 1. Read into an existing character keeps
		// its id 2 and takes x, y and direction from the three floats, and the realm goes from 2
		// to the outdoor realm.
		Assert.Null(JCharacterIO.ReadFromStream(reader, 1));
		JCharacter slot = new JCharacter { CharacterID = 2, CurrentRealm = 2 };
		slot.Read(reader, 1);
		Assert.Equal(new object[] { 2, new Vector2(4f, 5f), 1f, World.OutdoorRealmId }, new object[] { slot.CharacterID, slot.Position, slot.HorizontalDirection, slot.CurrentRealm });
	}
}
