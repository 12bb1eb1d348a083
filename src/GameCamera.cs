using UnityEngine;

/// <summary>
/// The world camera of the game scene: pans, zooms and follows a character or a point; converts
/// between screen, world and GUI-camera positions for the input, tool and object code.
/// </summary>
public class GameCamera : SingleMasterBehaviour<GameCamera>
{
	/// <summary>
	/// How fast the zoom level moves toward TargetZoomLevel (Jellies changes it for a realm switch).
	/// </summary>
	public float zoomSpeed;

	public float TargetZoomLevel { get; set; }

	public Camera UnityCamera
	{
		get { throw new System.NotImplementedException(); }
	}

	/// <summary>
	/// The current zoom: world units per GUI unit.
	/// </summary>
	public float ZoomLevel
	{
		get { throw new System.NotImplementedException(); }
	}

	public Vector2 ScreenToWorld(Vector2 screenPosition)
	{
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// A screen distance in world units (used for pans).
	/// </summary>
	public Vector2 ScreenCordAsWorld(Vector2 screenPosition)
	{
		throw new System.NotImplementedException();
	}

	public Vector2 PositionToGuiCamera(Vector3 worldPosition)
	{
		throw new System.NotImplementedException();
	}

	public Vector2 PositionFromGuiCamera(Vector3 guiPosition)
	{
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// The world rectangle the camera sees.
	/// </summary>
	public Rect GetFrustum()
	{
		throw new System.NotImplementedException();
	}

	public Vector2 GetCurrentPosition()
	{
		throw new System.NotImplementedException();
	}

	public ZoomLevelType GetCurrentZoomLevelType()
	{
		throw new System.NotImplementedException();
	}

	public MasterBehaviour GetFollowedObject()
	{
		throw new System.NotImplementedException();
	}

	public void SetFollowedObject(MasterBehaviour followedObject, Vector2 offset)
	{
		throw new System.NotImplementedException();
	}

	public void SetFollowPosition(Vector3 position, Vector2 offset)
	{
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// Eases onto the followed object again after it jumped (a teleport, a realm switch).
	/// </summary>
	public void StartFollowAnimation()
	{
		throw new System.NotImplementedException();
	}

	public void StopFollowing()
	{
		throw new System.NotImplementedException();
	}

	public void StopPan()
	{
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// Moves the camera by a world distance; GuiScrollBall passes a smoothing time, the world pan
	/// none.
	/// </summary>
	public void PanByAmount(Vector2 amount, float smoothTime = 0f)
	{
		throw new System.NotImplementedException();
	}

	public void PanCameraTo(Vector2 position, float time)
	{
		throw new System.NotImplementedException();
	}

	public bool AllowsPan()
	{
		throw new System.NotImplementedException();
	}

	public bool IsMovingSignificantly()
	{
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// Whether a world point lies in the inner screen area where a dragged object does not push
	/// the camera.
	/// </summary>
	public bool IsWithinAutoPanAreaWithMargin(Vector2 worldPosition)
	{
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// Pushes the camera toward a world point dragged near the screen edge.
	/// </summary>
	public void PushFor(Vector2 worldPosition)
	{
		throw new System.NotImplementedException();
	}

	public void ChangeSkyQuadToRealm(Realm realm)
	{
		throw new System.NotImplementedException();
	}
}
