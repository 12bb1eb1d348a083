using UnityEngine;

/// <summary>
/// The world's boundary collider (World): it collides with what lies outside its bounds, so
/// characters are kept inside the world.
/// </summary>
public class InvertedPrimitiveCollider : ICollider
{
	Vector2 position;

	public InvertedPrimitiveCollider(IColliderOwner owner, Vector2 position, Rect localBounds, CollisionLayer layer)
	{
		Owner = owner;
		this.position = position;
		LocalBounds = localBounds;
		Layer = layer;
		CollisionDirection = CollisionDirection.All;
		Active = true;
	}

	public IColliderOwner Owner { get; set; }

	public Vector2 Position
	{
		get { return position; }
		set
		{
			position = value;
			Owner.ColliderMovedToPosition(position);
		}
	}

	public Vector2 Velocity { get; set; }

	public Vector2 ExternalVelocity { get; set; }

	public Vector2 TmpVelocity { get; set; }

	public Vector2 TmpPosition { get; set; }

	/// <summary>
	/// The world boundary is never part of a compound collider.
	/// </summary>
	public ICollider Parent { get; set; }

	public Vector2 LocalPosition { get; set; }

	public Rect LocalBounds { get; set; }

	public Rect Bounds
	{
		get { return LocalBounds.Translate(position); }
	}

	public CollisionLayer Layer { get; set; }

	public CollisionLayer LayerMask { get; set; }

	public bool Active { get; set; }

	public CollisionDirection CollisionDirection { get; set; }

	/// <summary>
	/// True unless the bounds lie wholly inside.
	/// </summary>
	public bool Collides(Rect bounds)
	{
		Rect own = Bounds;
		return bounds.xMin < own.xMin || bounds.yMin < own.yMin || bounds.xMax > own.xMax || bounds.yMax > own.yMax;
	}

	public bool Collides(Vector2 point)
	{
		return !Bounds.Contains(point);
	}

	/// <summary>
	/// How far the bounds, moving along the direction, must go back to be inside again.
	/// </summary>
	public float CollisionDisplacement(Rect bounds, Vector2 direction)
	{
		Rect own = Bounds;
		if (direction.x > 0f)
		{
			return bounds.xMax - own.xMax;
		}
		if (direction.x < 0f)
		{
			return own.xMin - bounds.xMin;
		}
		if (direction.y > 0f)
		{
			return bounds.yMax - own.yMax;
		}
		return own.yMin - bounds.yMin;
	}

	public void IgnoreCollider(ICollider collider)
	{
	}

	public void StopIgnoreCollider(ICollider collider)
	{
	}

	public bool IsColliderIgnored(ICollider collider)
	{
		return false;
	}
}
