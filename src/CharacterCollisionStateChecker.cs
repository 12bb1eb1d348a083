using UnityEngine;

/// <summary>
/// Checks what a character's probe rectangle hits (JCharacterController): anything other than the
/// character itself, a transport jelly (where and in which direction), an object, a bouncy object.
/// </summary>
public class CharacterCollisionStateChecker : CollisionSystem.IColliderVisitor
{
	public bool Hit;
	public bool HitTransport;

	/// <summary>
	/// The cell of the first transport jelly hit.
	/// </summary>
	public Vector2 TransportPosition;

	/// <summary>
	/// From the character's position (the middle of its feet) to the centre of that cell: more
	/// than 1.4 up is a cell above the head, more than 0.75 across a cell beside it.
	/// </summary>
	public Vector2 TransportDirection;

	/// <summary>
	/// Whether an object was hit.
	/// </summary>
	public bool HitObject;

	/// <summary>
	/// Whether an object with a bouncy side was hit.
	/// </summary>
	public bool HitBouncy;

	ICollider self;

	public void Reset(ICollider self)
	{
		this.self = self;
		Hit = false;
		HitTransport = false;
		HitObject = false;
		HitBouncy = false;
	}

	public void Visit(ICollider collider)
	{
		if (collider == self)
		{
			return;
		}
		Hit = true;

		var jellyController = collider.Owner as JellyController;
		if (jellyController != null)
		{
			if (!HitTransport && jellyController.Jelly.IsTransport())
			{
				HitTransport = true;
				TransportPosition = jellyController.Position;
				TransportDirection = jellyController.Position + Vector2.one * 0.5f - self.Position;
			}
			Jellies.ObjectPool.ReleaseJellyController(jellyController);
			return;
		}

		var jObject = collider.Owner as JObject;
		if (jObject != null)
		{
			HitObject = true;
			HitBouncy = HitBouncy || IsBouncy(jObject.Blueprint.TopBehaviour) || IsBouncy(jObject.Blueprint.BottomBehaviour)
				|| IsBouncy(jObject.Blueprint.LeftBehaviour) || IsBouncy(jObject.Blueprint.RightBehaviour);
		}
	}

	static bool IsBouncy(JellyBehaviour behaviour)
	{
		return behaviour == JellyBehaviour.Bouncy || behaviour == JellyBehaviour.SuperBouncy;
	}
}
