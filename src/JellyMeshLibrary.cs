using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The jelly cell meshes (MeshHub.JellyMeshLib): a mesh per set of neighbour links (0 to 255), as
/// pooled copies and as blend shapes, the full-quad mesh of a fully linked block, and the vertex
/// colour and pattern uv buffers of a compound type. Pools, shapes and buffers are made on first
/// use and kept.
/// </summary>
public class JellyMeshLibrary : ScriptableObject
{
	/// <summary>
	/// Indexed by the JellyConnection bits of the cell.
	/// </summary>
	public Mesh[] ConnectionMeshes;
	public Mesh FullQuadMesh;

	readonly Dictionary<int, JellyMeshHolderPool> pools = new Dictionary<int, JellyMeshHolderPool>();
	readonly Dictionary<int, BlendMeshInstance> blendMeshes = new Dictionary<int, BlendMeshInstance>();
	readonly Dictionary<long, JellyColorBuffer> colorBuffers = new Dictionary<long, JellyColorBuffer>();
	readonly Dictionary<long, Vector2[]> uvBuffers = new Dictionary<long, Vector2[]>();

	public JellyMeshHolderPool GetMeshPoolByConnectionIndex(int connectionIndex)
	{
		JellyMeshHolderPool pool;
		if (!pools.TryGetValue(connectionIndex, out pool))
		{
			pool = new JellyMeshHolderPool(ConnectionMeshes[connectionIndex]);
			pools.Add(connectionIndex, pool);
		}
		return pool;
	}

	/// <summary>
	/// The mesh's own vertices, normals and triangles.
	/// </summary>
	public BlendMeshInstance GetBlendMeshByConnectionIndex(int connectionIndex)
	{
		BlendMeshInstance blendMesh;
		if (!blendMeshes.TryGetValue(connectionIndex, out blendMesh))
		{
			Mesh mesh = ConnectionMeshes[connectionIndex];
			blendMesh = CreateInstance<BlendMeshInstance>();
			blendMesh.Vertices = mesh.vertices;
			blendMesh.Normals = mesh.normals;
			blendMesh.Triangles = mesh.triangles;
			blendMesh.OriginalMesh = mesh;
			blendMeshes.Add(connectionIndex, blendMesh);
		}
		return blendMesh;
	}

	/// <summary>
	/// A mesh of its own for each call: each caller writes its colours into it.
	/// </summary>
	public Mesh GetFullQuadMesh()
	{
		return Instantiate(FullQuadMesh);
	}

	/// <summary>
	/// One buffer per compound type and vertex count, shared by the meshes that ask for it.
	/// </summary>
	public JellyColorBuffer GetColorBuffer(CompoundType compoundType, int vertexCount)
	{
		long key = ((long)vertexCount << 32) | (uint)(int)compoundType;
		JellyColorBuffer colorBuffer;
		if (!colorBuffers.TryGetValue(key, out colorBuffer))
		{
			colorBuffer = new JellyColorBuffer(compoundType, vertexCount);
			colorBuffers.Add(key, colorBuffer);
		}
		return colorBuffer;
	}

	/// <summary>
	/// The second uv channel that lays out the pattern of a jelly of several types: every vertex
	/// tells the shader how many stripes of types to draw.
	/// </summary>
	public Vector2[] GetUvBuffer(int filledCount, int vertexCount)
	{
		long key = ((long)vertexCount << 32) | (uint)filledCount;
		Vector2[] uvBuffer;
		if (!uvBuffers.TryGetValue(key, out uvBuffer))
		{
			uvBuffer = new Vector2[vertexCount];
			for (int i = 0; i < vertexCount; i++)
			{
				uvBuffer[i] = new Vector2(filledCount, 0f);
			}
			uvBuffers.Add(key, uvBuffer);
		}
		return uvBuffer;
	}
}
