/*
 * Checks scene flow around loading and the web view. The Loading scene must hold off for some
 * frames before moving to Game. The web view is driven by setting WebviewState's static fields,
 * loading its scene, and firing Controller's native callbacks directly. The Game harness's
 * captured log is how the tests see the native call that opens a page. The last test cycles
 * QALocalisation's languages.
 */
using MelreDor;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LoadingTests
{
	[Fact]
	public void LoadingWaitsForTheHiddenSpinnerThenAsksForTheGame()
	{
		using (Game game = new Game())
		{
			Player.LoadFirstScene("Loading");
			// Ten frames are too few to reach Game, and the switch must come within 200.
			Player.Run(10);
			Assert.NotEqual("Game", Player.ActiveScene);
			Assert.True(Player.RunUntil(() => Player.ActiveScene == "Game", 200));
		}
	}

	[Fact]
	public void TheWebViewOpensItsPageAndGoesBackWhereItCameFrom()
	{
		using (Game game = new Game())
		{
			game.StartWorldSelect();
			// The static web view settings are set before the scene loads, because the scene reads
			// them to pick the page and the place to return to.
			WebviewState.UrlToLoad = "https://example.test/help";
			WebviewState.OpenedLocation = WebviewOpenedLocation.WorldSelect;
			WebviewState.HasInterceptedUrl = false;
			WorldSelect.FromWorld = false;
			SceneManager.LoadScene(Scenes.Webview);
			// The open request is visible only as a log line, so the wait searches the captured
			// log for it.
			Assert.True(Player.RunUntil(() => Webviewer.Instance != null && game.Log.Exists(line => line.Contains("OpenWebView(https://example.test/help")), 10));

			// Firing the disappear callback must return to world select and set FromWorld.
			Controller.Instance.InvokeOnWebViewDidDisappear("");
			Player.Run(2);
			Assert.Equal("WorldSelect", Player.ActiveScene);
			Assert.True(WorldSelect.FromWorld);
		}
	}

	[Fact]
	public void TheStartScreensTutorialButtonOpensTheWebViewWhichClosesOrLinksBack()
	{
		using (Game game = new Game())
		{
			game.StartWorldSelect();
			OpenTutorial(game, 1);
			// A navigation to the app's own scheme followed by closing returns to world select
			// without setting FromWorld.
			Controller.Instance.InvokeOnWebNavigation(Controller.Instance.Native.UrlScheme + "://play");
			Controller.Instance.InvokeOnWebViewDidDisappear("");
			Assert.True(Player.RunUntil(() => Player.ActiveScene == "WorldSelect", 10));
			Assert.False(WorldSelect.FromWorld);

			// The second open waits until world select takes touches again. Afterwards the log
			// must hold the open call twice.
			Assert.True(Player.RunUntil(() => WorldSelect.Instance.touchInputSystem.IsRunning(), 200));
			OpenTutorial(game, 2);
			Controller.Instance.InvokeOnWebViewDidDisappear("");
			Assert.True(Player.RunUntil(() => Player.ActiveScene == "WorldSelect", 10));
			EditTests.AssertNoException(game);
		}
	}

	/// <summary>
	/// Counting exact matching lines makes each call assert the running total of opens, not just
	/// that one open happened.
	/// </summary>
	static void OpenTutorial(Game game, int times)
	{
		Game.Tap(WorldSelect.Instance.Controller.StartScreen.PhotoTutorialButton.transform.position);
		Assert.True(Player.RunUntil(() => Player.ActiveScene == Scenes.Webview && game.Log.FindAll(line => line == "Android: com.draletra.NativeBridge.getInstance.OpenWebView(https://example.com/photo-tutorial, InvokeOnWebViewWillAppear, InvokeOnWebViewDidDisappear, False, True, True)").Count == times, 100));
	}

	[Fact]
	public void QaLanguagesCycleBackToTheSystemDefault()
	{
		using (new Game())
		{
			Assert.Equal("System Default", QALocalisation.CurrentDisplayLanguage());
			QALocalisation qa = new GameObject("QA").AddComponent<QALocalisation>();
			qa.NextLanguage();
			Assert.Equal("en", QALocalisation.CurrentLanguage());
			// One step selects en, and after 21 more the language code is empty again, as it was
			// at the start when the display name read System Default.
			for (int i = 0; i < 21; i++)
			{
				qa.NextLanguage();
			}
			Assert.Equal("", QALocalisation.CurrentLanguage());
		}
	}
}
