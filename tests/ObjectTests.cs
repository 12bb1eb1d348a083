using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The object jobs, played in a new world (EditTests): ground below y 0, the characters at x -2, 0
/// and 2.
/// </summary>
public class ObjectTests
{
	/// <summary>The object dragged from its tab of the inventory onto the cell.</summary>
	static JObject FromInventory(JObjectType type, int x, int y)
	{
		GuiToolbar toolbar = Jellies.GuiManager.Toolbar;
		EditTests.Tap(EditTests.Gui(toolbar.InventoryToggle));
		Player.Run(60);
		InventoryTab objects = toolbar.Inventory.InventoryTabs.GetTabForCategory(Jellies.JObjects.BlueprintForType(type).InventoryCategory);
		EditTests.Tap(GUICamera.Instance.Camera.WorldToScreenPoint(objects.GetBounds().center));
		InventoryObjectItem item = Array.Find(objects.List.ListTransform.GetComponentsInChildren<InventoryObjectItem>(), i => i.Type == type);
		EditTests.Drag(EditTests.Gui(item), EditTests.World(x + 0.5f, y + 0.5f));
		EditTests.Tap(EditTests.Gui(toolbar.InventoryToggle));
		Player.Run(60);
		return ObjectAt(new Vector2i(x, y));
	}

	static JObject ObjectAt(Vector2i cell)
	{
		Vector2 position = new Vector2(cell.X, cell.Y);
		return Jellies.CurrentWorld.CurrentRealm.SectionManager.SectionAtPosition(position).Objects.Find(o => o.GridPosition == cell);
	}

	/// <summary>The world saved and opened again; the object at the cell as it was read back.</summary>
	static JObject Reload(Vector2i cell)
	{
		Jellies.SaveData();
		GameState.PrepareLoadWorld(Jellies.CurrentWorld.Id);
		GameTests.StartGame();
		return ObjectAt(cell);
	}

	static bool JellyAt(float x, float y)
	{
		return Jellies.JellyManager.JellyAtPosition(new Vector2(x, y)) != null;
	}

	[Fact]
	public void ObjectsArePlacedDraggedTappedEachToItsOwnEndAndDeletedByADoubleTap()
	{
		using (new Game())
		{
			EditTests.StartGame();
			JObject lamp = FromInventory(JObjectType.Lamp, 3, 2);
			EditTests.Drag(EditTests.World(3.5f, 2.5f), EditTests.World(4.5f, 3.5f));
			Assert.Equal(new Vector2i(4, 3), lamp.GridPosition);
			Assert.Same(lamp, ObjectAt(new Vector2i(4, 3)));
			EditTests.Tap(EditTests.World(4.5f, 3.5f));
			Assert.True(lamp.State.ToggleOn);
			Assert.True(((LampObject)lamp.CurrentView).Bulb.gameObject.activeSelf);

			JObject bomb = FromInventory(JObjectType.Bomb, -6, 0);
			JObject flag = FromInventory(JObjectType.Flag, -5, 1);
			EditTests.Tap(EditTests.World(-5.5f, 0.5f));
			Player.Run(150);
			Assert.Null(bomb.CurrentView);
			Assert.Null(flag.CurrentView);
			Assert.False(JellyAt(-6.5f, -0.5f) || JellyAt(-4.5f, -0.5f));
			Assert.True(JellyAt(-3.5f, -0.5f) && JellyAt(-5.5f, -1.5f));

			JObject firework = FromInventory(JObjectType.Fireworks, 5, 0);
			Jellies.JellyManager.DrawJellyAtPosition(new Jelly(new CompoundType(JellyType.Red)), new Vector2(6.5f, 4.5f));
			Jellies.JellyManager.DrawJellyAtPosition(new Jelly(new CompoundType(JellyType.Red)), new Vector2(6.5f, 7.5f));
			Transform rocket = ((FireworkObject)firework.CurrentView).FireworkTransform;
			EditTests.Tap(EditTests.World(5.5f, 0.5f));
			Assert.True(Player.RunUntil(() => rocket.position.y > 5f, 150));
			Player.Run(30);
			// The rocket bursts in the cell (5, 5) it rose to, and blasts the cells around it.
			Assert.False(JellyAt(6.5f, 4.5f));
			Assert.True(JellyAt(6.5f, 7.5f));
			Assert.True(JellyAt(5.5f, -0.5f));
			Assert.True(Player.RunUntil(() => rocket.position.y < 1f && !firework.CurrentView.Locked, 60));

			EditTests.Tap(EditTests.World(4.5f, 3.5f));
			EditTests.Tap(EditTests.World(4.5f, 3.5f));
			Assert.Null(lamp.CurrentView);
			Assert.Null(ObjectAt(new Vector2i(4, 3)));
		}
	}

	[Fact]
	public void AToggleIsSavedWithItsObject()
	{
		using (new Game())
		{
			EditTests.StartGame();
			FromInventory(JObjectType.Flag, 4, 2);
			EditTests.Tap(EditTests.World(4.5f, 2.5f));
			Assert.True(Reload(new Vector2i(4, 2)).State.ToggleOn);
		}
	}

	/// <summary>
	/// Going in, the door clears a room of the inside's own brick around it (other jelly stays);
	/// the character at the door goes along, and the door inside brings it back.
	/// </summary>
	[Fact]
	public void ADoorTakesTheCharacterAtItToTheOtherRealmAndBack()
	{
		using (new Game())
		{
			EditTests.StartGame();
			Realm inside = Jellies.CurrentWorld.InsideRealm;
			inside.JellyManager.DrawJellyAtPosition(new Jelly(new CompoundType(JellyType.Red)), new Vector2(1.5f, 1.5f));
			JCharacter[] characters = Jellies.CharacterManager.Characters;
			FromInventory(JObjectType.Door, 2, 0);
			TapDoorPopup();
			Assert.True(Player.RunUntil(() => Jellies.CurrentWorld.CurrentRealm == inside, 300));
			Assert.Equal(new[] { World.OutdoorRealmId, World.OutdoorRealmId, World.InsideRealmId }, Array.ConvertAll(characters, c => c.CurrentRealm));
			Assert.False(JellyAt(0.5f, 0.5f) || JellyAt(4.5f, 3.5f));
			Assert.True(JellyAt(1.5f, 1.5f) && JellyAt(-0.5f, 0.5f) && JellyAt(2.5f, 4.5f) && JellyAt(2.5f, -0.5f));

			FromInventory(JObjectType.Door, 2, 0);
			TapDoorPopup();
			Assert.True(Player.RunUntil(() => Jellies.CurrentWorld.CurrentRealm == Jellies.CurrentWorld.OutdoorRealm, 300));
			Assert.Equal(World.OutdoorRealmId, characters[2].CurrentRealm);
			Assert.True(JellyAt(2.5f, -0.5f));
		}
	}

	/// <summary>A door turned below 90 degrees swings the short way to 90 below its yaw, never past it.</summary>
	[Fact]
	public void ADoorTurnedBelowNinetyDegreesSwingsOpenTheShortWay()
	{
		using (new Game())
		{
			EditTests.StartGame();
			DoorObject door = (DoorObject)FromInventory(JObjectType.Door, 2, 0).CurrentView;
			door.Door.rotation = Quaternion.identity;
			door.Setup();
			TapDoorPopup();
			// The swing runs while the screen fades out, before the realms switch.
			Assert.False(Player.RunUntil(() => door.Door.eulerAngles.y > 1f && door.Door.eulerAngles.y < 270f, 20));
		}
	}

	/// <summary>An object's view shown outside the game camera takes the inventory's scale once.</summary>
	[Fact]
	public void AnObjectShownInTheInventoryTakesItsGuiScaleOnce()
	{
		using (new Game())
		{
			EditTests.StartGame();
			JObject lamp = new JObject(Jellies.JObjects.BlueprintForType(JObjectType.Lamp), true);
			lamp.LoadView();
			Assert.Equal(JObjectView.GuiScaleFactor, lamp.CurrentView.transform.localScale.x, 4);
		}
	}

	[Fact]
	public void APlatformMovesOnTheWorldClockItsDraggedEndIsSavedAndATapBrakesIt()
	{
		using (new Game())
		{
			EditTests.StartGame();
			JObject jObject = FromInventory(JObjectType.MovingObject, -5, 2);
			MovingPlatform platform = jObject.GetMovingPlatform();
			Vector2 start = platform.Collider.Position;
			Player.Run(60);
			Assert.NotEqual(start, platform.Collider.Position);
			Assert.Equal((Vector2)platform.PositionAtCurrentProgress(), platform.Collider.Position);

			EditTests.Drag(EditTests.World(platform.Collider.Bounds.center.x, platform.Collider.Bounds.center.y), EditTests.World(-5.5f, 4.5f));
			Assert.Equal(2 * 4 + 1, jObject.MovingObjectState.MovementGridPosition);
			Assert.True(Player.RunUntil(() => platform.Collider.Position.y < 1f, 600));
			byte timeslot = jObject.MovingObjectState.Timeslot;
			EditTests.Tap(EditTests.World(platform.Collider.Bounds.center.x, platform.Collider.Bounds.center.y));
			// Two cells from the pivot make an 8 s cycle of four 2 s slots; a brake goes one slot back.
			Assert.Equal((timeslot + 3) % 4, jObject.MovingObjectState.Timeslot);
			Vector2 braked = platform.Collider.Position;
			Player.Run(30);
			Assert.Equal(braked, platform.Collider.Position);
			JObject loaded = Reload(new Vector2i(-5, 2));
			Assert.Equal(jObject.MovingObjectState.MovementGridPosition, loaded.MovingObjectState.MovementGridPosition);
			Assert.Equal(jObject.MovingObjectState.Timeslot, loaded.MovingObjectState.Timeslot);
		}
	}

	/// <summary>
	/// The end point is kept within three cells of the pivot and to its right: one to the left or
	/// straight above is mirrored through the pivot, the pivot itself becomes the next cell. The
	/// cycle takes 4 s a cell of the longer offset, in slots of 2 s.
	/// </summary>
	[Fact]
	public void APlatformsEndIsKeptRightOfThePivotAndSetsItsCycle()
	{
		using (new Game())
		{
			EditTests.StartGame();
			JObject jObject = FromInventory(JObjectType.MovingObject, -5, 2);
			Assert.Equal(4 * 4 + 1, EndPoint(jObject, 0, 0));
			Assert.Equal(2 * 4 + 0, EndPoint(jObject, 0, 2));
			Assert.Equal(5 * 4 + 2, EndPoint(jObject, -2, -1));
			Assert.Equal(1 * 4 + 3, EndPoint(jObject, 10, -10));
			Jellies.CurrentWorld.CurrentRealm.SetObjectTimeslot(jObject, 0);
			jObject.GetMovingPlatform().Delay();
			Assert.Equal(5, jObject.MovingObjectState.Timeslot);
		}
	}

	static int EndPoint(JObject jObject, float x, float y)
	{
		jObject.GetMovingPlatform().UpdateNewExtremePoint(jObject.Collider.Bounds.center + new Vector2(x, y));
		return jObject.MovingObjectState.MovementGridPosition;
	}

	static void TapDoorPopup()
	{
		DoorPopup popup = Array.Find(UnityEngine.Object.FindObjectsOfType<DoorPopup>(), p => p.gameObject.activeInHierarchy);
		EditTests.Tap(Camera.main.WorldToScreenPoint(popup.transform.position));
	}

	/// <summary>
	/// The blueprint's collider behaviour picks the object's layer; without one, a side that acts
	/// like a jelly puts it on the jelly-behaviour layer, solid against movement onto that side.
	/// </summary>
	[Fact]
	public void BlueprintGivesCollisionLayer()
	{
		Assert.Equal(CollisionLayer.Objects, ColliderOf(JObjectBlueprint.CollisionBehaviour.None, JellyBehaviour.None).Layer);
		Assert.Equal(CollisionLayer.CollectibleObjects, ColliderOf(JObjectBlueprint.CollisionBehaviour.Collectible, JellyBehaviour.None).Layer);
		Assert.Equal(CollisionLayer.ClimbableObjects, ColliderOf(JObjectBlueprint.CollisionBehaviour.Climbable, JellyBehaviour.None).Layer);
		ICollider blocking = ColliderOf(JObjectBlueprint.CollisionBehaviour.Blocking, JellyBehaviour.Bouncy);
		Assert.Equal(CollisionLayer.BlockingObjects, blocking.Layer);
		Assert.Equal(CollisionDirection.All, blocking.CollisionDirection);
		ICollider bouncyTop = ColliderOf(JObjectBlueprint.CollisionBehaviour.None, JellyBehaviour.Bouncy);
		Assert.Equal(CollisionLayer.JellyBehaviourObjects, bouncyTop.Layer);
		Assert.Equal(CollisionDirection.Down, bouncyTop.CollisionDirection);
	}

	/// <summary>
	/// Versions 1 and 2 kept the cell as floats (cut toward zero), version 1 no toggle; version 4,
	/// the one written, adds a moving object's timeslot and end point and reads back what it wrote.
	/// </summary>
	[Fact]
	public void ObjectRecordOfEachVersion()
	{
		using (Game game = new Game())
		{
			EditTests.StartGame();
			JObject v1 = Record(w => { w.Write(1); w.Write((int)JObjectType.Lamp); w.Write(3.7f); w.Write(-2.5f); });
			JObject v2 = Record(w => { w.Write(2); w.Write((int)JObjectType.Lamp); w.Write(3.7f); w.Write(-2.5f); w.Write(true); });
			JObject v3 = Record(w => { w.Write(3); w.Write((int)JObjectType.Lamp); w.Write(3); w.Write(-2); w.Write(true); });
			Assert.Equal(new Vector2i(3, -2), v1.GridPosition);
			Assert.False(v1.State.ToggleOn);
			Assert.Equal(new Vector2i(3, -2), v2.GridPosition);
			Assert.True(v2.State.ToggleOn);
			Assert.Equal(new Vector2i(3, -2), v3.GridPosition);
			Assert.True(v3.State.ToggleOn && v3.LoadedFromDisk);
			Assert.Equal(JObjectType.Lamp, v3.Blueprint.Type);
			JObject v4 = Record(v3.Write);
			Assert.Equal(v3.GridPosition, v4.GridPosition);
			Assert.True(v4.State.ToggleOn);
			JObject platform = Record(w => { w.Write(4); w.Write((int)JObjectType.MovingObject); w.Write(3); w.Write(-2); w.Write(false); w.Write((byte)3); w.Write((byte)9); });
			JObject written = Record(platform.Write);
			Assert.Equal(3, written.MovingObjectState.Timeslot);
			Assert.Equal(9, written.MovingObjectState.MovementGridPosition);
			Assert.NotNull(written.GetMovingPlatform());
		}
	}

	static JObject Record(Action<BinaryWriter> write)
	{
		MemoryStream stream = new MemoryStream();
		write(new BinaryWriter(stream));
		stream.Position = 0;
		JObject jObject = new JObject();
		Assert.True(jObject.Read(new BinaryReader(stream)));
		Assert.Equal(stream.Length, stream.Position);
		return jObject;
	}

	static ICollider ColliderOf(JObjectBlueprint.CollisionBehaviour behaviour, JellyBehaviour top)
	{
		JObjectBlueprint blueprint = ScriptableObject.CreateInstance<JObjectBlueprint>();
		blueprint.Prefab = Resources.Load<JObjectBlueprint>("Objects/Rock").Prefab;
		blueprint.Size = Vector2.one;
		blueprint.ColliderBehaviour = behaviour;
		blueprint.TopBehaviour = top;
		return new JObject(blueprint).Collider;
	}
}
