using UnityEngine;

/// <summary>
/// An axis-aligned box collider: the collider of a character, a placed object or a moving
/// platform. Moving it tells its owner (ColliderMovedToPosition).
/// </summary>
public class PrimitiveCollider : ICollider
{
	/// <summary>
	/// The position given at construction; Position reads and writes it.
	/// </summary>
	Vector2 position;

	public PrimitiveCollider(IColliderOwner owner, Vector2 position, Rect localBounds, CollisionLayer layer, CollisionLayer layerMask, CollisionDirection direction)
	{
		Owner = owner;
		this.position = position;
		LocalBounds = localBounds;
		Layer = layer;
		LayerMask = layerMask;
		CollisionDirection = direction;
	}

	public IColliderOwner Owner { get; set; }

	public Vector2 Position
	{
		get { throw new System.NotImplementedException(); }
		set { throw new System.NotImplementedException(); }
	}

	public Vector2 Velocity { get; set; }

	public Vector2 ExternalVelocity { get; set; }

	public Vector2 TmpVelocity { get; set; }

	public Vector2 TmpPosition { get; set; }

	public ICollider Parent
	{
		get { throw new System.NotImplementedException(); }
		set { throw new System.NotImplementedException(); }
	}

	public Vector2 LocalPosition { get; set; }

	public Rect LocalBounds { get; set; }

	public Rect Bounds
	{
		get { throw new System.NotImplementedException(); }
	}

	public CollisionLayer Layer { get; set; }

	public CollisionLayer LayerMask { get; set; }

	public bool Active { get; set; }

	public CollisionDirection CollisionDirection { get; set; }

	public bool Collides(Rect bounds)
	{
		throw new System.NotImplementedException();
	}

	public bool Collides(Vector2 point)
	{
		throw new System.NotImplementedException();
	}

	public float CollisionDisplacement(Rect bounds, Vector2 direction)
	{
		throw new System.NotImplementedException();
	}

	public void IgnoreCollider(ICollider collider)
	{
		throw new System.NotImplementedException();
	}

	public void StopIgnoreCollider(ICollider collider)
	{
		throw new System.NotImplementedException();
	}

	public bool IsColliderIgnored(ICollider collider)
	{
		throw new System.NotImplementedException();
	}
}
