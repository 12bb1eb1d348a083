using UnityEngine;

/// <summary>
/// Debug drawing of world rectangles (CollisionSystem.DebugDrawObjects, JellyMatrix.DebugDrawMatrix).
/// </summary>
public static class DebugDraw
{
	public static void Rect(Rect rect, Color color)
	{
		throw new System.NotImplementedException();
	}
}
