using UnityEngine;

/// <summary>
/// A decoration that grows on top of a jelly cell (Jelly.GetValidTopGrowth): its mesh, drawn by
/// JellyMatrixMesh above the cell.
/// </summary>
[System.Serializable]
public class TopgrowthBlueprint
{
	public Mesh mesh;
}
