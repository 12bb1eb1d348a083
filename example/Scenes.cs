// The host's scene builders: each creates the behaviours that its scene's code reaches, on plain
// GameObjects, and binds the references between them that the code dereferences. Art is a blank
// placeholder: an object that the code sizes or shows gets a renderer, nothing more.
using System.Collections.Generic;
using UnityEngine;

public static class Scenes
{
	public const string First = "Intro";
	public const string Webview = "Webview";

	public static void Register()
	{
		Player.RegisterScene(First, BuildIntro);
		Player.RegisterScene("WorldSelect", BuildWorldSelect);
		Player.RegisterScene("Loading", BuildLoading);
		Player.RegisterScene("Game", BuildGame);
		Player.RegisterScene(Webview, BuildWebview);
	}

	/// <summary>The first scene: the intro, and the SDK's controller that lives on across scenes.</summary>
	public static void BuildIntro()
	{
		new GameObject("MelreDor", typeof(MelreDor.Controller));
		new GameObject("Intro", typeof(IntroController));
	}

	public static void BuildWorldSelect()
	{
		Camera camera = MainCamera();
		WorldSelectCamera mover = camera.gameObject.AddComponent<WorldSelectCamera>();
		mover.MoveCurve = Rise();
		mover.JumpCurve = Bump(0.5f);
		// The grid lays its cells out about the origin; the start screen, where the camera begins,
		// sits some screens to its left.
		float halfWidth = camera.orthographicSize * camera.aspect;
		camera.transform.position = new Vector3(-4f * halfWidth, 0f, 0f);
		Add<FadeQuad>("FadeQuad", null).gameObject.AddComponent<MeshRenderer>();
		Add<JelliesAudioHubWorldSelect>("Audio", null);

		WorldSelect root = Add<WorldSelect>("WorldSelect", null);
		MusicBeats beats = root.gameObject.AddComponent<MusicBeats>();
		root.camera = camera;
		root.premadeWorldsPattern = Resources.Load("PremadeWorlds/Pattern") as PremadeWorldsPattern;

		StartScreen start = Add<StartScreen>("StartScreen", null);
		start.transform.position = camera.transform.position;
		start._Camera = camera;
		start.FadeInCurve = Rise();
		start.BounceCurve = Bump(0.2f);
		start.StarQuad = Art("StarQuad", start.transform);
		start.Logo = new GameObject("Logo");
		start.Logo.transform.parent = start.transform;
		start.LogoTelvelix = new GameObject("LogoTelvelix");
		start.LogoTelvelix.transform.parent = start.Logo.transform;
		start.LogoTelvelix_B = Art("B", start.LogoTelvelix.transform);
		start.LogoTelvelix_L = Art("L", start.LogoTelvelix.transform);
		start.LogoTelvelix_O = Art("O", start.LogoTelvelix.transform);
		start.LogoTelvelix_C = Art("C", start.LogoTelvelix.transform);
		start.LogoTelvelix_K = Art("K", start.LogoTelvelix.transform);
		start.LogoTelvelix_S = Art("S", start.LogoTelvelix.transform);
		start.Background = Art("Background", start.transform);
		// StartScreen puts the button where it puts the play button, but within a holder to the right.
		Transform tutorialHolder = new GameObject("PhotoTutorialHolder").transform;
		tutorialHolder.parent = start.transform;
		tutorialHolder.localPosition = new Vector3(halfWidth - 2f, 0f, 0f);
		PhotoTutorialButton tutorial = Button<PhotoTutorialButton>("PhotoTutorialButton", tutorialHolder);
		tutorial.gameObject.AddComponent<MeshRenderer>();
		tutorial.Url = "https://example.com/photo-tutorial";
		start.PhotoTutorialButton = tutorial.gameObject;
		start.eyeAnimation = Art("Eyes", start.Logo.transform).AddComponent<Animation>();
		start.eyeAnimationNames = new[] { "anim_eyeBlink", "anim_eyeLookAround" };

		PlayButton play = Add<PlayButton>("PlayButton", start.transform);
		play.gameObject.AddComponent<SphereCollider>();
		start.PlayButton = play;
		BeatButton pulse = Art("Button", play.transform).AddComponent<BeatButton>();
		pulse.musicBeats = beats;
		pulse.beatLength = 0.5f;
		pulse.beatScaleCurve = Bump(0.1f);

		WorldGrid grid = Add<WorldGrid>("WorldGrid", null);
		grid.CellsTransform = new GameObject("Cells").transform;
		grid.CellsTransform.parent = grid.transform;
		grid.PageIndicatorsTransform = new GameObject("PageIndicators").transform;
		grid.PageIndicatorsTransform.parent = grid.transform;
		WorldGridCell cell = Add<WorldGridCell>("WorldCell", grid.transform);
		cell.gameObject.AddComponent<BoxCollider>();
		cell.ScreenshotRenderer = Art("Screenshot", cell.transform).GetComponent<Renderer>();
		cell.DeleteControl = Art("DeleteControl", cell.transform);
		cell.gameObject.SetActive(false);
		grid.GridCellTemplate = cell;
		grid.NewWorldCell = Add<GridCell>("NewWorldCell", grid.CellsTransform);
		grid.NewWorldCell.gameObject.AddComponent<BoxCollider>();
		Art("Plus", grid.NewWorldCell.transform);
		grid.PageIndicatorTemplate = Indicator("PageIndicator", grid.transform);
		grid.PageIndicatorMoreTemplate = Indicator("PageIndicatorMore", grid.transform);
		grid.DeleteModeButton = Button<DeleteModeToggleButton>("DeleteModeButton", grid.transform);
		grid.DeleteModeButton.WorldGrid = grid;
		grid.DeleteModeButton.transform.localPosition = new Vector3(halfWidth - 1f, camera.orthographicSize - 1f, 0f);
		grid.LeftPageButton = Button<WorldPageButton>("LeftPageButton", grid.transform);
		grid.LeftPageButton.WorldGrid = grid;
		grid.LeftPageButton.Direction = -1;
		grid.LeftPageButton.transform.localPosition = new Vector3(1f - halfWidth, 0f, 0f);
		grid.RightPageButton = Button<WorldPageButton>("RightPageButton", grid.transform);
		grid.RightPageButton.WorldGrid = grid;
		grid.RightPageButton.Direction = 1;
		grid.RightPageButton.transform.localPosition = new Vector3(halfWidth - 1f, 0f, 0f);

		root.Controller.StartScreen = start;
		root.Controller.StartScreenTransform = start.transform;
		root.Controller.WorldGrid = grid;
		root.Controller.WorldGridTransform = grid.transform;
	}

	public static void BuildLoading()
	{
		Add<Loader>("Loader", null);
		Add<FadeQuad>("FadeQuad", null).gameObject.AddComponent<MeshRenderer>();
		Add<LoadingController>("LoadingController", null).loadingAnimation = Spinner();
	}

	/// <summary>
	/// The game: the root and its sounds with their data from Resources, the world and GUI cameras,
	/// the eyes' template, and the GUI that the root reaches. Every effect is the one blank particle
	/// effect, every sound the one blank sound.
	/// </summary>
	public static void BuildGame()
	{
		Jellies root = Object.Instantiate(Resources.Load<GameObject>("Game/Jellies").GetComponent<Jellies>());
		Object.Instantiate(Resources.Load<GameObject>("Game/Audio"));
		Add<FadeQuad>("FadeQuad", null).gameObject.AddComponent<MeshRenderer>();
		BuildGameObjects(root);

		Transform templates = new GameObject("Templates").transform;
		templates.gameObject.SetActive(false);
		root.objectPool.JellyEye = Eye(templates);
		root.objectPool.JellyEyesTransform = new GameObject("JellyEyes").transform;

		GameCamera camera = MainCamera().gameObject.AddComponent<GameCamera>();
		// The camera keeps its depth (World.CameraPosition); it looks on from in front of all that
		// the world holds, down to a dragged object's depth (JObjectView.MovingZ).
		camera.transform.position = new Vector3(0f, 0f, -10f);
		camera.SkyQuad = Art("SkyQuad", camera.transform).GetComponent<Renderer>();
		Camera guiCamera = Add<Camera>("GUICamera", null);
		guiCamera.orthographic = true;

		GUIManager gui = root.guiManager;
		gui.GuiCamera = guiCamera.gameObject.AddComponent<GUICamera>();
		gui.HomeButton = Add<GameHomeButton>("HomeButton", null);
		gui.HomeButton.Icon = Art("Icon", gui.HomeButton.transform).GetComponent<Renderer>();
		BuildGameGui(gui);
		BuildGamePhoto(gui);
		BuildGameCharacters(gui);
	}

	/// <summary>
	/// The GUI's part of the game scene: the toolbar with a button for each base jelly (grass, the
	/// default), the pen, the eraser and the inventory button, its scroll ball and plate (a flat
	/// placeholder, as the plate is stretched to fill the toolbar's width); the inventory panel with
	/// a tab and a list for each category, whose slots are the Gui prefabs; the tool frame and the
	/// zoom button. The panel rests beyond the right edge of the GUI camera's view and opens inside
	/// it, clear of the buttons at that edge, with its tabs on the left of its lists.
	/// </summary>
	public static void BuildGameGui(GUIManager gui)
	{
		GuiToolbar toolbar = gui.Toolbar = Add<GuiToolbar>("Toolbar", null);
		toolbar.ActiveMarker = Art("ActiveMarker", toolbar.transform);
		toolbar.ActiveMarker.AddComponent<MeshFilter>();
		List<GuiItem> left = new List<GuiItem>();
		foreach (JellyType type in new[] { JellyType.Grass, JellyType.Red, JellyType.Yellow, JellyType.Magic })
		{
			JellyItem item = Add<JellyItem>(type + "Item", toolbar.transform);
			item.Type = type;
			Art("Icon", item.transform);
			left.Add(item);
		}
		toolbar.DefualtItem = left[0];
		gui.DrawItem = Add<DrawItem>("DrawItem", toolbar.transform);
		gui.DrawItem.PenTransform = Art("Pen", gui.DrawItem.transform).transform;
		gui.DrawItem.PenTipTransform = new GameObject("PenTip").transform;
		gui.DrawItem.PenTipTransform.parent = gui.DrawItem.PenTransform;
		gui.DrawItem.PenBody = Art("PenBody", gui.DrawItem.PenTransform).transform;
		gui.DrawItem.PenBody.gameObject.AddComponent<MeshFilter>().sharedMesh = new Mesh();
		left.Add(gui.DrawItem);
		gui.DeleteItem = Add<DeleteItem>("DeleteItem", toolbar.transform);
		gui.DeleteItem.Frame = Art("Frame", gui.DeleteItem.transform);
		gui.DeleteItem.HeadTransform = Art("Head", gui.DeleteItem.transform).transform;
		gui.DeleteItem.HeadTransform.gameObject.AddComponent<Animation>();
		left.Add(gui.DeleteItem);
		toolbar.LeftItems = left.ToArray();

		InventoryToggleItem toggle = toolbar.InventoryToggle = Add<InventoryToggleItem>("InventoryToggle", toolbar.transform);
		toggle.FlipButtonTransform = Art("FlipButton", toggle.transform).transform;
		toggle.PlusTransform = Art("Plus", toggle.FlipButtonTransform).transform;
		toggle.SelectionMissingIcon = Art("SelectionMissing", toggle.FlipButtonTransform);
		toggle.BackgroundPlate_Object = Art("ObjectPlate", toggle.FlipButtonTransform);
		toggle.BackgroundPlate_Block = Art("BlockPlate", toggle.FlipButtonTransform);
		toggle.JellyItem = Object.Instantiate(Resources.Load<GameObject>("Gui/InventoryJellyItem").GetComponent<InventoryJellyItem>());
		toggle.JellyItem.transform.parent = toggle.transform;
		toggle.ObjectItem = Object.Instantiate(Resources.Load<GameObject>("Gui/InventoryObjectItem").GetComponent<InventoryObjectItem>());
		toggle.ObjectItem.transform.parent = toggle.transform;
		toolbar.RightItems = new GuiItem[] { toggle };

		toolbar.ScrollBall = Add<GuiScrollBall>("ScrollBall", toolbar.transform);
		toolbar.ScrollBall.ballTransform = Art("Ball", toolbar.ScrollBall.transform).transform;
		toolbar.ScrollBall.inactiveOutline = Art("InactiveOutline", toolbar.ScrollBall.transform);
		toolbar.ScrollBall.activeOutline = Art("ActiveOutline", toolbar.ScrollBall.transform);
		toolbar.BackgroundPlate = Add<ToolbarBackgroundPlate>("BackgroundPlate", toolbar.transform);
		Art("Plate", toolbar.BackgroundPlate.transform).AddComponent<MeshFilter>().sharedMesh = Resources.Load<Mesh>("Gui/Meshes/Plate");

		Inventory inventory = toolbar.Inventory = Add<Inventory>("Inventory", null);
		float viewEdge = gui.GuiCamera.GetComponent<Camera>().orthographicSize * gui.GuiCamera.GetComponent<Camera>().aspect;
		inventory.ActiveX = viewEdge - 1.5f;
		inventory.InactiveX = viewEdge + 2f;
		inventory.ActiveMarker = Art("ActiveMarker", inventory.transform);
		inventory.InventoryTabs = Add<InventoryTabs>("Tabs", inventory.transform);
		inventory.InventoryTabs.transform.localPosition = new Vector3(-1f, 0f, 0f);
		inventory.InventoryTabs.Tabs = new InventoryTab[6];
		for (int i = 0; i < 6; i++)
		{
			InventoryCategory category = (InventoryCategory)i;
			InventoryTab tab = inventory.InventoryTabs.Tabs[i] = Add<InventoryTab>(category + "Tab", inventory.InventoryTabs.transform);
			tab.InventoryCategory = category;
			tab.Shadow = Art("Shadow", tab.transform);
			tab.StretchingBackground = Art("Background", tab.transform);
			tab.Bottom = Art("Bottom", tab.transform);
			tab.Icon = Art("Icon", tab.transform);
			InventoryList list = tab.List = Add<InventoryList>(category + "List", inventory.transform);
			list.Background = Art("Background", list.transform);
			list.ListTransform = new GameObject("Items").transform;
			list.ListTransform.parent = list.transform;
			bool jellies = category == InventoryCategory.Blocks || category == InventoryCategory.PatternedBlocks;
			list.ItemPrefab = Resources.Load<GameObject>(jellies ? "Gui/InventoryJellyItem" : "Gui/InventoryObjectItem").GetComponent<InventoryItem>();
		}

		gui.ToolFrame = Add<ToolFrameController>("ToolFrame", null);
		gui.ToolFrame.InnerFrame = Art("InnerFrame", gui.ToolFrame.transform).transform;
		gui.ToolFrame.OuterFrame = Art("OuterFrame", gui.ToolFrame.transform).transform;
		gui.ZoomToggleButton = Add<ZoomToggleButton>("ZoomButton", null);
		Art("Icon", gui.ZoomToggleButton.transform);
	}

	/// <summary>
	/// The photo part of the game scene: the photo frame, the photo and album buttons, photo
	/// capture, and photo placement with its photo mesh (tapped to place), search background,
	/// placement frame and search visual, whose animator follows Photo/PhotoSearch; the salt of the
	/// block code. What placement shows starts put away.
	/// </summary>
	public static void BuildGamePhoto(GUIManager gui)
	{
		gui.SaltImage = Resources.Load<Texture2D>("Photo/SaltImage");
		gui.PhotoFrame = Add<PhotoFrameController>("PhotoFrame", null);
		gui.PhotoFrame.TopFrame = Art("Top", gui.PhotoFrame.transform).transform;
		gui.PhotoFrame.BottomFrame = Art("Bottom", gui.PhotoFrame.transform).transform;
		gui.PhotoFrame.LeftFrame = Art("Left", gui.PhotoFrame.transform).transform;
		gui.PhotoFrame.RightFrame = Art("Right", gui.PhotoFrame.transform).transform;

		PhotoCaptureController capture = Add<PhotoCaptureController>("PhotoCapture", null);
		SetSerialized(gui, "PhotoCaptureController", capture);
		gui.PhotoButton = Add<GamePhotoButton>("PhotoButton", null);
		gui.PhotoButton.PhotoCaptureController = capture;
		Art("Icon", gui.PhotoButton.transform);
		gui.AlbumButton = Add<GameAlbumButton>("AlbumButton", null);
		Art("Icon", gui.AlbumButton.transform);

		PhotoPlacementController placement = Add<PhotoPlacementController>("PhotoPlacement", null);
		SetSerialized(gui, "PhotoPlacementController", placement);
		placement.PlacementMesh = Art("PlacementMesh", placement.transform).GetComponent<MeshRenderer>();
		placement.PlacementMesh.enabled = false;
		placement.PlacementSearchBg = Art("SearchBg", placement.transform).GetComponent<MeshRenderer>();
		placement.PlacementSearchBg.enabled = false;
		placement.PlacementFrame = Art("PlacementFrame", placement.transform);
		placement.PlacementFrame.SetActive(false);
		placement.LoadingVisualiser = Add<Animator>("LoadingVisualiser", placement.transform);
		placement.LoadingVisualiser.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>("Photo/PhotoSearch");
		Art("PhotoToStampEffect", placement.transform).SetActive(false);
		placement.AppearAnimationCurve = Rise();
	}

	/// <summary>A reference the scene holds in a field that the code keeps private ([SerializeField]).</summary>
	static void SetSerialized(object target, string field, object value)
	{
		target.GetType().GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(target, value);
	}

	/// <summary>
	/// The character bar with its control, the selected character's action button; the bar is off
	/// until a character is selected.
	/// </summary>
	public static void BuildGameCharacters(GUIManager gui)
	{
		gui.CharacterBar = Add<CharacterBar>("CharacterBar", null);
		CharacterControl control = Add<CharacterControl>("CharacterControl", gui.CharacterBar.transform);
		control.gameObject.AddComponent<BoxCollider>();
		Art("Icon", control.transform);
		SetSerialized(gui, "CharacterControls", new[] { control });
		gui.CharacterBar.gameObject.SetActive(false);
	}

	/// <summary>The template of the pooled jelly eyes, with its parts and its clips.</summary>
	static JellyEye Eye(Transform parent)
	{
		JellyEye eye = Add<JellyEye>("JellyEye", parent);
		eye.EyeRootTrans = Art("EyeRoot", eye.transform).transform;
		eye.EyeLidUpperTrans = Art("EyeLidUpper", eye.EyeRootTrans).transform;
		eye.EyeLidLowerTrans = Art("EyeLidLower", eye.EyeRootTrans).transform;
		eye.PupilTrans = Art("Pupil", eye.EyeRootTrans).transform;
		Animation animation = eye.gameObject.AddComponent<Animation>();
		foreach (string clip in new[] { "anim_eyeLookAround", "anim_eyeSuspiciousStart", "anim_eyeSuspiciousEnd", "anim_eyeSleepyStart", "anim_eyeSleepyEnd", "anim_eyeDisappear", "anim_eyeAppear", "anim_eyeBlink" })
		{
			animation.AddClip(new AnimationClip { length = 0.25f }, clip);
		}
		return eye;
	}

	public static void BuildWebview()
	{
		Add<FadeQuad>("FadeQuad", null).gameObject.AddComponent<MeshRenderer>();
		Add<Webviewer>("Webviewer", null).loadingAnimation = Spinner();
	}

	/// <summary>
	/// The objects' part of the game scene: the object blueprints, the shared object animations and
	/// the door popup prefab.
	/// </summary>
	public static void BuildGameObjects(Jellies jellies)
	{
		JsonUtility.FromJsonOverwrite(Resources.Load<TextAsset>("Objects/Hub").text, jellies.JObjectHub);
		jellies.objectPool.DoorPopup = Resources.Load<GameObject>("Objects/DoorPopup").GetComponent<DoorPopup>();
	}

	/// <summary>A curve that rises from 0 to 1.</summary>
	static AnimationCurve Rise()
	{
		return new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
	}

	/// <summary>A curve that goes up to the height halfway and back to 0.</summary>
	static AnimationCurve Bump(float height)
	{
		return new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, height), new Keyframe(1f, 0f));
	}

	static Camera MainCamera()
	{
		Camera camera = Add<Camera>("Camera", null);
		camera.tag = "MainCamera";
		camera.orthographic = true;
		return camera;
	}

	static T Add<T>(string name, Transform parent) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		return go.AddComponent<T>();
	}

	/// <summary>An object shown by a renderer, whose art is missing.</summary>
	static GameObject Art(string name, Transform parent)
	{
		return Add<MeshRenderer>(name, parent).gameObject;
	}

	static T Button<T>(string name, Transform parent) where T : BaseButton
	{
		T button = Add<T>(name, parent);
		button.gameObject.AddComponent<BoxCollider>();
		return button;
	}

	static PageIndicator Indicator(string name, Transform parent)
	{
		PageIndicator indicator = Add<PageIndicator>(name, parent);
		Art("Dot", indicator.transform);
		indicator.gameObject.SetActive(false);
		return indicator;
	}

	/// <summary>
	/// The loading spinner. Its spin clip has one event, at the point where the spinner faces
	/// away, which changes its material.
	/// </summary>
	static LoadingAnimation Spinner()
	{
		LoadingAnimation spinner = Add<LoadingAnimation>("Spinner", null);
		spinner.gameObject.AddComponent<MeshRenderer>();
		spinner.Materials = new[] { new Material(), new Material() };
		AnimationClip spin = new AnimationClip { length = 1f, wrapMode = WrapMode.Loop };
		spin.AddEvent(new AnimationEvent { time = 0.5f, functionName = "changeMaterial" });
		spinner.gameObject.AddComponent<Animation>().clip = spin;
		return spinner;
	}
}
