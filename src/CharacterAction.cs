/// <summary>
/// An action asked of a character (move, jump, swim, climb, drop) and the time of the touch that
/// asked it; the default value is no action. JCharacterController keeps the pending one only when
/// it outranks the new one: the action of a later touch outranks that of an earlier one.
/// </summary>
public struct CharacterAction
{
	public readonly CharacterActionType Type;
	readonly float time;

	public CharacterAction(CharacterActionType type, float time)
	{
		Type = type;
		this.time = time;
	}

	public bool IsHigherPriorityThan(CharacterAction other)
	{
		return time > other.time;
	}
}
