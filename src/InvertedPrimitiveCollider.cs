using UnityEngine;

/// <summary>
/// The world's boundary collider (World): it collides with what lies outside its bounds, so
/// characters are kept inside the world.
/// </summary>
public class InvertedPrimitiveCollider : PrimitiveCollider
{
	public InvertedPrimitiveCollider(IColliderOwner owner, Vector2 position, Rect localBounds, CollisionLayer layer)
		: base(owner, position, localBounds, layer, 0, CollisionDirection.All)
	{
	}

	/// <summary>
	/// True unless the bounds lie wholly inside.
	/// </summary>
	public override bool Collides(Rect bounds)
	{
		Rect own = Bounds;
		return bounds.xMin < own.xMin || bounds.yMin < own.yMin || bounds.xMax > own.xMax || bounds.yMax > own.yMax;
	}

	public override bool Collides(Vector2 point)
	{
		return !Bounds.Contains(point);
	}

	/// <summary>
	/// How far the bounds, moving along the direction, must go back to be inside again.
	/// </summary>
	public override float CollisionDisplacement(Rect bounds, Vector2 direction)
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
}
