using UnityEngine;

/// <summary>
/// The saved state of one character (JCharacterManager holds three, JCharacterIO reads and writes
/// them): its id, position, facing, realm and the moving platform it stands on.
/// </summary>
[System.Serializable]
public class JCharacter
{
	public int CharacterID;
	public Vector2 Position;

	/// <summary>
	/// A HorizontalDirection value (-1, 0 or 1) kept as a float, as saved; a new character faces
	/// right (Back, 0, is only for a character on a climbable object).
	/// </summary>
	public float HorizontalDirection = (int)global::HorizontalDirection.Right;

	/// <summary>
	/// The id of the realm the character is in: a new character stands outdoors, and JCharacterIO
	/// gives old saves the outdoor realm too.
	/// </summary>
	public int CurrentRealm = World.OutdoorRealmId;

	/// <summary>
	/// A field, as callers set its members in place.
	/// </summary>
	public MovingPlatformState MovingPlatformState;
}
