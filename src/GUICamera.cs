using UnityEngine;

/// <summary>
/// The camera that draws the GUI of the game scene (GUIManager.Camera): the inventory lays itself
/// out in its frustum; Jellies clears it to white when leaving the game.
/// </summary>
public class GUICamera : SingleMasterBehaviour<GUICamera>
{
	Camera camera;

	public Camera Camera
	{
		get { return camera; }
	}

	public override void Init()
	{
		InitComponent(ref camera);
	}

	/// <summary>
	/// The rectangle the camera sees, in its world units.
	/// </summary>
	public Rect GetFrustum()
	{
		Vector2 bottomLeft = ScreenAlign.FrustumBottomLeft(camera);
		return new Rect(bottomLeft, ScreenAlign.FrustumTopRight(camera) - bottomLeft);
	}
}
