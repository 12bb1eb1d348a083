/// <summary>
/// Character ids numbered from zero, with NONE placed after the three characters.
/// </summary>
public enum JCharacterId
{
	JONZE = 0,
	LUX,
	XBIRD,
	NONE,
}
