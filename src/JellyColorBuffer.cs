using UnityEngine;

/// <summary>
/// The vertex colours that carry a compound type's jelly types into the jelly shaders (JellyMatrixMesh
/// cells, the DrawItem pen): every vertex holds the four slots' types as its red, green, blue and
/// alpha bytes.
/// </summary>
public class JellyColorBuffer
{
	public Color32[] buffer;

	public JellyColorBuffer(CompoundType compoundType, int vertexCount)
	{
		Setup(compoundType, vertexCount);
	}

	/// <summary>
	/// Refills the buffer for another type or vertex count.
	/// </summary>
	public void Setup(CompoundType compoundType, int vertexCount)
	{
		if (buffer == null || buffer.Length != vertexCount)
		{
			buffer = new Color32[vertexCount];
		}
		Color32 color = new Color32((byte)compoundType[0], (byte)compoundType[1], (byte)compoundType[2], (byte)compoundType[3]);
		for (int i = 0; i < vertexCount; i++)
		{
			buffer[i] = color;
		}
	}
}
