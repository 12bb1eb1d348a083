using UnityEngine;

/// <summary>
/// Texture copies for the photo placement (VisualiseSearch): a point-sampled resize.
/// </summary>
public static class TextureBlitter
{
	/// <summary>
	/// Point-samples the source into the target's size and gives back the texture to use.
	/// </summary>
	public static Texture2D PointResize(Texture2D target, Texture2D source)
	{
		throw new System.NotImplementedException();
	}
}
