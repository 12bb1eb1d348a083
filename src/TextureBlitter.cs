using UnityEngine;

/// <summary>
/// Texture copies for the photo placement (VisualiseSearch): a point-sampled resize.
/// </summary>
public static class TextureBlitter
{
	/// <summary>
	/// Point-samples the source into the target's size and gives back the target: each target
	/// pixel takes the source pixel under its centre.
	/// </summary>
	public static Texture2D PointResize(Texture2D target, Texture2D source)
	{
		Color32[] from = source.GetPixels32();
		Color32[] to = new Color32[target.width * target.height];
		for (int y = 0; y < target.height; y++)
		{
			int sourceY = (int)((y + 0.5f) * source.height / target.height);
			for (int x = 0; x < target.width; x++)
			{
				int sourceX = (int)((x + 0.5f) * source.width / target.width);
				to[y * target.width + x] = from[sourceY * source.width + sourceX];
			}
		}
		target.SetPixels32(to);
		target.Apply();
		return target;
	}
}
