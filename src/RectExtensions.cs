using UnityEngine;

/// <summary>
/// Rect helpers for the collision and layout code: move, grow, scale, join and hit-test
/// rectangles, and make them from Bounds and 2D colliders.
/// </summary>
public static class RectExtensions
{
	public static Rect Translate(this Rect rect, Vector2 offset)
	{
		return new Rect(rect.position + offset, rect.size);
	}

	/// <summary>
	/// Grows the rectangle by the distance on each side (shrinks it for a negative one).
	/// </summary>
	public static Rect Expand(this Rect rect, float distance)
	{
		throw new System.NotImplementedException();
	}

	public static Rect Expand(this Rect rect, Vector2 distance)
	{
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// Scales the rectangle about its centre.
	/// </summary>
	public static Rect Scale(this Rect rect, float scale)
	{
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// The smallest rectangle holding both.
	/// </summary>
	public static Rect Encapsulate(this Rect rect, Rect other)
	{
		float xMin = Mathf.Min(rect.xMin, other.xMin);
		float yMin = Mathf.Min(rect.yMin, other.yMin);
		return new Rect(xMin, yMin, Mathf.Max(rect.xMax, other.xMax) - xMin, Mathf.Max(rect.yMax, other.yMax) - yMin);
	}

	public static bool HitTest(this Rect rect, Rect other)
	{
		throw new System.NotImplementedException();
	}

	public static bool HitTest(this Rect rect, Vector2 point)
	{
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// The x and y extent of the bounds.
	/// </summary>
	public static Rect RectFromBounds(this Bounds bounds)
	{
		return new Rect(bounds.min.x, bounds.min.y, bounds.size.x, bounds.size.y);
	}

	/// <summary>
	/// The collider's rectangle relative to its object's transform.
	/// </summary>
	public static Rect BoundsFromCollider(Collider2D collider)
	{
		throw new System.NotImplementedException();
	}
}
