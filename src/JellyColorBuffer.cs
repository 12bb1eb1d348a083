using UnityEngine;

/// <summary>
/// The vertex colours that carry a compound type's jelly types into the jelly shaders (JellyMatrixMesh
/// cells, the DrawItem pen).
/// </summary>
public class JellyColorBuffer
{
	public Color32[] buffer;

	public JellyColorBuffer(CompoundType compoundType, int vertexCount)
	{
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// Refills the buffer for another type or vertex count.
	/// </summary>
	public void Setup(CompoundType compoundType, int vertexCount)
	{
		throw new System.NotImplementedException();
	}
}
