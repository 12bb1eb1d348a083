using UnityEngine;

/// <summary>
/// The camera button of the game GUI (GUIManager.PhotoButton): a press enters photo capture, and
/// a press while photo capture frames the world takes the photo. It can be hidden.
/// </summary>
public class GamePhotoButton : MasterBehaviour
{
	public PhotoCaptureController PhotoCaptureController;

	HideLerp hideLerp;
	Sphere sphere;
	ButtonGesture button;

	public override void Init()
	{
		InitSubComponent(ref hideLerp);
	}

	/// <summary>
	/// It sits in the top right corner of the GUI camera's view, and hidden, above it.
	/// </summary>
	public override void Setup()
	{
		Camera camera = Jellies.GuiManager.Camera;
		Bounds bounds = gameObject.TotalBounds();
		Vector3 corner = new Vector3(ScreenAlign.FrustumTopRight(camera).x - bounds.extents.x, ScreenAlign.FrustumTopRight(camera).y - bounds.extents.y, bounds.center.z);
		transform.position += corner - bounds.center;
		hideLerp.OriginalLocalPosition = transform.localPosition;
		hideLerp.HiddenLocalPosition = transform.localPosition + Vector3.up * bounds.size.y;
		sphere = Sphere.BoundingSphereForGameObject(gameObject);
		button = new ButtonGesture(new TouchReceiver(TouchPriority.GUI, touch => touch.HitTest(sphere.Translate(transform.position), camera)));
	}

	public override void Tick()
	{
		if (button.PullReleased())
		{
			if (PhotoCaptureController.IsFraming)
			{
				PhotoCaptureController.TakePhoto();
			}
			else
			{
				Jellies.GuiManager.RequestGUIModeSwitch<JellyGUI.PhotoCaptureMode>();
			}
		}
	}

	/// <summary>
	/// Hides or shows it, sliding when animated.
	/// </summary>
	public void SetHidden(bool hide, bool animated)
	{
		hideLerp.SetHidden(hide, animated);
	}
}
