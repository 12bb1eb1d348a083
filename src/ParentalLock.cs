/// <summary>
/// The SDK's parental gate: true while it covers the screen, and the game ignores touches then.
/// </summary>
public static class ParentalLock
{
	public static bool visible;
}
