using UnityEngine;

/// <summary>
/// The button that toggles the camera zoom between close and medium (GUIManager.ZoomToggleButton),
/// at the right edge of the GUI camera's view, below the photo button in the corner: it moves to
/// the mirrored place on the left with the character bar, down into the bar's place while the bar
/// is hidden, and below the view when hidden itself.
/// </summary>
public class ZoomToggleButton : MasterBehaviour
{
	[HideInInspector]
	public HideLerp HideLerp;

	Sphere sphere;
	ButtonGesture button;
	Vector3 originalLocalPosition;
	bool shifted;
	bool shiftedDown;
	bool hidden;

	public override void Init()
	{
		InitSubComponent(ref HideLerp);
	}

	public override void Setup()
	{
		Camera camera = Jellies.GuiManager.Camera;
		Bounds bounds = gameObject.TotalBounds();
		Vector2 topRight = ScreenAlign.FrustumTopRight(camera);
		transform.position += new Vector3(topRight.x - bounds.extents.x, topRight.y - bounds.size.y - bounds.extents.y, bounds.center.z) - bounds.center;
		originalLocalPosition = transform.localPosition;
		Place(false);

		sphere = Sphere.BoundingSphereForGameObject(gameObject);
		button = new ButtonGesture(new TouchReceiver(TouchPriority.GUI, touch => touch.HitTest(sphere.Translate(transform.position), Jellies.GuiManager.Camera)));
	}

	public override void Tick()
	{
		if (button.PullReleased())
		{
			GameCamera gameCamera = SingleMasterBehaviour<GameCamera>.Instance;
			gameCamera.TargetZoomLevel = gameCamera.GetCurrentZoomLevelType() == ZoomLevelType.Close ? gameCamera.MediumZoomLevel : gameCamera.CloseZoomLevel;
		}
	}

	/// <summary>
	/// Moves the button aside (left) with the character bar, or back.
	/// </summary>
	public void Shift(bool left)
	{
		shifted = left;
		Place(true);
	}

	/// <summary>
	/// Moves the button down into the place of the hidden character bar, or back.
	/// </summary>
	public void ShiftY(bool hide)
	{
		shiftedDown = hide;
		Place(true);
	}

	/// <summary>
	/// Hides or shows it, sliding when animated.
	/// </summary>
	public void SetHidden(bool hide, bool animated)
	{
		hidden = hide;
		Place(animated);
	}

	void Place(bool animated)
	{
		Vector3 place = originalLocalPosition;
		if (shifted)
		{
			place.x = -place.x;
		}
		if (shiftedDown)
		{
			place.y -= Jellies.GuiManager.CharacterBar.gameObject.TotalBounds().size.y;
		}
		HideLerp.OriginalLocalPosition = place;
		HideLerp.HiddenLocalPosition = place + Vector3.down * Jellies.GuiManager.GuiCamera.GetFrustum().height;
		HideLerp.SetHidden(hidden, animated);
	}
}
