using UnityEngine;

/// <summary>
/// The jelly cell meshes (MeshHub.JellyMeshLib): a mesh per set of neighbour links (0 to 255), as
/// pooled copies and as blend shapes, the full-quad mesh of a fully linked block, and the vertex
/// colour and pattern uv buffers of a compound type.
/// </summary>
public class JellyMeshLibrary : ScriptableObject
{
	public JellyMeshHolderPool GetMeshPoolByConnectionIndex(int connectionIndex)
	{
		throw new System.NotImplementedException();
	}

	public BlendMeshInstance GetBlendMeshByConnectionIndex(int connectionIndex)
	{
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// A mesh of its own for each call: each caller writes its colours into it.
	/// </summary>
	public Mesh GetFullQuadMesh()
	{
		throw new System.NotImplementedException();
	}

	public JellyColorBuffer GetColorBuffer(CompoundType compoundType, int vertexCount)
	{
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// The second uv channel that lays out the pattern of a jelly of several types.
	/// </summary>
	public Vector2[] GetUvBuffer(int filledCount, int vertexCount)
	{
		throw new System.NotImplementedException();
	}
}
