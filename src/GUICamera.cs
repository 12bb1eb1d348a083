using UnityEngine;

/// <summary>
/// The camera that draws the GUI of the game scene (GUIManager.Camera): the inventory lays itself
/// out in its frustum; Jellies clears it to white when leaving the game.
/// </summary>
public class GUICamera : SingleMasterBehaviour<GUICamera>
{
	public Camera Camera
	{
		get { throw new System.NotImplementedException(); }
	}

	/// <summary>
	/// The rectangle the camera sees, in its world units.
	/// </summary>
	public Rect GetFrustum()
	{
		throw new System.NotImplementedException();
	}
}
