using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An axis-aligned box collider: the collider of a character, a placed object, a jelly cell or a
/// moving platform. Moving it tells its owner (ColliderMovedToPosition); once parented to a
/// compound collider it moves with it.
/// </summary>
public class PrimitiveCollider : ICollider
{
	Vector2 position;
	ICollider parent;
	CollisionLayer layer;
	CollisionLayer layerMask;
	readonly List<ICollider> ignoredColliders = new List<ICollider>();

	/// <summary>
	/// The owner is not told of the first position.
	/// </summary>
	public PrimitiveCollider(IColliderOwner owner, Vector2 position, Rect localBounds, CollisionLayer layer, CollisionLayer layerMask, CollisionDirection direction)
	{
		Owner = owner;
		this.position = position;
		LocalBounds = localBounds;
		this.layer = layer;
		this.layerMask = layerMask;
		CollisionDirection = direction;
		Active = true;
	}

	public IColliderOwner Owner { get; set; }

	public Vector2 Position
	{
		get { return parent != null ? parent.Position + LocalPosition : position; }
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
	/// Parenting keeps the collider where it is, as an offset from the parent; unparenting leaves
	/// it at the position it had before.
	/// </summary>
	public ICollider Parent
	{
		get { return parent; }
		set
		{
			parent = value;
			if (parent != null)
			{
				LocalPosition = position - parent.Position;
			}
		}
	}

	public Vector2 LocalPosition { get; set; }

	public Rect LocalBounds { get; set; }

	public Rect Bounds
	{
		get { return LocalBounds.Translate(Position); }
	}

	/// <summary>
	/// A parented collider is on its parent's layers.
	/// </summary>
	public CollisionLayer Layer
	{
		get { return parent != null ? parent.Layer : layer; }
		set { layer = value; }
	}

	public CollisionLayer LayerMask
	{
		get { return parent != null ? parent.LayerMask : layerMask; }
		set { layerMask = value; }
	}

	public bool Active { get; set; }

	public CollisionDirection CollisionDirection { get; set; }

	public virtual bool Collides(Rect bounds)
	{
		return Bounds.HitTest(bounds);
	}

	public virtual bool Collides(Vector2 point)
	{
		return Bounds.HitTest(point);
	}

	/// <summary>
	/// How far the bounds, moving along the direction, must go back to leave this collider.
	/// </summary>
	public virtual float CollisionDisplacement(Rect bounds, Vector2 direction)
	{
		Rect own = Bounds;
		if (direction.x > 0f)
		{
			return bounds.xMax - own.xMin;
		}
		if (direction.x < 0f)
		{
			return own.xMax - bounds.xMin;
		}
		if (direction.y > 0f)
		{
			return bounds.yMax - own.yMin;
		}
		return own.yMax - bounds.yMin;
	}

	public void IgnoreCollider(ICollider collider)
	{
		if (!ignoredColliders.Contains(collider))
		{
			ignoredColliders.Add(collider);
		}
	}

	public void StopIgnoreCollider(ICollider collider)
	{
		ignoredColliders.Remove(collider);
	}

	public bool IsColliderIgnored(ICollider collider)
	{
		return ignoredColliders.Contains(collider);
	}
}
