using UnityEngine;

/// <summary>
/// The shape of one jelly cell for a set of neighbour links, prepared for blending
/// (JellyMeshLibrary.GetBlendMeshByConnectionIndex): vertices and normals of a common topology,
/// its triangles and the mesh it came from. JellyBlendMesh also keeps its current shape in one.
/// </summary>
public class BlendMeshInstance : ScriptableObject
{
	public Vector3[] Vertices { get; set; }
	public Vector3[] Normals { get; set; }
	public int[] Triangles;
	public Mesh OriginalMesh;
}
