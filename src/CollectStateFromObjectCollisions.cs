using UnityEngine;

/// <summary>
/// Reads the climbable objects around a character (JCharacterController): whether it is over one,
/// and the centre x of that object to snap the climb to.
/// </summary>
public class CollectStateFromObjectCollisions : CollisionSystem.IColliderVisitor
{
	public bool IsOverClimbable;

	/// <summary>
	/// The centre x of the first climbable object visited.
	/// </summary>
	public float XCenterClimbableObject;

	public void Reset()
	{
		IsOverClimbable = false;
		XCenterClimbableObject = 0;
	}

	public void Visit(ICollider collider)
	{
		var jellyController = collider.Owner as JellyController;
		if (jellyController != null)
		{
			Jellies.ObjectPool.ReleaseJellyController(jellyController);
			return;
		}
		if (!IsOverClimbable)
		{
			IsOverClimbable = true;
			XCenterClimbableObject = collider.Bounds.center.x;
		}
	}
}
