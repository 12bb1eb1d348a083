/// <summary>
/// An action asked of a character (move, jump, swim, climb, drop) and when it was asked; the
/// default value is no action. JCharacterController keeps the pending one unless the new one
/// does not outrank it.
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
		throw new System.NotImplementedException();
	}
}
