/*
 * Reads an image's pixel width and height from its header bytes, without decoding the image.
 * GetDimensions matches the leading bytes against the signature table, then hands the data and the
 * index of the last matched byte to a PNG or JPEG reader. Both readers walk fixed header fields
 * using 16- and 32-bit helpers that read the most significant byte first on a little-endian host.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public static class ImageHeader {

    /// <summary>
    /// The table is only enumerated and never looked up by key, so array reference equality does
    /// not matter.
    /// </summary>
    static Dictionary<byte[], Func<byte[], int, Vector2i>> imageFormatDecoders = 
            new Dictionary<byte[], Func<byte[], int, Vector2i>>() {
        { new byte[]{ 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, DecodePng },
        { new byte[]{ 0xff, 0xd8 }, DecodeJfif }
    };


    static Func<byte[], int> sm = x => x.Length;
    public static Vector2i GetDimensions(byte[] imageData) {
        // This is the longest signature length, 8 bytes, so at most 8 bytes are ever copied.
        var numbytes = imageFormatDecoders.Keys.OrderByDescending(sm).First().Length;
        var header = new byte[numbytes];
        for(int i=0; i<numbytes; ++i) {
            header[i] = imageData[i];
            // Signatures are tested after each byte is copied, so `i` is the index of the last
            // signature byte: 1 for JPEG, 7 for PNG.
            foreach(var keyval in imageFormatDecoders) {
                if(StartsWith(header, keyval.Key)) {
                    return keyval.Value(imageData, i);
                }
            }
        }

        // Zero is returned when neither signature matches.
        return Vector2i.zero;
    }

    static bool StartsWith(byte[] thisBytes, byte[] thatBytes) {
        for(int i=0; i<thatBytes.Length; ++i) {
            if(thisBytes[i] != thatBytes[i]) {
                return false;
            }
        }
        return true;
    }

    static short ReadLittleEndianInt16(byte[] imageData, int offset) {
        var bytes = new byte[sizeof(short)];
        for(int i=0; i<sizeof(short); ++i) {
            // The bytes are reversed before conversion.
            bytes[sizeof(short) - 1 - i] = imageData[offset + i];
        }
        return BitConverter.ToInt16(bytes, 0);
    }

    static int ReadLittleEndianInt32(byte[] imageData, int offset) {
        var bytes = new byte[sizeof(Int32)];
        for(int i=0; i<sizeof(Int32); ++i) {
            bytes[sizeof(Int32) - 1 - i] = imageData[offset + i];
        }
        return BitConverter.ToInt32(bytes, 0);
    }

    static Vector2i DecodePng(byte[] imageData, int offset) {
        // From 7, adding 9 lands on byte 16, where the PNG width follows the 8-byte signature,
        // chunk length and chunk type.
        offset += 9;
        int width = ReadLittleEndianInt32(imageData, offset);
        offset += 4;
        int height = ReadLittleEndianInt32(imageData, offset);
        offset += 4;
        return new Vector2i(width, height);
    }

    static Vector2i DecodeJfif(byte[] imageData, int offset) {
        // This moves from the second signature byte to the first segment marker.
        offset += 1;
        while (imageData[offset] == 0xff) {
            offset += 1;
            var marker = imageData[offset];
            offset += 1;
            var chunkLength = ReadLittleEndianInt16(imageData, offset);
            offset += 2;
            // For marker 0xC0, one precision byte is skipped, then height is read before width.
            if (marker == 0xc0) {
                offset += 1;
                var height = ReadLittleEndianInt16(imageData, offset);
                offset += 2;
                var width = ReadLittleEndianInt16(imageData, offset);
                offset += 2;
                return new Vector2i(width, height);
            } else if (chunkLength < 0) {
                // Lengths of 0x8000 or more read as negative; the ushort cast recovers them, e.g.
                // -28672 becomes 36864.
                var uchunkLength = (ushort)chunkLength;
                // The stored length counts its own 2 bytes, which have already been passed.
                offset += uchunkLength - 2;
            } else {
                offset += chunkLength - 2;
            }
        }
        return Vector2i.zero;
    }
}
