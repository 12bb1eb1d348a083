using UnityEngine;

/// <summary>
/// Vector2 helpers: the x and y of a Vector3, as Vec2.New(v) or v.New().
/// </summary>
public static class Vec2
{
	public static Vector2 New(this Vector3 vector)
	{
		return new Vector2(vector.x, vector.y);
	}
}
