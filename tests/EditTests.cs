/*
 * Plays editing jobs as a player would, with touches turned into screen points through the main
 * camera for the world and the GUI camera for the toolbar. It then checks the cells, objects,
 * input mode and inventory that result. Frames are run between touch events, since input acts only
 * as frames pass, and an empty cell reads as CompoundType.None. CharacterTests and EditRuleTests
 * share these helpers; the rule tests also check merge recipes, links between neighbours and the
 * saved list of recent pattern jellies.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The editing jobs, played by touches on the screen in the tutorial world: grass fills the
/// cells below y 0, the sky above is empty, and the three characters stand at x -2, 0 and 2.
/// </summary>
public class EditTests
{
	internal static void StartGame()
	{
		GameState.PrepareNewWorld(0);
		GameTests.StartGame();
	}

	internal static void AssertNoException(Game game)
	{
		// Fails the test if any log line starts with "Exception", so it is called last to cover
		// everything the test played.
		Assert.DoesNotContain(game.Log, line => line.StartsWith("Exception"));
	}

	internal static Vector2 World(float x, float y)
	{
		return Camera.main.WorldToScreenPoint(new Vector3(x, y, 0f));
	}

	internal static Vector2 Gui(Component component)
	{
		return GUICamera.Instance.Camera.WorldToScreenPoint(component.transform.position);
	}

	/// <summary>
	/// Two frames down and two up, so Taps in a row are four frames apart, near enough to make a
	/// double tap, as the wobble test shows.
	/// </summary>
	internal static void Tap(Vector2 screen)
	{
		Input.TouchDown(0, screen);
		Player.Run(2);
		Input.TouchUp(0, screen);
		Player.Run(2);
	}

	/// <summary>A finger put down, moved in steps of a few frames each, held, and lifted.</summary>
	internal static void Drag(Vector2 from, Vector2 to, int hold = 10)
	{
		// The finger moves in eight equal steps of four frames, 32 frames in all, then rests for
		// hold frames, with 40 more after the lift for the drop to land: 84 frames with the
		// default hold.
		Input.TouchDown(0, from);
		Player.Run(2);
		for (int step = 1; step <= 8; step++)
		{
			Input.TouchMove(0, Vector2.Lerp(from, to, step / 8f));
			Player.Run(4);
		}
		Player.Run(hold);
		Input.TouchUp(0, to);
		Player.Run(40);
	}

	internal static CompoundType TypeAt(float x, float y)
	{
		Jelly jelly = Jellies.JellyManager.JellyAtPosition(new Vector2(x, y));
		return jelly == null ? CompoundType.None : jelly.CompoundType;
	}

	internal static void Put(JellyType type, float x, float y)
	{
		// Unlike CharacterTests.Put, no cell is emptied first and the jelly pops up; tests pass a
		// cell's lower-left corner and read it back at that point.
		Jellies.JellyManager.DropJellyAtPosition(new Jelly(new CompoundType(type)), new Vector2(x, y), JellyAnimationFlag.APPEAR_AS_POPUP, false);
	}

	static JellyItem Item(JellyType type)
	{
		return Jellies.GuiManager.Toolbar.LeftItems.OfType<JellyItem>().Single(item => item.Type == type);
	}

	static readonly CompoundType Red = new CompoundType(JellyType.Red);
	static readonly CompoundType Grass = new CompoundType(JellyType.Grass);

	[Fact]
	public void ThePenDrawsALineCellByCellAndHoldingOnAJellyPicksItsColour()
	{
		using (Game game = new Game())
		{
			StartGame();
			Tap(Gui(Item(JellyType.Red)));
			Tap(Gui(Jellies.GuiManager.DrawItem));
			Assert.Equal(WorldInputMode.Draw, Jellies.InputManager.Mode);

			// One jump of the finger from cell (3, 2) to (6, 3), held 30 frames, is filled as a
			// staircase of side-joined cells, (3, 2), (4, 2), (5, 2), (5, 3), (6, 3), with no
			// corner-only steps.
			Input.TouchDown(0, World(3.5f, 2.5f));
			Player.Run(2);
			Input.TouchMove(0, World(6.5f, 3.5f));
			Player.Run(30);
			Input.TouchUp(0, World(6.5f, 3.5f));
			Player.Run(2);
			Assert.Equal(new[] { Red, Red, Red, Red, Red }, new[] { TypeAt(3, 2), TypeAt(4, 2), TypeAt(5, 2), TypeAt(5, 3), TypeAt(6, 3) });
			Assert.Equal(CompoundType.None, TypeAt(4, 3));
			Assert.Equal(CompoundType.None, TypeAt(6, 2));

			// Holding 70 frames on grass cell (4, -3) makes grass the pen's type and leaves the
			// grass in place.
			Input.TouchDown(0, World(4.5f, -2.5f));
			Player.Run(70);
			Input.TouchUp(0, World(4.5f, -2.5f));
			Player.Run(2);
			Assert.Equal(Grass, Jellies.GuiManager.DrawItem.DrawCompoundType);
			Assert.Equal(Grass, TypeAt(4, -3));
			EditTests.AssertNoException(game);
		}
	}

	[Fact]
	public void ATapOnEmptyWorldPlacesTheToolbarSelection()
	{
		using (Game game = new Game())
		{
			StartGame();
			// Before anything is chosen in the toolbar a tap places grass; once Yellow is chosen,
			// a tap places yellow.
			Tap(World(4.5f, 3.5f));
			Tap(Gui(Item(JellyType.Yellow)));
			Tap(World(6.5f, 3.5f));
			Assert.Equal(Grass, TypeAt(4, 3));
			Assert.Equal(new CompoundType(JellyType.Yellow), TypeAt(6, 3));
			EditTests.AssertNoException(game);
		}
	}

	[Fact]
	public void ATapAHairBelowASectionEdgePlacesInTheRowBelowIt()
	{
		using (Game game = new Game())
		{
			StartGame();
			Jellies.JellyManager.RemoveJellyAtPosition(new Vector2(0.5f, -0.5f));
			GameCamera.Instance.PanByAmount(new Vector2(0f, 3f));
			Player.Run(2);
			// (640,160) is a hair below y 0, the top edge of section row -1.
			Tap(new Vector2(640f, 160f));
			Assert.Equal(Grass, TypeAt(0.5f, -0.5f));
			EditTests.AssertNoException(game);
		}
	}

	[Fact]
	public void AJellyDraggedFromTheToolbarLandsInTheWorld()
	{
		using (Game game = new Game())
		{
			StartGame();
			JellyItem item = Item(JellyType.Red);
			Drag(Gui(item), World(4.5f, 3.5f));
			Assert.Equal(Red, TypeAt(4, 3));
			Assert.False(item.JellyGroupController.InGameCamera);
			EditTests.AssertNoException(game);
		}
	}

	[Fact]
	public void AJellyPickedUpInTheWorldLandsWhereItIsDropped()
	{
		using (Game game = new Game())
		{
			StartGame();
			Drag(World(5.5f, -2.5f), World(5.5f, 3.5f));
			Assert.Equal(CompoundType.None, TypeAt(5, -3));
			Assert.Equal(Grass, TypeAt(5, 3));
			EditTests.AssertNoException(game);
		}
	}

	[Fact]
	public void AJellyDroppedOnAnotherMixesThemAndNewItemsReachTheInventoryAndItsSave()
	{
		using (Game game = new Game())
		{
			StartGame();
			// Red under a dragged Yellow turns Bouncy by a recipe; Red under Magic has no recipe
			// and stays a two-type mix.
			Put(JellyType.Red, 4f, 3f);
			Drag(Gui(Item(JellyType.Yellow)), World(4.5f, 3.5f));
			Assert.Equal(new CompoundType(JellyType.Bouncy), TypeAt(4, 3));

			Put(JellyType.Red, 6f, 3f);
			Drag(Gui(Item(JellyType.Magic)), World(6.5f, 3.5f));
			CompoundType mix = new CompoundType(JellyType.Magic, JellyType.Red);
			Assert.Equal(mix, TypeAt(6, 3));

			Drag(Gui(Item(JellyType.Magic)), World(4.5f, -0.5f));
			Assert.Equal(CompoundType.None, TypeAt(4, -1));
			Assert.Contains(Jellies.CurrentWorld.CurrentRealm.SectionManager.SectionAtPosition(new Vector2(4f, -1f)).Objects, o => o.Blueprint.Type == JObjectType.Flower);

			Inventory inventory = Jellies.GuiManager.Toolbar.Inventory;
			Assert.True(inventory.InventoryTabs.GetTabForCategory(InventoryCategory.Blocks).List.HasContent());
			Assert.True(inventory.InventoryTabs.GetTabForCategory(InventoryCategory.PatternedBlocks).List.HasContent());
			Jellies.SaveData();
			InventoryManager saved = DataManager.LoadInventory();
			// After the save, the loaded jelly types list only Bouncy, while the mix and the
			// flower are kept as well.
			Assert.Equal(new[] { JellyType.Bouncy }, saved.JellyTypes);
			Assert.True(saved.HasItem(mix));
			Assert.Contains(JObjectType.Flower, saved.JObjectTypes);
			EditTests.AssertNoException(game);
		}
	}

	/// <summary>
	/// Reads the section mesh's private nodes by reflection; the section counts as wobbling when
	/// any node is blending with a tile last flagged PREPARE_REMOVE. It looks at the whole section,
	/// not only the given cell.
	/// </summary>
	static bool IsWobbling(Vector2 cell)
	{
		JellyMatrixMesh mesh = Jellies.CurrentWorld.CurrentRealm.SectionManager.SectionAtPosition(cell).MatrixMesh;
		JellyMatrixMesh.Node[] nodes = (JellyMatrixMesh.Node[])typeof(JellyMatrixMesh).GetField("nodes", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(mesh);
		return nodes.Any(node => node.IsBlending && node.tiles.Any(tile => tile.PrevAnimationFlag == JellyAnimationFlag.PREPARE_REMOVE));
	}

	[Fact]
	public void ATapMakesAJellyWobbleAndADoubleTapDeletesIt()
	{
		using (Game game = new Game())
		{
			StartGame();
			Put(JellyType.Red, 4f, 3f);
			Player.Run(60);
			Tap(World(4.5f, 3.5f));
			Assert.True(IsWobbling(new Vector2(4f, 3f)));
			Assert.Equal(Red, Jellies.GuiManager.DrawItem.DrawCompoundType);
			// These 60 frames keep the next two taps from pairing with the first; those two taps,
			// four frames apart, delete the jelly.
			Player.Run(60);

			Tap(World(4.5f, 3.5f));
			Tap(World(4.5f, 3.5f));
			Assert.Equal(CompoundType.None, TypeAt(4, 3));
			EditTests.AssertNoException(game);
		}
	}

	[Fact]
	public void TheEraserEatsWhatItIsDraggedOver()
	{
		using (Game game = new Game())
		{
			StartGame();
			Jellies.CurrentWorld.CurrentRealm.AddNewObjectAt(new Vector2(6f, -3f), Jellies.JObjects.BlueprintForType(JObjectType.Bomb));
			Tap(Gui(Jellies.GuiManager.DeleteItem));
			Assert.Equal(WorldInputMode.Delete, Jellies.InputManager.Mode);
			// The eraser is dragged along row -3 from cell 3 to 6: cells 3 to 5 and the bomb at
			// (6, -3) go, and the grass row below stays.
			Drag(World(3.5f, -2.5f), World(6.5f, -2.5f), 30);
			Assert.Equal(new[] { CompoundType.None, CompoundType.None, CompoundType.None }, new[] { TypeAt(3, -3), TypeAt(4, -3), TypeAt(5, -3) });
			Assert.DoesNotContain(Jellies.CurrentWorld.CurrentRealm.SectionManager.SectionAtPosition(new Vector2(6f, -3f)).Objects, o => o.Blueprint.Type == JObjectType.Bomb);
			Assert.Equal(Grass, TypeAt(3, -4));
			EditTests.AssertNoException(game);
		}
	}

	[Fact]
	public void TappingAMagicJellySpreadsMagicThroughTheMagicJelliesToTheObjectsTheyTouch()
	{
		using (Game game = new Game())
		{
			StartGame();
			// Magic lies at x 3 to 6 on row 2. The lamp at (6, 2) touches its end, and the one at
			// (3, 4) has an empty row between it and the magic.
			Put(JellyType.Magic, 3f, 2f);
			Put(JellyType.Magic, 4f, 2f);
			Put(JellyType.Magic, 5f, 2f);
			Jellies.CurrentWorld.CurrentRealm.AddNewObjectAt(new Vector2(6f, 2f), Jellies.JObjects.BlueprintForType(JObjectType.Lamp));
			Jellies.CurrentWorld.CurrentRealm.AddNewObjectAt(new Vector2(3f, 4f), Jellies.JObjects.BlueprintForType(JObjectType.Lamp));
			JObject[] lamps = Jellies.CurrentWorld.CurrentRealm.SectionManager.SectionAtPosition(new Vector2(6f, 2f)).Objects.Where(o => o.Blueprint.Type == JObjectType.Lamp).OrderBy(o => o.GridPosition.Y).ToArray();

			Tap(World(3.5f, 2.5f));
			Player.Run(30);
			Assert.True(lamps[0].State.ToggleOn);
			Assert.False(lamps[1].State.ToggleOn);
			EditTests.AssertNoException(game);
		}
	}
}

public class EditRuleTests
{
	static JellyConnection Links(float x, float y)
	{
		return (JellyConnection)Jellies.JellyManager.JellyAtPosition(new Vector2(x, y)).Connections;
	}

	[Fact]
	public void LinksJoinSameJelliesAndTheirFilledCornersAndGoWithARemovedJelly()
	{
		using (Game game = new Game())
		{
			EditTests.StartGame();
			// A red 2×2 block at cells 3 to 4, rows 2 to 3, with red at (5, 2) and yellow at (5,
			// 3). (3, 2) links up, right and, as both of those are filled, up-right. (4, 2) links
			// left, up, right and up-left, but not up-right, as (5, 3) is yellow.
			EditTests.Put(JellyType.Red, 3f, 2f);
			EditTests.Put(JellyType.Red, 4f, 2f);
			EditTests.Put(JellyType.Red, 3f, 3f);
			EditTests.Put(JellyType.Red, 4f, 3f);
			EditTests.Put(JellyType.Red, 5f, 2f);
			EditTests.Put(JellyType.Yellow, 5f, 3f);
			Assert.Equal(JellyConnection.Right | JellyConnection.Up | JellyConnection.UpRight, Links(3f, 2f));
			Assert.Equal(JellyConnection.Left | JellyConnection.Up | JellyConnection.Right | JellyConnection.UpLeft, Links(4f, 2f));
			Assert.Equal(JellyConnection.Unconnected, Links(5f, 3f));

			// Removing (4, 3) takes up-right from (3, 2), and up and up-left from (4, 2).
			Jellies.JellyManager.RemoveJellyAtPosition(new Vector2(4f, 3f));
			Assert.Equal(JellyConnection.Right | JellyConnection.Up, Links(3f, 2f));
			Assert.Equal(JellyConnection.Left | JellyConnection.Right, Links(4f, 2f));
			EditTests.AssertNoException(game);
		}
	}

	[Fact]
	public void TapsOnAJellyMoreThanTheWindowApartInTimeOrPlaceDoNotDeleteIt()
	{
		using (Game game = new Game())
		{
			EditTests.StartGame();
			EditTests.Put(JellyType.Red, 4f, 3f);
			EditTests.Put(JellyType.Red, 5f, 3f);
			// The second tap comes 34 frames after the first, too late to delete; the third, four
			// frames later, is 50 pixels away.
			Vector2 first = EditTests.World(4.9f, 3.5f);
			EditTests.Tap(first);
			Player.Run(30);
			EditTests.Tap(first);
			EditTests.Tap(first + new Vector2(50f, 0f));
			Assert.Equal(new CompoundType(JellyType.Red), EditTests.TypeAt(4, 3));
			Assert.Equal(new CompoundType(JellyType.Red), EditTests.TypeAt(5, 3));
			EditTests.AssertNoException(game);
		}
	}

	[Fact]
	public void AMergeRecipeMatchesItsTypesInAnyOrderAndNothingElse()
	{
		// Red with Grass gives Crumbling in either order, as the same blueprint object; three
		// types, or one type alone, match nothing.
		JellyMergeDatabase database = Resources.Load<JellyMergeDatabase>("Blueprints/JellyMergeDatabase");
		JellyBlueprint result = (JellyBlueprint)database.MergeResultFromCompoundType(new CompoundType(JellyType.Red, JellyType.Grass));
		Assert.Equal(JellyType.Crumbling, result.Type);
		Assert.Same(result, database.MergeResultFromCompoundType(new CompoundType(JellyType.Grass, JellyType.Red)));
		Assert.Null(database.MergeResultFromCompoundType(new CompoundType(JellyType.Grass, JellyType.Red, JellyType.Yellow)));
		Assert.Null(database.MergeResultFromCompoundType(new CompoundType(JellyType.Grass)));
	}

	/// <summary>
	/// From the toolbar's jelly types, every two jellies a player can hold, one of them of one type,
	/// mixed as a drop mixes them: a recipe's jelly type, or a mix that no recipe turns (kept once
	/// whatever its order), is held in turn; a recipe's object is made.
	/// </summary>
	[Fact]
	public void TheRecipesMakeEveryJellyTypeAndObjectStepByStepFromTheToolbarsJellies()
	{
		using (new Game())
		{
			EditTests.StartGame();
			// held grows as results are found, and the outer loop rereads its Count, so each new
			// mix is paired with everything found before it.
			List<CompoundType> held = Jellies.GuiManager.Toolbar.LeftItems.OfType<JellyItem>().Select(item => new CompoundType(item.Type)).ToList();
			HashSet<int> mixes = new HashSet<int>(held.Select(Mask));
			HashSet<JObjectType> objects = new HashSet<JObjectType>();
			for (int i = 0; i < held.Count; i++)
			{
				for (int j = 0; j < i; j++)
				{
					if (held[i].FilledCount > 1 && held[j].FilledCount > 1)
					{
						continue;
					}
					// The pair is mixed as a drop mixes them. An object recipe is counted and not
					// held, and a jelly recipe turns the mix into its single type.
					CompoundType mix = new Jelly(held[i]).TypeAfterMergeWithJelly(new Jelly(held[j]));
					Blueprint result = Jellies.JellyHub.JellyMergeDatabase.MergeResultFromCompoundType(mix);
					if (result is JObjectBlueprint)
					{
						objects.Add(((JObjectBlueprint)result).Type);
						continue;
					}
					if (result is JellyBlueprint)
					{
						mix = new CompoundType(((JellyBlueprint)result).Type);
					}
					if (mixes.Add(Mask(mix)))
					{
						held.Add(mix);
					}
				}
			}
			// Every jelly type but None and Brick must be reached as a single type, and every
			// object type but the first enum value must be made.
			Assert.Equal(System.Enum.GetValues(typeof(JellyType)).Cast<JellyType>().Except(new[] { JellyType.None, JellyType.Brick }), held.Where(jelly => jelly.FilledCount == 1).Select(jelly => jelly[0]).OrderBy(type => type));
			Assert.Equal(System.Enum.GetValues(typeof(JObjectType)).Cast<JObjectType>().Skip(1), objects.OrderBy(type => type));
		}
	}

	static int Mask(CompoundType mix)
	{
		// One bit per type: types 1 and 3 give 2 + 8 = 10 in either order, and a repeated type
		// sets the same bit.
		return mix.Aggregate(0, (mask, type) => mask | 1 << (int)type);
	}

	[Fact]
	public void PatternJelliesKeepTheFifteenLastUsedThroughASave()
	{
		InventoryManager inventory = new InventoryManager();
		// Reading key 1 just after key 2 went in makes 2, not 1, the key dropped when the
		// sixteenth arrives.
		for (int i = 1; i <= 16; i++)
		{
			inventory.PatternJellies.Add(i, new CompoundType(i));
			if (i == 2)
			{
				inventory.PatternJellies.Get(1);
			}
		}
		MemoryStream stream = new MemoryStream();
		inventory.Write(new BinaryWriter(stream));
		InventoryManager loaded = new InventoryManager();
		stream.Position = 0;
		loaded.Read(new BinaryReader(stream));

		// Fifteen keys survive the save, with key 2 gone, 1 first in the list and 16 last.
		Assert.Equal(15, loaded.PatternJellies.Count());
		Assert.False(loaded.PatternJellies.HasKey(2));
		Assert.Equal(new CompoundType(1), loaded.PatternJellies.AllValuesAsList()[0]);
		Assert.Equal(new CompoundType(16), loaded.PatternJellies.AllValuesAsList()[14]);
	}
}
