using UnityEngine;

/// <summary>
/// Grid helpers: the grid cell (its lower-left corner) that holds a world position.
/// </summary>
public static class GridUtils
{
	public static Vector2 PositionToGridPosition(Vector2 position)
	{
		float gridSize = Jellies.Settings.GridSize;
		return new Vector2(Mathf.Floor(position.x / gridSize) * gridSize, Mathf.Floor(position.y / gridSize) * gridSize);
	}
}
