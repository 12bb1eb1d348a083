using UnityEngine;

/// <summary>
/// A sphere kept relative to its object's position, so it can be moved with the object.
/// </summary>
public struct Sphere
{
	public Vector3 Center;
	public float Radius;

	public Sphere(Vector3 center, float radius)
	{
		Center = center;
		Radius = radius;
	}

	/// <summary>
	/// The sphere around the object's renderers, relative to the object's position.
	/// </summary>
	public static Sphere BoundingSphereForGameObject(GameObject gameObject)
	{
		Bounds bounds = gameObject.TotalBounds();
		return new Sphere(bounds.center - gameObject.transform.position, Mathf.Max(bounds.extents.x, bounds.extents.y));
	}

	public Sphere Translate(Vector3 position)
	{
		return new Sphere(Center + position, Radius);
	}

	/// <summary>
	/// Translated to the position and scaled by the factor.
	/// </summary>
	public Sphere TS(Vector3 position, float scale)
	{
		return new Sphere(Center * scale + position, Radius * scale);
	}
}
