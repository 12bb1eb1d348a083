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
	/// Hidden, it sits its own height and half a unit higher.
	/// </summary>
	public override void Setup()
	{
		hideLerp.OriginalLocalPosition = transform.localPosition;
		hideLerp.HiddenLocalPosition = transform.localPosition + Vector3.up * (RecursiveAdditions.TotalBounds(gameObject, true).size.y + 0.5f);
		sphere = Sphere.BoundingSphereForGameObject(gameObject);
		button = new ButtonGesture(new TouchReceiver(TouchPriority.GUI, touch => gameObject.activeInHierarchy && touch.HitTest(sphere.Translate(transform.position), Jellies.GuiManager.Camera)));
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
