using UnityEngine;

/// <summary>
/// Vector3 helpers: a Vector3 from a Vector2 and a z, one with y replaced, and the
/// component-wise product.
/// </summary>
public static class Vec3
{
	public static Vector3 New(Vector2 xy, float z = 0f)
	{
		return new Vector3(xy.x, xy.y, z);
	}

	public static Vector3 NewSetY(Vector3 vector, float y)
	{
		return new Vector3(vector.x, y, vector.z);
	}

	public static Vector3 UnitaryMul(Vector3 a, Vector3 b)
	{
		return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
	}
}
