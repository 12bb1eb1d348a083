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
			Game.Tap(PlayButton.Instance.transform.position);
			Assert.True(Player.RunUntil(() => Player.QuitRequested, 400));
			Assert.Equal(1, DataManager.LoadApplicationData().CreatedWorldsCount);
			Assert.Contains("Android: com.draletra.plugin.Mixpanel.trackEvent([In App]-Created World)", game.Log);
			Assert.Contains("Loading scene \"Loading\"", game.Log);
			Assert.Contains("Scene \"Game\" has no builder: the run ends here.", game.Log);
		}
	}

	[Fact]
	public void PlayWithSavedWorldsOpensTheGridAndATapOpensAWorld()
	{
		using (Game game = new Game())
		{
			long[] ids = game.SaveWorlds(2);
			game.StartWorldSelect();
			Game.Tap(PlayButton.Instance.transform.position);
			WorldGrid grid = WorldSelect.Instance.Controller.WorldGrid;
			Assert.True(Player.RunUntil(() => !WorldSelect.Instance.Controller.IsInTransition(), 200));
			Assert.Equal(new long[] { ids[1], ids[0] }, grid.CurrentPage.Skip(1).Select(cell => ((WorldGridCell)cell).Data.Id));

			Game.Tap(grid.CurrentPage[2].transform.position);
			Assert.Equal(ids[0], GameState.GetCurrentWorldId());
			Assert.False(GameState.ShouldLoadLatestWorld());
			Assert.True(Player.RunUntil(() => Player.ActiveScene == "Loading", 200));
		}
	}
}
