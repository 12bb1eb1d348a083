/*
 * Wraps another serializer's bytes between a one-byte version header and a four-byte hash footer.
 * WriteBuffer writes the version, lets the inner serializer write after it, then hashes the header
 * and the contained data and stores the result right after them. ReadBuffer rejects a wrong
 * version or a mismatched hash before passing the middle bytes to the inner serializer.
 */
using UnityEngine;

// BlockCode data container with hash checksum
public class BlockCodeDataContainer : IByteBufferSerializable
{
    private const byte CURRENT_VERSION = 3;
    
    private const int HEADER_SIZE = 1;  // 8-bit version
    private const int FOOTER_SIZE = 4;  // 32-bit checksum
    /// <summary>
    /// Five bytes of overhead around the contained data.
    /// </summary>
    private const int CONTAINER_SIZE = HEADER_SIZE + FOOTER_SIZE;
    
    #region private members
    private byte version;
    private uint hash;
    private readonly IByteBufferSerializable containedDataSerializer;
    #endregion
    
    public BlockCodeDataContainer(IByteBufferSerializable containedDataSerializer)
    {
        this.version = CURRENT_VERSION;
        this.containedDataSerializer = containedDataSerializer;
    }
    
    public bool WriteBuffer(byte[] buffer, int offset, int length)
    {
        int readOffset = offset;
        
        // Write the header.
        buffer[readOffset++] = this.version;
        
        // The size is taken before writing and used to place the footer; with 10 contained bytes
        // at offset 0, the hash covers bytes 0 to 10 and is stored in bytes 11 to 14.
        var containedDataSize = this.containedDataSerializer.CalculateRequiredBufferSize();
        var result = this.containedDataSerializer.WriteBuffer(buffer, readOffset, length - CONTAINER_SIZE);

        if (result)
        {
            // Prepare and write the footer.
            var calculatedHash = HashCode.ByteArrayToHash(buffer, offset, containedDataSize + HEADER_SIZE);
            IntegerUtils.IntToBytes(calculatedHash, buffer, readOffset + containedDataSize);
        }

        return result;
    }
    
    public bool ReadBuffer(byte[] buffer, int offset, int length)
    {
        int readOffset = offset;
        
        this.version = buffer[readOffset++];
        
        if (this.version != CURRENT_VERSION)
        {
            Debug.Log("Unsupported version block code container version: " + this.version);
            return false;
        }
        
        // The hash covers everything except the last four bytes, so length must be the exact
        // container size; any trailing padding would shift the footer and fail the check.
        var calculatedHash = HashCode.ByteArrayToHash(buffer, offset, length - FOOTER_SIZE);
        var hash = IntegerUtils.BytesToInt(buffer, offset + length - FOOTER_SIZE);
        if (calculatedHash != hash)
        {
            Debug.Log(string.Format("Calculated hash {0:x8} differs from expected hash {1:x8}", calculatedHash, hash));
            return false;
        }
		
        // The inner serializer sees only the bytes between the header and the footer.
        return this.containedDataSerializer.ReadBuffer(buffer, readOffset, length - CONTAINER_SIZE);
    }
    
    public int CalculateRequiredBufferSize()
    {
        return CONTAINER_SIZE + this.containedDataSerializer.CalculateRequiredBufferSize();
    }
}
