using UnityEngine;

/// <summary>
/// The album button of the game GUI (GUIManager.AlbumButton), shown in photo capture: a press opens
/// the photo album (GUIManager.OnOpenAlbum) to pick a photo to place.
/// </summary>
public class GameAlbumButton : MasterBehaviour
{
	Sphere sphere;
	ButtonGesture button;

	/// <summary>
	/// It sits in the bottom right corner of the GUI camera's view, where the toolbar was, and is
	/// put away until photo capture shows it.
	/// </summary>
	public override void Setup()
	{
		Camera camera = Jellies.GuiManager.Camera;
		Bounds bounds = gameObject.TotalBounds();
		Vector3 corner = new Vector3(ScreenAlign.FrustumTopRight(camera).x - bounds.extents.x, ScreenAlign.FrustumBottomLeft(camera).y + bounds.extents.y, bounds.center.z);
		transform.position += corner - bounds.center;
		sphere = Sphere.BoundingSphereForGameObject(gameObject);
		button = new ButtonGesture(new TouchReceiver(TouchPriority.GUI, touch => gameObject.activeInHierarchy && touch.HitTest(sphere.Translate(transform.position), camera)));
		gameObject.SetActive(false);
	}

	public override void Tick()
	{
		if (button.PullReleased())
		{
			Jellies.GuiManager.OnOpenAlbum();
		}
	}
}
