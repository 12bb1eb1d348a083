/*
 * Runs the game scene as a single root object, holding the scene's subsystems and exposing them
 * through static properties that read the singleton Instance. Init prepares the sub-components and
 * hardware buttons. Setup loads the inventory and a world, starts realm-specific music, hooks the
 * back key, and may open a photo or camera GUI mode one frame later. Tick autosaves on a fixed
 * interval and updates the world, while LateTick advances the world, jelly groups and collisions.
 * Leaving the scene and switching realms run as coroutines that save, fade to white and rebuild
 * the affected parts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Jellies : RootBehaviour<Jellies>
{
	public TouchInputSystem touchInputSystem;
	public CullingManager cullingManager;
	public InventoryManager inventoryManager;
	public WorldInputManager inputManager;
	public SimplyAudio simplyAudio;
	public GUIManager guiManager;
	public MagicManager magicManager;
	public JelliesRenderer jelliesRenderer;
	public ObjectPool objectPool;
	public SettingsHub settings;
	public JelliesParticleHub particles;
	public MeshHub meshes;

	private World currentWorld;
	public JellyHub jellyHub;
	public CharacterHub characterHub;
	public JObjectHub JObjectHub;

	/// <summary>
	/// Set by the first LoadScene call so later calls are ignored; nothing in this class resets it.
	/// </summary>
	private bool leaving = false;
	private bool blockSave = false;
    /// <summary>
    /// Holds the realtimeSinceStartup of the last SaveData. Because it starts at 0, the first
    /// autosave fires once the app has run longer than the interval (for example, past 30 s when
    /// the interval is 30).
    /// </summary>
    private float lastSavedTime = 0;

	public TutorialManager tutorialManager;
	private RepeatTimeMotor repeatTimeMotor;

	private MusicManager musicManager;

	/// <summary>
	/// Stays Normal until Setup asks the device.
	/// </summary>
	private DevicePerformance devicePerformance = DevicePerformance.Normal;

	/// <summary>
	/// The world-derived accessors below (CollisionSystem, CharacterManager, JellyManager,
	/// JellyGroupManager) go through currentWorld, so they throw a NullReferenceException until
	/// Setup assigns it. CollisionSystem and JellyManager follow CurrentRealm and so change after a
	/// realm switch.
	/// </summary>
	public static WorldInputManager InputManager { get { return Instance.inputManager; } }
	public static SimplyAudio Audio { get { return Instance.simplyAudio; } }
	public static GUIManager GuiManager { get { return Instance.guiManager; } }
	public static MagicManager MagicManager { get { return Instance.magicManager; } }
	public static JelliesRenderer JelliesRenderer { get { return Instance.jelliesRenderer; } }
	public static ObjectPool ObjectPool { get { return Instance.objectPool; } }
	public static SettingsHub Settings { get { return Instance.settings; } }
	public static JelliesParticleHub Particles { get { return Instance.particles; } }
	public static MeshHub Meshes { get { return Instance.meshes; } }
	public static World CurrentWorld { get { return Instance.currentWorld; } }
	public static JellyHub JellyHub { get { return Instance.jellyHub; } }
	public static CharacterHub CharacterHub { get { return Instance.characterHub; } }
	public static CollisionSystem CollisionSystem { get { return Instance.currentWorld.CurrentRealm.CollisionSystem; } }
	public static JCharacterManager CharacterManager { get { return Instance.currentWorld.CharacterManager; } }
	public static InventoryManager InventoryManager { get { return Instance.inventoryManager; } }
	/// <summary>
	/// True only while _SwitchRealm is between its start and the point just before
	/// CurrentWorld.SwitchRealm.
	/// </summary>
	public bool IsSaveBlocked { get { return blockSave; } }
	public static JObjectHub JObjects { get { return Instance.JObjectHub; } }
	public static JellyManager JellyManager { get { return Instance.currentWorld.CurrentRealm.JellyManager; } }
	public static JellyGroupManager JellyGroupManager { get { return Instance.currentWorld.JellyGroupManager; } }
	public static TutorialManager TutorialManager { get { return Instance.tutorialManager; } }
	public static DevicePerformance DevicePerformance { get { return Instance.devicePerformance; } }
	public static MusicManager MusicManager{ get { return Instance.musicManager; } } 

	public override void Init()
	{
		// Syncs rendering to each display refresh and asks for 60 frames per second.
		QualitySettings.vSyncCount = 1;
		Application.targetFrameRate = 60;
		// Each field is passed by ref, so the helper can assign it.
		this.InitSubComponent(ref this.simplyAudio);
		this.InitSubComponent(ref this.particles);
		this.InitSubComponent(ref jellyHub);
		this.InitSubComponent(ref JObjectHub);
		this.InitSubComponent(ref this.touchInputSystem);
		this.InitSubComponent(ref cullingManager);
		this.InitSubComponent(ref jelliesRenderer);
		this.InitSubComponent(ref this.settings);
		this.InitSubComponent(ref this.inputManager);
		this.InitSubComponent(ref this.guiManager);
		this.InitSubComponent(ref this.magicManager);
		this.InitSubComponent(ref this.meshes);
		this.InitSubComponent(ref this.characterHub);
		this.InitSubComponent(ref this.tutorialManager);
		this.InitSubComponent(ref this.repeatTimeMotor);
		// The prefab is loaded only when this GameObject has no HardwareButtons component; Setup
		// later subscribes through SingleMasterBehaviour<HardwareButtons>.Instance.
		InstantiateHardwareButtons();
	}

	public override void Setup()
	{
		RenderLayerManager.Init();
		this.devicePerformance = DevicePerformanceExtensions.CurrentDevicePerformance();
		// A missing saved inventory is replaced by an empty one.
		this.inventoryManager = DataManager.LoadInventory();
		if (this.inventoryManager == null)
		{
			this.inventoryManager = new InventoryManager();
		}

		System.GC.Collect();

		// World choice: when the latest world is requested, the first listed world is used, or 0
		// if there are none. An id of 0 creates a world with a null id, and any other id is
		// loaded. For example, a stored id of 7 whose load returns null creates a world with id 7.
		long currentWorldId = GameState.GetCurrentWorldId(); 
		if (GameState.ShouldLoadLatestWorld())
		{
			if (DataManager.ListWorlds().Count != 0)
			{
				currentWorldId = DataManager.ListWorlds()[0].Id;
			}
			else
			{
				currentWorldId = 0;
			}

		}

		if (currentWorldId == 0)
		{
			this.currentWorld = World.CreateWorld(null);
		}
		else
		{
			this.currentWorld = DataManager.LoadWorld(currentWorldId) ?? World.CreateWorld(currentWorldId);
		}

		// The chosen id is written back so the next Setup resumes the same world.
		GameState.SetCurrentWorldId(this.currentWorld.Id);

		// This must run after currentWorld is set, because the realm is compared against
		// CurrentWorld.OutdoorRealm.
		LoadMusicManagerForRealm(CurrentWorld.CurrentRealm);

		// Each prepopulated blueprint type is added to the inventory once; the Contains check
		// keeps repeated loads from adding duplicates.
		foreach (JObjectBlueprint prepopulatedObject in JObjects.PrepopulatedObjects)
		{
			if (!this.inventoryManager.JObjectTypes.Contains(prepopulatedObject.Type))
			{
				this.inventoryManager.JObjectTypes.Add(prepopulatedObject.Type);
			}
		}

		this.objectPool.InitObjectPool();
        this.currentWorld.Setup();
		SingleMasterBehaviour<HardwareButtons>.Instance.OnHardwareButtonClick += OnHardwareButtonClicked;

		// A pending photo takes precedence; the camera state is checked only when there is no
		// photo.
		if (GameState.HasPhotoToPlace())
		{
			StartCoroutine(this.ActivatePhotoCapture());
		}
		else if (GameState.ShouldEnterCameraState())
		{
			StartCoroutine(this.ActivateCameraState());
		}
	}

	private void InstantiateHardwareButtons()
	{
		if (gameObject.GetComponent<HardwareButtons>()==null){
				GameObject hardwareButtons =  Resources.Load("Utils/HardwareButtons") as GameObject;
				GameObject hbinstantiated = (GameObject)Instantiate(hardwareButtons);
		}
	}

	/// <summary>
	/// The back key closes what the GUI has open (photo capture, photo placement, character mode).
	/// </summary>
	private void OnHardwareButtonClicked(HardwareButtons.HardwareButton button)
	{
		if (button == HardwareButtons.HardwareButton.Back)
		{
			GuiManager.OnCloseButton();
		}
	}

	private void LoadMusicManagerForRealm(Realm realm)
	{

		GameObject musicManagerPrefab = null;

		// Only the outdoor realm gets the outdoor prefab; every other realm uses the indoor one.
		if (realm == CurrentWorld.OutdoorRealm)
		{
			musicManagerPrefab = Resources.Load("Music/MusicManager") as GameObject;
		}
		else
		{
			musicManagerPrefab = Resources.Load("Music/MusicManager_inside") as GameObject;
		}

		// Instantiating the prefab's component clones its GameObject and returns the copy's
		// MusicManager. The rename drops Unity's "(Clone)" suffix. Any previous instance is not
		// destroyed here, so _SwitchRealm destroys it first.
		musicManager = Instantiate(musicManagerPrefab.GetComponent<MusicManager>()) as MusicManager;
		musicManager.name = "MusicManager";
	}

	public override void LateSetup()
	{
		FadeQuad.Instance.FadeInLoading(true);
	}

	IEnumerator ActivatePhotoCapture()
	{
		// Waits one frame before opening the GUI.
		yield return null;
		GuiManager.OpenPhotoPlacementWithPhoto(GameState.PopPhotoToPlace());
	}

	IEnumerator ActivateCameraState()
	{
		yield return null;
		GuiManager.RequestGUIModeSwitch<JellyGUI.PhotoCaptureMode>();
	}


	public override void Tick()
	{
		// Autosaves whenever more real time than the configured interval has passed since the last
		// SaveData, because SaveData updates lastSavedTime.
		if (Time.realtimeSinceStartup - lastSavedTime > Settings.SaveIntervalSeconds)
		{
			SaveData();
		}

		if (currentWorld != null)
		{
			currentWorld.Update();
		}
	}

	public override void LateTick()
	{
		// Advances the world first, then jelly groups, then collisions.
		CurrentWorld.LateUpdate();
		JellyGroupManager.LateUpdate();
		CollisionSystem.Update();
	}

	public void LeaveGame()
	{
		LoadScene("WorldSelect");
	}

	public void LoadScene(string scene)
	{
		if (leaving == true)
		{
			return;
		}

		leaving = true;
		// Input is deactivated immediately so no touches act during the fade.
		touchInputSystem.Deactivate();

		StartCoroutine(_LoadScene(scene));
	}

	IEnumerator _LoadScene(string scene)
	{
		// Saves everything, including the screenshot, before anything is torn down.
		SaveAll();

		MusicManager.StartFadeOut(FadeQuad.Instance.FadeOutDuration);
		// FadeOutWhite returns a duration that is waited out, and the music fade uses the same
		// configured duration.
		yield return new WaitForSeconds(FadeQuad.Instance.FadeOutWhite(false));

		// With the game camera off, and the GUI camera clearing to white with an empty culling
		// mask, the screen stays plain white while the next scene loads.
		GameCamera.Instance.UnityCamera.enabled = false;
		GUICamera.Instance.Camera.clearFlags = CameraClearFlags.SolidColor;
		GUICamera.Instance.Camera.backgroundColor = Color.white;
		GUICamera.Instance.Camera.cullingMask = 0;
		WorldSelect.FromWorld = true;
		
		yield return null;
		System.GC.Collect();
		UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
	}

	/// <summary>
	/// Each member is null-checked because the pause message can arrive before Setup has run.
	/// Saving happens only when pausing, and only once a world exists.
	/// </summary>
	void OnApplicationPause (bool pauseStatus)
	{
		if (touchInputSystem != null)
		{
			touchInputSystem.OnApplicationPause(pauseStatus);
		}
		if (MusicManager != null) 
		{
			MusicManager.OnPause (pauseStatus);
		}
		if (pauseStatus==true && CurrentWorld != null){
			SaveAll();
		}
	}

	public void SwitchRealm(MasterBehaviour focusObject, Vector3 realmPosition, Action characterPreRealmSwitch, Action characterPostRealmSwitch)
	{
		StartCoroutine(_SwitchRealm(focusObject, realmPosition, characterPreRealmSwitch, characterPostRealmSwitch));
	}

	IEnumerator _SwitchRealm(MasterBehaviour focusObject, Vector3 realmPosition, Action characterPreRealmSwitch, Action characterPostRealmSwitch)
	{
		blockSave = true;
		// The target realm is read before CurrentWorld.SwitchRealm flips the current one.
		Realm newRealm = CurrentWorld.GetNotCurrentRealm();

		TouchInputSystem.system.Deactivate();
        // The followed character is recorded before the camera stops following, so it can be
        // refollowed at the end.
        JCharacterId followedCharacterId = CharacterManager.GetCharacterId(GameCamera.Instance.GetFollowedObject() as JCharacterController);
		if (focusObject != null)
		{
			GameCamera.Instance.SetFollowPosition(focusObject.transform.position, Vector2.up);
		}
		float initialZoom = GameCamera.Instance.TargetZoomLevel;
		float initialZoomSpeed = GameCamera.Instance.zoomSpeed;
		GameCamera.Instance.zoomSpeed = 2.0f;
		// This zooms in during the fade at speed 2 toward half the current target. For example, a
		// zoom of 10 targets 5, and both values are restored after the switch.
		GameCamera.Instance.TargetZoomLevel = initialZoom / 2.0f;
		
		MagicManager.StopAllMagic();

		MusicManager.StartFadeOut(FadeQuad.Instance.FadeOutDuration);
		yield return new WaitForSeconds(FadeQuad.Instance.FadeOutWhite(false));

		Particles.StopAllParticleEffects();
		TutorialManager.AbortTutorial();
        GameCamera.Instance.StopFollowing();
		GameCamera.Instance.StopPan();

		// Vector3.zero means the camera position is kept.
		if (realmPosition != Vector3.zero)
		{
			CurrentWorld.CameraPosition = realmPosition;
		}

		// The pre-switch callback runs before characters are reloaded for the new realm, and the
		// post-switch callback runs after.
		if (characterPreRealmSwitch != null)
		{
			characterPreRealmSwitch();
		}

		CharacterManager.UpdateLoadedCharactersForRealm(newRealm);

		if (characterPostRealmSwitch != null)
		{
			characterPostRealmSwitch();
		}
		
		GuiManager.OnRealmChanged(newRealm.Id);
		
		GuiManager.HomeButton.ChangeHomeButtonForRealm(newRealm);
		
		JellyManager.RemoveAllEyes();

		GameCamera.Instance.ChangeSkyQuadToRealm(newRealm);

		GameCamera.Instance.TargetZoomLevel = initialZoom;
		GameCamera.Instance.zoomSpeed = initialZoomSpeed;

		// Saving is unblocked before the realm flips, and the immediate SaveData stores the new
		// state.
		blockSave = false;
		CurrentWorld.SwitchRealm();
		
		SaveData();

        // The old realm's music object is destroyed before the new realm's one is created.
        Destroy(MusicManager.gameObject);
		
		LoadMusicManagerForRealm(newRealm);
		
		yield return null;

		// Input returns one frame after the rebuild, before the fade-in finishes.
		TouchInputSystem.system.Reactivate();
        yield return new WaitForSeconds(FadeQuad.Instance.FadeInWhite(true));
			System.GC.Collect();

        // Only a followed character that came along into the new realm is followed again.
        if (followedCharacterId != JCharacterId.NONE && CharacterManager.GetCharacterController(followedCharacterId) != null)
        {
            CharacterManager.GetCharacterController(followedCharacterId).MakeCameraFollowThis();
        }
	}

	public static void SaveData()
	{
		// Saves the world and then the inventory, then restarts the autosave interval.
		Jellies.CurrentWorld.SaveData();
		DataManager.SaveInventory(Jellies.InventoryManager);
        Jellies.Instance.lastSavedTime = Time.realtimeSinceStartup;
	}

	public static void SaveAll()
	{
		Jellies.SaveData();
		// Adds the world screenshot on top of SaveData.
		Jellies.CurrentWorld.SaveScreenshot();
	}
}
