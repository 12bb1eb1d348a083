/// <summary>
/// The checksum of a block-code payload (BlockCodeDataContainer): a hash of a byte range.
/// </summary>
public static class HashCode
{
	public static uint ByteArrayToHash(byte[] buffer, int offset, int length)
	{
		throw new System.NotImplementedException();
	}
}
