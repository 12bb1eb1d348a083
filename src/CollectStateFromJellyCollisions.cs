using UnityEngine;

/// <summary>
/// Reads the pass-through jellies around a character (JCharacterController): whether it is in
/// water, and whether it touches a magic jelly and where.
/// </summary>
public class CollectStateFromJellyCollisions : CollisionSystem.IColliderVisitor
{
	public bool IsInWater;
	public bool IsTouchingMagic;
	public Vector2 MagicJellyPosition;

	public void Reset(Rect bounds, bool touchingMagic, Vector2 magicJellyPosition)
	{
		throw new System.NotImplementedException();
	}

	public void Visit(ICollider collider)
	{
		throw new System.NotImplementedException();
	}
}
