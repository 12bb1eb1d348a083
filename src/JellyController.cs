using UnityEngine;

/// <summary>
/// One jelly cell as a collider owner: pooled (ObjectPool.AcquireJellyController), filled from a
/// cell's packed data and grid position, and handed to collision queries and jelly groups.
/// </summary>
public class JellyController : IColliderOwner, IReusable
{
	/// <summary>
	/// A copy of the cell's jelly, which the caller may change.
	/// </summary>
	public Jelly Jelly
	{
		get { throw new System.NotImplementedException(); }
	}

	/// <summary>
	/// The grid position of the cell.
	/// </summary>
	public Vector2 Position
	{
		get { throw new System.NotImplementedException(); }
	}

	public ICollider Collider
	{
		get { throw new System.NotImplementedException(); }
	}

	/// <summary>
	/// Fills the controller from a cell; every acquire overwrites what a reused one held.
	/// </summary>
	public void SetData(long jellyData, Vector2 position)
	{
		throw new System.NotImplementedException();
	}

	public void ColliderMovedToPosition(Vector2 position)
	{
		throw new System.NotImplementedException();
	}

	public void OnCollide(IColliderOwner owner, Vector2 direction)
	{
		throw new System.NotImplementedException();
	}

	public void PrepareForReuse()
	{
		throw new System.NotImplementedException();
	}
}
