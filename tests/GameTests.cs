/*
 * Drives the game scene end to end. Each test builds a fresh Game harness, has GameState prepare a
 * new or saved world, boots the Game scene through StartGame, then acts through the world's
 * managers or simulated touches and advances frames with Player.Run or Player.RunUntil. A reload
 * is done by calling GameState.PrepareLoadWorld with the current world's id and booting again, so
 * the second boot sees only what the first one wrote to the data folder. WorldFile ties file
 * checks to the current world's folder. The last test exercises World.PlayTime without booting a
 * scene.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameTests
{
	/// <summary>Boots the game scene afresh, as the loading scene does, for the world GameState names.</summary>
	internal static void StartGame()
	{
		// The player is reset and the scenes are registered again before loading, so a second call
		// within one test discards the first boot's scene and objects. The two frames let the
		// scene's startup run before the test inspects it.
		Player.Reset();
		Scenes.Register();
		Player.LoadFirstScene("Game");
		Player.Run(2);
	}

	/// <summary>
	/// This resolves against whichever world is current at the call, so it is only meaningful after
	/// StartGame has loaded a world.
	/// </summary>
	static string WorldFile(string name)
	{
		return Path.Combine(DataManager.WorldPath(Jellies.CurrentWorld.Id), name);
	}

	[Fact]
	public void EnteringTheGameCreatesAWorldAndLoadsItBackWithCameraRealmAndCharacters()
	{
		using (new Game())
		{
			GameState.PrepareNewWorld(0);
			StartGame();
			long id = Jellies.CurrentWorld.Id;
			// The data folder starts empty, so the save index and the DataManager listing must
			// agree on the new id and list exactly one world.
			Assert.Equal(id, GameState.GetCurrentWorldId());
			Assert.Equal(id, DataManager.ListWorlds().Single().Id);

			// The camera, a character's position and a character's realm are changed and then
			// saved explicitly, so the reload can only show them if they went through the save.
			GameCamera.Instance.PanByAmount(new Vector2(7f, 3f));
			Jellies.CharacterManager.Characters[1].Position = new Vector2(4f, 1f);
			Jellies.CharacterManager.Characters[1].CurrentRealm = World.InsideRealmId;
			Jellies.SaveData();

			GameState.PrepareLoadWorld(id);
			StartGame();
			Assert.Equal(id, Jellies.CurrentWorld.Id);
			Assert.Equal(new Vector2(7f, 3f), GameCamera.Instance.GetCurrentPosition());
			// The world reopens outdoors even though a character was saved inside, so a
			// character's realm is stored apart from the world's current realm.
			Assert.Equal(World.OutdoorRealmId, Jellies.CurrentWorld.CurrentRealm.Id);
			Assert.Equal(new Vector2(4f, 1f), Jellies.CharacterManager.Characters[1].Position);
			Assert.Equal(World.InsideRealmId, Jellies.CharacterManager.Characters[1].CurrentRealm);
		}
	}

	[Fact]
	public void AutosaveAndPauseWriteTheWorldAndAFreshStartShowsTheSameJellies()
	{
		using (new Game())
		{
			GameState.PrepareNewWorld(0);
			StartGame();
			Jellies.JellyManager.DropJellyAtPosition(new Jelly(new CompoundType(JellyType.Red)), new Vector2(-3.5f, 2.5f), JellyAnimationFlag.APPEAR_AS_POPUP, false);
			string section = WorldFile("r1_s_-1_0.bytes");
			// The section file holding the dropped jelly is absent at first. RunUntil allows up to
			// 6 * 60 = 360 frames for the autosave to write it, and the autosave takes no
			// screenshot.
			Assert.False(File.Exists(section));
			Assert.True(Player.RunUntil(() => File.Exists(section), 6 * 60));
			Assert.False(File.Exists(WorldFile("screenshot.png")));

			// Pausing the app writes the screenshot into the world folder and the inventory file
			// into the root of the data folder.
			Player.Pause(true);
			Assert.True(File.Exists(WorldFile("screenshot.png")));
			Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "inventory.bytes")));

			GameState.PrepareLoadWorld(Jellies.CurrentWorld.Id);
			StartGame();
			// After a fresh boot, the jelly dropped at (-3.5, 2.5) must be found when looked up at
			// (-4, 2), and the renderer must report at least one jelly draw call.
			Assert.Equal(new CompoundType(JellyType.Red), Jellies.JellyManager.JellyAtPosition(new Vector2(-4f, 2f)).CompoundType);
			Assert.True(Jellies.JelliesRenderer.JellyDrawCallPerFrame > 0);
		}
	}

	[Fact]
	public void TheHomeButtonSavesAndGoesBackToTheWorldSelect()
	{
		using (new Game())
		{
			GameState.PrepareNewWorld(0);
			StartGame();
			string screenshot = WorldFile("screenshot.png");
			Camera gui = GUICamera.Instance.Camera;
			// The home button lives on the GUI camera, so its screen point comes from that camera
			// and not from the main camera used by Game.Tap. For that reason the down and up
			// touches are written out here.
			Vector2 button = gui.WorldToScreenPoint(Jellies.GuiManager.HomeButton.transform.position);
			Input.TouchDown(0, button);
			Player.Run(2);
			Input.TouchUp(0, button);
			Player.Run(2);
			// The screenshot exists right after the tap, while the scene change is allowed up to
			// 120 more frames. FromWorld must then record that world select was reached from a
			// world.
			Assert.True(File.Exists(screenshot));
			Assert.True(Player.RunUntil(() => Player.ActiveScene == "WorldSelect", 120));
			Assert.True(WorldSelect.FromWorld);
		}
	}

	[Fact]
	public void EyesAppearOnJellyInViewBlinkAndFallAsleep()
	{
		using (new Game())
		{
			GameState.PrepareNewWorld(0);
			StartGame();
			JellyEye eye = null;
			// The test waits up to 30 * 60 = 1800 frames for any eye to show. The assignment
			// inside the lambda keeps the eye that ended the wait.
			Assert.True(Player.RunUntil(() => (eye = Awake().FirstOrDefault()) != null, 30 * 60));
			Assert.NotNull(Jellies.JellyManager.JellyAtPosition(eye.ParentPosition));
			Assert.True(GameCamera.Instance.GetFrustum().Contains(eye.ParentPosition));
			Animation animation = eye.GetComponent<Animation>();
			Assert.True(Player.RunUntil(() => eye.CurrentState == JellyEye.State.Idle && animation.isPlaying, 10 * 60));
			// Either state ends the check: the eye falls asleep, or its renderer is hidden, within
			// 300 * 60 frames.
			Assert.True(Player.RunUntil(() => eye.CurrentState == JellyEye.State.Asleep || !eye.GetComponentInChildren<Renderer>().enabled, 300 * 60));
		}
	}

	/// <summary>
	/// An eye counts as shown only when it sits under the object pool's eye transform and its child
	/// renderer is enabled. Pooled eyes parented elsewhere, or hidden ones, are skipped.
	/// </summary>
	static System.Collections.Generic.IEnumerable<JellyEye> Awake()
	{
		return Object.FindObjectsOfType<JellyEye>().Where(eye => eye.transform.parent == Jellies.ObjectPool.JellyEyesTransform && eye.GetComponentInChildren<Renderer>().enabled);
	}

	[Fact]
	public void DraggingEmptyWorldPansTheCameraAndRecordsTheScrollForTheTutorial()
	{
		using (new Game())
		{
			GameState.PrepareNewWorld(0);
			StartGame();
			Assert.Equal(TutorialState.Initial, DataManager.LoadApplicationData().TutorialState);
			Vector2 start = GameCamera.Instance.GetCurrentPosition();
			// The drag covers 400 pixels along x, so the camera's x must change by the world
			// length of 400 pixels, taken from ScreenCordAsWorld with y 0, to three decimals. Its
			// y must not change.
			Game.Drag(new Vector2(800, 700), new Vector2(400, 700));
			float moved = GameCamera.Instance.ScreenCordAsWorld(new Vector2(400, 0)).x;
			Assert.Equal(start.x + moved, GameCamera.Instance.GetCurrentPosition().x, 3);
			Assert.Equal(start.y, GameCamera.Instance.GetCurrentPosition().y, 3);
			// The scroll moves the saved tutorial state from Initial to JellyAuto.
			Assert.Equal(TutorialState.JellyAuto, DataManager.LoadApplicationData().TutorialState);
		}
	}

	[Fact]
	public void TheRealmsMusicAndTheEffectsPlayAndPauseWithTheApp()
	{
		using (new Game())
		{
			GameState.PrepareNewWorld(0);
			StartGame();
			AudioSource music = Jellies.MusicManager.GetComponents<AudioSource>()[0];
			Assert.Equal("Outdoor", music.clip.name);
			Assert.True(music.isPlaying);
			Assert.True(music.volume > 0f);

			// A tap on the world at (0.5, -0.5) must start some audio source playing the clip
			// named Blank.
			Game.Tap(new Vector3(0.5f, -0.5f, 0f));
			Assert.Contains(Object.FindObjectsOfType<AudioSource>(), source => source.isPlaying && source.clip.name == "Blank");

			Player.Pause(true);
			Assert.False(music.isPlaying);
			Player.Pause(false);
			Assert.True(music.isPlaying);

			// Music turned off while paused must stay silent on resume.
			Player.Pause(true);
			PlayerPrefs.SetInt("music_enabled", 0);
			Player.Pause(false);
			Assert.False(music.isPlaying);

			// The next realm's music, never started, starts once the setting is on again.
			Jellies.Instance.SwitchRealm(null, Vector3.zero, null, null);
			Assert.True(Player.RunUntil(() => Jellies.CurrentWorld.CurrentRealm.Id == World.InsideRealmId, 120));
			// The source is fetched again after the switch, so the checks read the inside realm's
			// music.
			music = Jellies.MusicManager.GetComponents<AudioSource>()[0];
			Assert.False(music.isPlaying);
			Player.Pause(true);
			PlayerPrefs.SetInt("music_enabled", 1);
			Player.Pause(false);
			Assert.True(music.isPlaying);
		}
	}

	[Fact]
	public void SavingWaitsWhileTheRealmSwitches()
	{
		using (new Game())
		{
			GameState.PrepareNewWorld(0);
			StartGame();
			Jellies.JellyManager.DropJellyAtPosition(new Jelly(new CompoundType(JellyType.Red)), new Vector2(6f, 1f), JellyAnimationFlag.NONE, false);
			string section = WorldFile("r1_s_0_0.bytes");
			// Both flags start opposite to the expected results, so the assertions fail if the
			// callback never runs.
			bool blocked = false;
			bool savedWhileBlocked = true;
			// The third argument runs during the switch, while saving is blocked. A save requested
			// there must not write the section yet.
			Jellies.Instance.SwitchRealm(null, Vector3.zero, () =>
			{
				blocked = Jellies.Instance.IsSaveBlocked;
				Jellies.SaveData();
				savedWhileBlocked = File.Exists(section);
			}, null);
			Assert.True(Player.RunUntil(() => Jellies.CurrentWorld.CurrentRealm.Id == World.InsideRealmId, 120));
			Assert.True(blocked);
			Assert.False(savedWhileBlocked);
			// Once the switch ends, the block lifts and the held-back save writes the section. The
			// saved world names the inside realm as current, and its music is playing.
			Assert.False(Jellies.Instance.IsSaveBlocked);
			Assert.True(File.Exists(section));
			Assert.Equal(World.InsideRealmId, DataManager.LoadWorld(Jellies.CurrentWorld.Id).CurrentRealm.Id);
			Assert.Equal("Inside", Jellies.MusicManager.GetComponents<AudioSource>()[0].clip.name);
		}
	}

	[Fact]
	public void PlayTimeGrowsOncePerFrameHoweverOftenItIsRead()
	{
		using (new Game())
		{
			// A bare World needs no scene. Reading PlayTime twice in one frame gives the same
			// value, each frame adds Time.deltaTime once, and a value set directly becomes the new
			// base, as 100 + deltaTime shows.
			World world = new World();
			float first = world.PlayTime.Value;
			Assert.Equal(first, world.PlayTime.Value);
			Player.Run(1);
			Assert.Equal(first + Time.deltaTime, world.PlayTime.Value, 5);
			world.PlayTime.Value = 100f;
			Assert.Equal(100f, world.PlayTime.Value);
			Player.Run(1);
			Assert.Equal(100f + Time.deltaTime, world.PlayTime.Value, 5);
		}
	}
}
