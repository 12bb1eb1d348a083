/*
 * Wraps another IByteBufferSerializable so that its bytes are XOR-masked with a salt and preceded
 * by a version byte. The salt comes from a byte array, a UTF-8 string, or a texture whose colour
 * channels above 128 set bits. WriteBuffer writes the version, lets the inner serializer fill the
 * rest, then masks it. ReadBuffer checks the version, unmasks in place, then lets the inner
 * serializer read. Because XOR undoes itself, one Salt routine serves both directions.
 */
using System.Text;
using UnityEngine;

/// <summary>
/// A serializable that salts the data within the serialized buffer
/// </summary>
public class SaltWrapSerializable : IByteBufferSerializable {

    byte[] salt;
    IByteBufferSerializable containedDataSerializer;
    const byte VERSION = 1;
    const int sizeof_VERSION = 1;

    public SaltWrapSerializable(IByteBufferSerializable containedDataSerializer, Texture2D image)
    {
        Color32[] bitmap = image.GetPixels32();
        int size = bitmap.Length;

        // One bit per colour channel, three channels per pixel, packed eight to a byte; for
        // example, a 4x4 image gives 48 bits in 6 bytes.
        byte[] imageSalt = new byte[size * 3 / 8];

        int currentPosition = 0;
        // Rows are walked from the highest y down, and x runs left to right within each row.
        for (int y = image.height - 1; y >= 0; y--) {
            for (int x = 0; x < (int)image.width; x++) {
                if ((x == 0 && y == 0) || (y == image.height - 1 && x == 0) || (y == image.height - 1 && x == image.width)) {
                    continue;
                }
                Color32 color = bitmap[y * (int)image.width + x];

                SetImageSaltFromPixelColorAtPosition(ref imageSalt, color.r, currentPosition++);
                SetImageSaltFromPixelColorAtPosition(ref imageSalt, color.g, currentPosition++);
                SetImageSaltFromPixelColorAtPosition(ref imageSalt, color.b, currentPosition++);
            }
        }

        salt = imageSalt;
        this.containedDataSerializer = containedDataSerializer;

    }

    public SaltWrapSerializable(IByteBufferSerializable containedDataSerializer, string salt)
    {
        this.salt = UTF8Encoding.UTF8.GetBytes(salt);
        this.containedDataSerializer = containedDataSerializer;
    }

    public SaltWrapSerializable(IByteBufferSerializable containedDataSerializer, byte[] salt)
    {
        this.salt = salt;
        this.containedDataSerializer = containedDataSerializer;
    }

    void SetImageSaltFromPixelColorAtPosition(ref byte[] imageSalt, int pixelColor, int currentPosition)
    {
        if (pixelColor > 128) {
            int arrayIndex = currentPosition / 8;
            int localIndex = currentPosition % 8;
            // Sets bit localIndex of byte arrayIndex; for example, position 10 sets bit 2 of byte
            // 1 (value 4).
            imageSalt[arrayIndex] += (byte)(1 << localIndex);
        }
    }

    void Salt(byte[] data, int offset, int length)
    {
        for (int i = offset; i < offset + length; i++) {
            // The salt index starts at 1 for the first data byte: with offset 5, i=5 gives
            // (5-4)%len = 1, so salt[0] is used only after wrapping.
            byte currentSaltByte = salt[(i - (offset - 1)) % salt.Length];
            data[i] = (byte)(data[i] ^ currentSaltByte);
        }
    }

    /// <summary>
    /// write the data contained withing given buffer
    /// </summary>
    public bool WriteBuffer(byte[] buffer, int offset, int length)
    {
        buffer[offset] = VERSION;
        offset++;
        bool ret = containedDataSerializer.WriteBuffer(buffer, offset, length-1);
        // Masks only after a successful inner write, and only the bytes after the version byte.
        if (ret) Salt(buffer, offset, length-1);
        return ret;
    }

    /// <summary>
    /// read the contained data from given buffer
    /// </summary>
    public bool ReadBuffer(byte[] buffer, int offset, int length)
    {
        byte version = buffer[offset];
        offset++;

        bool ret = false;
        if (version == VERSION) {
            // The same XOR pass undoes the masking before the inner read, changing the caller's
            // buffer in place.
            Salt(buffer, offset, length-1);
            ret = containedDataSerializer.ReadBuffer(buffer, offset, length-1);
        } else {
            Debug.LogError("Unsupported salt version: " + version);
        }
        return ret;
    }

    /// <summary>
    /// Return the required buffer size for the contained data + version byte at the begining
    /// </summary>
    public int CalculateRequiredBufferSize()
    {
        return containedDataSerializer.CalculateRequiredBufferSize() + sizeof_VERSION;
    }
}
