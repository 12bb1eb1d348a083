/*
 * Checks start-up and the SDK facade. Boot runs through the intro to the world picker and stores
 * default toggles. Facade calls show up as device calls in the game's log, and the controller's
 * callbacks change the facade's state. Also covers JSON name mapping between PascalCase and
 * underscore words, and how a toggle setting treats a value that is already stored.
 */
using System.Collections.Generic;
using MelreDor;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void BootPlaysTheIntroRegistersTheTogglesAndLoadsTheWorldPicker()
	{
		using (Game game = new Game())
		{
			// Boot starts from the first scene and must reach WorldSelect within the limit of 30.
			Player.LoadFirstScene(Scenes.First);
			Assert.True(Player.RunUntil(() => Player.ActiveScene == "WorldSelect", 30));
			Assert.Contains("Handheld.PlayFullScreenMovie(TelvelixBlocks_Medium.mp4)", game.Log);
			// Boot stores music and the promo key as on, and leaves the other toggle unstored.
			Assert.Equal(1, PlayerPrefs.GetInt("music_enabled", -1));
			Assert.Equal(1, PlayerPrefs.GetInt(Promo.PromoPrefsKey, -1));
			Assert.False(PlayerPrefs.HasKey("myblocks_enabled"));
		}
	}

	[Fact]
	public void FacadeCallsReachTheDeviceAndComeBack()
	{
		using (Game game = new Game())
		{
			Player.LoadFirstScene(Scenes.First);
			// Each event name reaches the device with an "[In App]-" prefix. Properties are sent
			// as JSON.
			Facade.TrackEvent("Created World");
			Facade.TrackEvent("Photo Taken", new Dictionary<string, object> { { "Zoom Level", "2" } });
			Assert.Contains("Android: com.draletra.plugin.Mixpanel.trackEvent([In App]-Created World)", game.Log);
			Assert.Contains("Android: com.draletra.plugin.Mixpanel.trackEventWithProperties([In App]-Photo Taken, {\"Zoom Level\":\"2\"})", game.Log);

			Dictionary<string, object> info = Facade.DeviceInfo();
			Assert.Equal("2.1.0", info["MelredorSdkVersion"]);
			Assert.Equal("Android", info["OperatingSystem"]);
			// A package that is not on the device reports false.
			Assert.False(Facade.IsAppInstalled("com.example.other"));
			Assert.NotNull(Facade.ProductInfo());

			Native native = Controller.Instance.Native;
			Facade.OnApplicationStart();
			// With these arguments the settings and parents tiles show and the promo tile stays
			// hidden. HideGUI hides the first two.
			Facade.ShowGUI(false, true);
			Assert.True(native.SettingsTileReady && native.isSettingsTileVisible && native.isParentsTileVisible);
			Assert.False(native.isPromoTileVisible);
			Facade.HideGUI();
			Assert.False(native.isSettingsTileVisible || native.isParentsTileVisible);

			int closed = 0;
			Facade.OnWebViewDidDisappear += () => closed++;
			Facade.OpenNativeWebView("https://example.test/page");
			// Only the start of the web view call is matched, because the log line goes on past
			// the callback name.
			Assert.Contains(game.Log, line => line.Contains("NativeBridge.getInstance.OpenWebView(https://example.test/page, InvokeOnWebViewWillAppear"));
			// The controller's callbacks drive the facade. The appear call opens a modal. The
			// disappear call closes it and raises OnWebViewDidDisappear once.
			Controller.Instance.InvokeOnWebViewWillAppear("");
			Assert.True(Facade.IsModalOpen());
			Controller.Instance.InvokeOnWebViewDidDisappear("");
			Assert.Equal(1, closed);
			Assert.False(Facade.IsModalOpen());

			// Video visibility works the same way: PlayMovie sets it and the controller's
			// disappear callback clears it.
			Facade.PlayMovie("help.mp4", Color.black);
			Assert.True(Facade.isVideoVisible);
			Controller.Instance.InvokeOnVideoDidDisappear("");
			Assert.False(Facade.isVideoVisible);
		}
	}

	[Fact]
	public void PropertyNamesMapBetweenPascalCaseAndUnderscoreWords()
	{
		// "bundle_id" becomes "BundleId", and a single word only gains its capital. The reverse
		// mapping gives "url_scheme".
		Assert.Equal("BundleId", ServiceUtils.UnderscoreWordsToPascalCase("bundle_id"));
		Assert.Equal("Name", ServiceUtils.UnderscoreWordsToPascalCase("name"));
		Assert.Equal("url_scheme", ServiceUtils.PascalToUnderscoreCase("UrlScheme"));

		// The service settings write underscore names and keep null properties, as "name":null
		// shows. They read the same names back.
		string json = JsonConvert.SerializeObject(new App { BundleId = "com.example", Installed = true }, Formatting.None, Service.CSharpToJsonSettings);
		Assert.StartsWith("{\"bundle_id\":\"com.example\",\"name\":null,\"installed\":true", json);
		Assert.True(JsonConvert.DeserializeObject<App>(json, Service.CSharpToJsonSettings).Installed);

		JsonSerializerSettings pascal = new JsonSerializerSettings { ContractResolver = new PascalCasePropertyNameContractResolver() };
		// This resolver renames dictionary keys too: "campaign_id" is written as "CampaignId".
		Assert.Equal("{\"CampaignId\":\"7\"}", JsonConvert.SerializeObject(new Dictionary<string, string> { { "campaign_id", "7" } }, pascal));
	}

	[Fact]
	public void ASettingsToggleTakesItsDefaultOnlyWhenNothingIsStored()
	{
		using (new Game())
		{
			// A stored 0 for music must survive registering the toggle with a true default.
			PlayerPrefs.SetInt("music_enabled", 0);
			AndroidSettings.RegisterSetting(new AndroidSettings.ToggleSetting("music_enabled", true));
			AndroidSettings.RegisterSetting(new AndroidSettings.ToggleSetting("save_to_photo", true));
			AndroidSettings.RegisterSetting(new AndroidSettings.ToggleSetting("promo_enabled", false));
			Assert.Equal(0, PlayerPrefs.GetInt("music_enabled"));
			Assert.Equal(1, PlayerPrefs.GetInt("save_to_photo"));
			// The fallback 1 would come back if nothing were stored, so reading 0 proves the false
			// default was written.
			Assert.Equal(0, PlayerPrefs.GetInt("promo_enabled", 1));
		}
	}
}
