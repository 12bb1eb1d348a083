using UnityEngine;

/// <summary>
/// A pooled copy of the jelly cell mesh for one set of neighbour links
/// (JellyMeshLibrary.GetMeshPoolByConnectionIndex): JellyMatrixMesh colours it, sets its render
/// type and gives it back with Return.
/// </summary>
public class JellyMeshHolder
{
	public Mesh Mesh;
	public JellyRenderType CurrentRenderType;

	readonly JellyMeshHolderPool pool;

	public JellyMeshHolder(JellyMeshHolderPool pool, Mesh mesh)
	{
		this.pool = pool;
		Mesh = mesh;
	}

	/// <summary>
	/// Gives the holder back to the pool it came from.
	/// </summary>
	public void Return()
	{
		pool.Push(this);
	}
}
