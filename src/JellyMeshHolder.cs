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

	/// <summary>
	/// Gives the holder back to the pool it came from.
	/// </summary>
	public void Return()
	{
		throw new System.NotImplementedException();
	}
}
