/*
 * Holds world, grid and section sizing plus timing and limit settings, and derives HalfGridSize in
 * Setup.
 */
using UnityEngine;

[System.Serializable]
public class SettingsHub : SubComponent
{
    [HideInInspector]
    public float HalfGridSize;

    public Vector2 WorldSize = new Vector2(16 * 128, 256.0f);
    public float GridSize = 1.0f;
    public Vector2i SectionSize = new Vector2i(32, 32);
    public float SaveIntervalSeconds = 5.0f;
    public int MaxMovableJellyCount = 30;
    public float PushCameraLength = 0.075f;

    public override void Setup()
    {
        // HalfGridSize is computed only here, so a later change to GridSize leaves it stale until
        // Setup runs again.
        HalfGridSize = GridSize * 0.5f;
    }

	public Vector2 WorldSizeAsMultipleOfSectionSize()
	{
		Vector2 sizeMultipleOfSectionSize = WorldSize;
		// Rounds each axis up to a multiple of twice the section size; with SectionSize 32, a
		// height of 250 becomes 64 * ceil(3.9) = 256.
		sizeMultipleOfSectionSize.x = (2 * SectionSize.X) * Mathf.Ceil(WorldSize.x / (2 * SectionSize.X));
		sizeMultipleOfSectionSize.y = (2 * SectionSize.Y) * Mathf.Ceil(WorldSize.y / (2 * SectionSize.Y));
		return sizeMultipleOfSectionSize;
	}
}
