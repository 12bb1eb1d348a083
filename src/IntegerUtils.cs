/// <summary>
/// Writes and reads a 32-bit value as four bytes of a buffer (BlockCodeDataContainer's checksum).
/// </summary>
public static class IntegerUtils
{
	public static void IntToBytes(uint value, byte[] buffer, int offset)
	{
		throw new System.NotImplementedException();
	}

	public static uint BytesToInt(byte[] buffer, int offset)
	{
		throw new System.NotImplementedException();
	}
}
