using UnityEngine;

/// <summary>
/// One finger on the screen. The same instance follows the finger from its press to its release,
/// so the receiver that claimed it keeps it.
/// </summary>
public class TiTouch
{
	public readonly int FingerId;
	public Vector2 Position;
	public TiTouchState State;

	public TouchReceiver CurrentReceiver { get; set; }

	public TiTouch(int fingerId, Vector2 position)
	{
		FingerId = fingerId;
		Position = position;
		State = TiTouchState.Press;
	}

	public bool IsReleased()
	{
		return State == TiTouchState.Release;
	}

	public bool IsCanceled()
	{
		return State == TiTouchState.Cancel;
	}

	/// <summary>
	/// Whether the ray from the camera through the touch hits the collider; no camera means the
	/// main camera.
	/// </summary>
	public bool HitTest(Collider collider, Camera camera = null)
	{
		if (camera == null)
		{
			camera = Camera.main;
		}
		Vector3 near = camera.ScreenToWorldPoint(new Vector3(Position.x, Position.y, camera.nearClipPlane));
		Vector3 far = camera.ScreenToWorldPoint(new Vector3(Position.x, Position.y, camera.farClipPlane));
		RaycastHit hit;
		return collider.Raycast(new Ray(near, far - near), out hit, (far - near).magnitude);
	}

	/// <summary>
	/// Whether the touch, taken to the sphere's depth, falls within the sphere's circle on screen.
	/// </summary>
	public bool HitTest(Sphere sphere, Camera camera)
	{
		Vector3 point = camera.ScreenToWorldPoint(new Vector3(Position.x, Position.y, sphere.Center.z - camera.transform.position.z));
		return ((Vector2)(point - sphere.Center)).magnitude <= sphere.Radius;
	}

	/// <summary>
	/// Whether the touch, taken to the depth of the bounds' centre, falls within the bounds
	/// (InventoryList).
	/// </summary>
	public bool HitTest(Bounds bounds, Camera camera)
	{
		Vector3 point = camera.ScreenToWorldPoint(new Vector3(Position.x, Position.y, bounds.center.z - camera.transform.position.z));
		return bounds.Contains(new Vector3(point.x, point.y, bounds.center.z));
	}

	/// <summary>
	/// The touch in the world of the main camera, at the depth of the world's plane.
	/// </summary>
	public Vector2 PositionsAtDepth()
	{
		Camera camera = Camera.main;
		return camera.ScreenToWorldPoint(new Vector3(Position.x, Position.y, -camera.transform.position.z));
	}
}
