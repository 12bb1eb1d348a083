/// <summary>
/// Tutorial stages from None (0) through Final (7), in declaration order.
/// </summary>
public enum TutorialState
{
	None = 0,
	Initial,
	JellyAuto,
	Jelly,
	CharacterStart,
	CharacterPostInteract,
	PreFinal,
	Final
}
