using UnityEngine;

/// <summary>
/// The album button of the game GUI (GUIManager.AlbumButton), shown in photo capture: a press opens
/// the photo album (GUIManager.OnOpenAlbum) to pick a photo to place.
/// </summary>
public class GameAlbumButton : MasterBehaviour
{
	Sphere sphere;
	ButtonGesture button;

	public override void Setup()
	{
		sphere = Sphere.BoundingSphereForGameObject(gameObject);
		button = new ButtonGesture(new TouchReceiver(TouchPriority.GUI, touch => gameObject.activeInHierarchy && touch.HitTest(sphere.Translate(transform.position), Jellies.GuiManager.Camera)));
	}

	public override void Tick()
	{
		if (button.PullReleased())
		{
			Jellies.GuiManager.OnOpenAlbum();
		}
	}
}
