using UnityEngine;

/// <summary>
/// One jelly cell as a collider owner: pooled (ObjectPool.AcquireJellyController), filled from a
/// cell's packed data and grid position, and handed to collision queries and jelly groups.
/// </summary>
public class JellyController : IColliderOwner, IReusable
{
	Jelly jelly;
	readonly PrimitiveCollider collider;

	public JellyController()
	{
		float gridSize = Jellies.Settings.GridSize;
		collider = new PrimitiveCollider(this, Vector2.zero, new Rect(0f, 0f, gridSize, gridSize), CollisionLayer.Jellies, default(CollisionLayer), CollisionDirection.All);
	}

	/// <summary>
	/// A copy of the cell's jelly, which the caller may change.
	/// </summary>
	public Jelly Jelly
	{
		get { return jelly; }
	}

	/// <summary>
	/// The grid position of the cell; the collider's, so it moves with a dragged group.
	/// </summary>
	public Vector2 Position
	{
		get { return collider.Position; }
	}

	public ICollider Collider
	{
		get { return collider; }
	}

	/// <summary>
	/// Fills the controller from a cell; every acquire overwrites what a reused one held. Jellies
	/// that characters pass through go on their own layer.
	/// </summary>
	public void SetData(long jellyData, Vector2 position)
	{
		jelly = new Jelly(jellyData);
		collider.Layer = jelly.IsPassthrough() ? CollisionLayer.JellyPassthrough : CollisionLayer.Jellies;
		collider.Position = position;
	}

	/// <summary>
	/// A jelly has no view to move.
	/// </summary>
	public void ColliderMovedToPosition(Vector2 position)
	{
	}

	public void OnCollide(IColliderOwner owner, Vector2 direction)
	{
	}

	/// <summary>
	/// Leaves any group collider it was part of.
	/// </summary>
	public void PrepareForReuse()
	{
		collider.Parent = null;
	}
}
