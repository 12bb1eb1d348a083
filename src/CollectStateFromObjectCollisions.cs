using UnityEngine;

/// <summary>
/// Reads the climbable objects around a character (JCharacterController): whether it is over one,
/// and the centre x of that object to snap the climb to.
/// </summary>
public class CollectStateFromObjectCollisions : CollisionSystem.IColliderVisitor
{
	public bool IsOverClimbable;
	public float XCenterClimbableObject;

	public void Reset()
	{
		throw new System.NotImplementedException();
	}

	public void Visit(ICollider collider)
	{
		throw new System.NotImplementedException();
	}
}
