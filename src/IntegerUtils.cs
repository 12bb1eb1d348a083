/// <summary>
/// Writes and reads a 32-bit value as four bytes of a buffer (BlockCodeDataContainer's checksum),
/// least significant byte first.
/// </summary>
public static class IntegerUtils
{
	public static void IntToBytes(uint value, byte[] buffer, int offset)
	{
		for (int i = 0; i < 4; i++)
		{
			buffer[offset + i] = (byte)(value >> (i * 8));
		}
	}

	public static uint BytesToInt(byte[] buffer, int offset)
	{
		uint value = 0;
		for (int i = 0; i < 4; i++)
		{
			value |= (uint)buffer[offset + i] << (i * 8);
		}
		return value;
	}
}
