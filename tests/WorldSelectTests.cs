/*
 * Drives the world picker scene through the game harness. Covers the play button, the grid of
 * saved worlds with its pages, delete mode, the back key and the cross-promo overlay. Also covers
 * the rules that choose the next premade world and hand the chosen world to the game scene. Saved
 * worlds come from game.SaveWorlds and the scene from game.StartWorldSelect. Results are read from
 * the grid's cells, the world files, the game state and the log.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class WorldSelectTests
{
	[Fact]
	public void PlayWithNoSavedWorldMakesANewWorldAndLoadsTheGame()
	{
		using (Game game = new Game())
		{
			game.StartWorldSelect();
			StartScreen start = WorldSelect.Instance.Controller.StartScreen;
			Transform pulse = PlayButton.Instance.GetComponentInChildren<BeatButton>().transform;
			// The tap waits until the logo shows at full scale and the play button's pulse has
			// grown past 1.01.
			Assert.True(Player.RunUntil(() => start.LogoTelvelix_S.activeSelf && start.LogoTelvelix_S.transform.localScale.x == 1f && pulse.localScale.x > 1.01f, 120));
			Game.Tap(PlayButton.Instance.transform.position);
			Assert.True(Player.RunUntil(() => Player.ActiveScene == "Game" && Jellies.CurrentWorld != null, 400));
			// One world is created; it is counted in the application data and tracked.
			Assert.Equal(1, DataManager.LoadApplicationData().CreatedWorldsCount);
			Assert.Contains("Android: com.draletra.plugin.Mixpanel.trackEvent([In App]-Created World)", game.Log);
			// The game is reached through the Loading scene.
			Assert.Contains("Loading scene \"Loading\"", game.Log);
			Assert.Equal(DataManager.ListWorlds().Single().Id, Jellies.CurrentWorld.Id);
			// The new world's contents include a red jelly at (7, 2).
			Assert.Equal(new CompoundType(JellyType.Red), Jellies.JellyManager.JellyAtPosition(new Vector2(7f, 2f)).CompoundType);
		}
	}

	[Fact]
	public void TheCrossPromoOverlayShowsAndHidesTheSdkTiles()
	{
		using (Game game = new Game())
		{
			game.StartWorldSelect();
			CrossPromo promo = new GameObject("CrossPromo").AddComponent<CrossPromo>();
			Player.Run(2);
			MelreDor.Native native = MelreDor.Controller.Instance.Native;
			promo.Hide();
			Assert.False(native.isSettingsTileVisible || native.isParentsTileVisible || native.isPromoTileVisible);
			promo.Show();
			Assert.True(native.isSettingsTileVisible && native.isParentsTileVisible && native.isPromoTileVisible);
			Assert.Contains("Android: com.draletra.crosspromo.PromoTile.ShowPromoTile()", game.Log);
		}
	}

	[Fact]
	public void PlayWithSavedWorldsOpensTheGridAndATapOpensAWorld()
	{
		using (Game game = new Game())
		{
			long[] ids = game.SaveWorlds(2);
			// Only the first saved world gets a screenshot, 4 by 3 pixels.
			File.WriteAllBytes(Path.Combine(DataManager.WorldPath(ids[0]), "screenshot.png"), new Texture2D(4, 3).EncodeToPNG());
			game.StartWorldSelect();
			Game.Tap(PlayButton.Instance.transform.position);
			WorldGrid grid = WorldSelect.Instance.Controller.WorldGrid;
			Assert.True(Player.RunUntil(() => !WorldSelect.Instance.Controller.IsInTransition(), 200));
			// After the grid's first cell the worlds follow, with the later saved one first.
			Assert.Equal(new long[] { ids[1], ids[0] }, grid.CurrentPage.Skip(1).Select(cell => ((WorldGridCell)cell).Data.Id));
			// After 30 frames the cell shows the screenshot as a texture 4 pixels wide.
			Player.Run(30);
			Assert.Equal(4, ((WorldGridCell)grid.CurrentPage[2]).ScreenshotRenderer.material.mainTexture.width);

			Game.Tap(grid.CurrentPage[2].transform.position);
			// The chosen world is handed to the game by id rather than as the latest world, and
			// the scene moves to Loading.
			Assert.Equal(ids[0], GameState.GetCurrentWorldId());
			Assert.False(GameState.ShouldLoadLatestWorld());
			Assert.True(Player.RunUntil(() => Player.ActiveScene == "Loading", 200));
		}
	}
}

public class WorldGridTests
{
	/// <summary>
	/// Saves the worlds, opens the picker and enters the grid with the play button, returning once
	/// the transition has ended.
	/// </summary>
	static WorldGrid OpenGrid(Game game, int savedWorlds)
	{
		game.SaveWorlds(savedWorlds);
		game.StartWorldSelect();
		// A flick across the start screen, where the grid is off screen, must leave its page alone.
		Game.Drag(new Vector2(900, 400), new Vector2(300, 400));
		Game.Tap(PlayButton.Instance.transform.position);
		Assert.True(Player.RunUntil(() => !WorldSelect.Instance.Controller.IsInTransition(), 200));
		return WorldSelect.Instance.Controller.WorldGrid;
	}

	[Fact]
	public void TheGridPagesBySwipeAndByItsArrows()
	{
		using (Game game = new Game())
		{
			WorldGrid grid = OpenGrid(game, 8);
			Assert.Equal(0, grid.Page);
			// Eight worlds fill 9 cells: 6 on the first page and 3 on the next.
			Assert.Equal(6, grid.CurrentPage.Count);
			Assert.Equal(3, grid.NextPage.Count);

			// A right-to-left drag moves to the next page, which holds the last 3 cells.
			Game.Drag(new Vector2(900, 400), new Vector2(300, 400));
			Assert.Equal(1, grid.Page);
			Assert.Equal(3, grid.CurrentPage.Count);

			// 60 frames pass before each arrow tap. The left arrow goes back to page 0 and the
			// right arrow forward again.
			Player.Run(60);
			Game.Tap(grid.LeftPageButton.transform.position);
			Assert.Equal(0, grid.Page);
			Player.Run(60);
			Game.Tap(grid.RightPageButton.transform.position);
			Assert.Equal(1, grid.Page);
		}
	}

	[Fact]
	public void DeleteModeRemovesAWorldAndItsFiles()
	{
		using (Game game = new Game())
		{
			WorldGrid grid = OpenGrid(game, 2);
			WorldGridCell cell = (WorldGridCell)grid.CurrentPage[1];
			long id = cell.Data.Id;

			// Delete mode shows each cell's delete control. A tap on a cell then deletes its
			// world.
			Game.Tap(grid.DeleteModeButton.transform.position);
			Assert.True(cell.DeleteControl.activeSelf);
			Player.Run(30);
			Game.Tap(cell.transform.position);
			// The world's folder is gone and one world remains.
			Assert.False(Directory.Exists(DataManager.WorldPath(id)));
			Assert.Single(DataManager.ListWorlds());
			Assert.Contains("Android: com.draletra.plugin.Mixpanel.trackEvent([In App]-Deleted World)", game.Log);
			// The page drops to 2 cells, and the remaining cell's control is hidden again.
			Assert.Equal(2, grid.CurrentPage.Count);
			Assert.False(((WorldGridCell)grid.CurrentPage[1]).DeleteControl.activeSelf);
		}
	}

	[Fact]
	public void TheBackKeyLeavesTheGridThenQuits()
	{
		using (Game game = new Game())
		{
			WorldGrid grid = OpenGrid(game, 1);
			// The first Escape leaves the grid and does not quit. The second, from the start
			// screen, asks the player to quit.
			Input.PressKey(KeyCode.Escape);
			Assert.True(Player.RunUntil(() => !WorldSelect.Instance.Controller.IsInTransition(), 200));
			Player.Run(60);
			Assert.False(Player.QuitRequested);
			Input.PressKey(KeyCode.Escape);
			Player.Run(3);
			Assert.True(Player.QuitRequested);
		}
	}
}

public class WorldSelectRulesTests
{
	[Fact]
	public void NewWorldsStartFromTheTutorialThenCycleThroughThePremadeWorlds()
	{
		using (Game game = new Game())
		{
			game.StartWorldSelect();
			// With nothing saved, the next world is the tutorial.
			Assert.Equal("Tutorial", WorldSelect.GetNextPremadeWorldName());
			ApplicationData data = new ApplicationData { TutorialState = TutorialState.Final };
			DataManager.SaveApplicationData(data);
			// Once the tutorial is final, the name follows the created-worlds count: 0 gives
			// Castle, 1 gives Meadow. CreateNewWorld moves it on to Island.
			Assert.Equal("Castle", WorldSelect.GetNextPremadeWorldName());
			data.CreatedWorldsCount = 1;
			DataManager.SaveApplicationData(data);
			Assert.Equal("Meadow", WorldSelect.GetNextPremadeWorldName());
			WorldSelect.CreateNewWorld();
			Assert.Equal("Island", WorldSelect.GetNextPremadeWorldName());
		}
	}

	[Fact]
	public void GameStateHandsTheWorldAndHowToOpenItToTheGame()
	{
		// There is no Game here; only static state is checked. Each Prepare call replaces the
		// previous choice. A new world neither loads the latest nor enters camera state. A
		// camera-state load sets that flag, and a plain load clears it again with no photo to
		// place.
		GameState.PrepareNewWorld(5);
		Assert.Equal(5, GameState.GetCurrentWorldId());
		Assert.False(GameState.ShouldLoadLatestWorld() || GameState.ShouldEnterCameraState());
		GameState.PrepareLoadWorldInCameraState(7);
		Assert.Equal(7, GameState.GetCurrentWorldId());
		Assert.True(GameState.ShouldEnterCameraState());
		GameState.PrepareLoadWorld(9);
		Assert.False(GameState.ShouldEnterCameraState() || GameState.HasPhotoToPlace());
	}

	[Fact]
	public void GridCellsSitThreeToARowOnTwoRowsWithTheNextPageAScreenAway()
	{
		using (Game game = new Game())
		{
			game.SaveWorlds(7);
			game.StartWorldSelect();
			WorldGrid grid = WorldSelect.Instance.Controller.WorldGrid;
			Player.Run(30);
			// Cells 0 to 2 share a row. Cell 3 starts the next row one pitch lower, under cell 0,
			// so the same pitch spaces both rows and columns.
			Vector3 first = grid.CurrentPage[0].transform.position;
			float pitch = grid.CurrentPage[1].transform.position.x - first.x;
			Assert.True(pitch > 0.2f);
			Assert.Equal(first.y, grid.CurrentPage[2].transform.position.y, 3);
			Assert.Equal(first.x, grid.CurrentPage[3].transform.position.x, 3);
			Assert.Equal(first.y - pitch, grid.CurrentPage[3].transform.position.y, 3);
			float screenWidth = ScreenAlign.ScreenSizeInWorld(Camera.main).x;
			// The next page's first cell is one screen width, in world units, to the right of this
			// page's first cell.
			Assert.Equal(first.x + screenWidth, grid.NextPage[0].transform.position.x, 3);
		}
	}
}
