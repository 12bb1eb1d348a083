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
		return rect.Expand(new Vector2(distance, distance));
	}

	public static Rect Expand(this Rect rect, Vector2 distance)
	{
		return new Rect(rect.position - distance, rect.size + distance * 2f);
	}

	/// <summary>
	/// Scales the rectangle about its centre.
	/// </summary>
	public static Rect Scale(this Rect rect, float scale)
	{
		Vector2 size = rect.size * scale;
		return new Rect(rect.center - size / 2f, size);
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

	/// <summary>
	/// Whether the rectangles overlap; rectangles that only touch do not.
	/// </summary>
	public static bool HitTest(this Rect rect, Rect other)
	{
		return rect.xMin < other.xMax && other.xMin < rect.xMax && rect.yMin < other.yMax && other.yMin < rect.yMax;
	}

	/// <summary>
	/// Whether the point lies in the rectangle, its lower and left edges included.
	/// </summary>
	public static bool HitTest(this Rect rect, Vector2 point)
	{
		return rect.Contains(point);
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
		BoxCollider2D box = (BoxCollider2D)collider;
		return new Rect(box.offset - box.size / 2f, box.size);
	}
}
