/// <summary>
/// Whether a character stands on a moving platform, and the grid cell of the platform's object
/// (JCharacter.MovingPlatformState, saved by JCharacterIO).
/// </summary>
[System.Serializable]
public struct MovingPlatformState
{
	public bool IsOnMovingPlatform;
	public Vector2i MovingObjectPosition;
}
