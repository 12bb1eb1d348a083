/// <summary>
/// The checksum of a block-code payload (BlockCodeDataContainer): a hash of a byte range.
/// </summary>
public static class HashCode
{
	/// <summary>
	/// 32-bit FNV-1a: each byte is XORed in, then the hash is multiplied by the FNV prime.
	/// </summary>
	public static uint ByteArrayToHash(byte[] buffer, int offset, int length)
	{
		uint hash = 2166136261;
		for (int i = offset; i < offset + length; i++)
		{
			hash = (hash ^ buffer[i]) * 16777619;
		}
		return hash;
	}
}
