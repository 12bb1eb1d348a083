/// <summary>
/// Milliseconds since 1970; never the same twice, since it names worlds.
/// </summary>
public static class Timestamp
{
	static long last;

	public static long Now()
	{
		long now = System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		last = now > last ? now : last + 1;
		return last;
	}
}
