/*
 * Outlines a world rectangle with four debug lines at z 0. They last one frame, so callers redraw
 * each frame.
 */
using UnityEngine;

/// <summary>
/// Debug drawing of world rectangles (CollisionSystem.DebugDrawObjects, JellyMatrix.DebugDrawMatrix).
/// </summary>
public static class DebugDraw
{
	public static void Rect(Rect rect, Color color)
	{
		// The corners go counter-clockwise from the lower left.
		Debug.DrawLine(new Vector3(rect.xMin, rect.yMin), new Vector3(rect.xMax, rect.yMin), color);
		Debug.DrawLine(new Vector3(rect.xMax, rect.yMin), new Vector3(rect.xMax, rect.yMax), color);
		Debug.DrawLine(new Vector3(rect.xMax, rect.yMax), new Vector3(rect.xMin, rect.yMax), color);
		Debug.DrawLine(new Vector3(rect.xMin, rect.yMax), new Vector3(rect.xMin, rect.yMin), color);
	}
}
