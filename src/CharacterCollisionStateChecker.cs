using UnityEngine;

/// <summary>
/// Checks what a character's probe rectangle hits (JCharacterController): anything other than the
/// character itself, a transport jelly (where and in which direction), an object, a bouncy object.
/// </summary>
public class CharacterCollisionStateChecker : CollisionSystem.IColliderVisitor
{
	public bool Hit;
	public bool HitTransport;
	public Vector2 TransportPosition;
	public Vector2 TransportDirection;
	public bool HitObject;
	public bool HitBouncy;

	public void Reset(ICollider self)
	{
		throw new System.NotImplementedException();
	}

	public void Visit(ICollider collider)
	{
		throw new System.NotImplementedException();
	}
}
