using System.IO;
using BlockCode;
using StbImageWriteSharp;
using UnityEngine;
using Xunit;

public class PhotoTests
{
	/// <summary>A payload of plain bytes, for the wrappers around it.</summary>
	class Bytes : IByteBufferSerializable
	{
		public byte[] Data;

		public bool WriteBuffer(byte[] buffer, int offset, int length)
		{
			Data.CopyTo(buffer, offset);
			return true;
		}

		public bool ReadBuffer(byte[] buffer, int offset, int length)
		{
			Data = new byte[length];
			System.Array.Copy(buffer, offset, Data, 0, length);
			return true;
		}

		public int CalculateRequiredBufferSize()
		{
			return Data.Length;
		}
	}

	static IByteBufferSerializable Wrapped(Bytes payload)
	{
		return new BlockCodeDataContainer(new SaltWrapSerializable(payload, Resources.Load<Texture2D>("Photo/SaltImage")));
	}

	[Fact]
	public void BytesGoThroughABlockCodePngAndBackAndAChangedByteFailsTheChecksum()
	{
		byte[] data = new byte[600];
		new System.Random(3).NextBytes(data);
		IByteBufferSerializable written = Wrapped(new Bytes { Data = data });
		byte[] buffer = new byte[written.CalculateRequiredBufferSize()];
		Assert.True(written.WriteBuffer(buffer, 0, buffer.Length));

		Color32[] encoded = new Color32[Encoder.CalculatedEncodedDataSize(buffer.Length)];
		Encoder.Encode(buffer, encoded);
		int width, height;
		Assert.True(Encoder.CalculateRequiredImageSize(encoded.Length, out width, out height, Encoder.BlockCodeImageWidth, Encoder.BlockCodeImageHeight));
		Color32[] pixels = new Color32[width * height];
		Encoder.CreateImageData(encoded, pixels, width, height);
		Texture2D image = new Texture2D(width, height);
		image.SetPixels32(pixels);
		byte[] png = image.EncodeToPNG();

		byte[] decoded = new byte[Encoder.GetTotalBlockDataSize()];
		int count = Decoder.DecodeImage(png, decoded);
		Assert.Equal(buffer.Length, count);
		Bytes read = new Bytes();
		Assert.True(Wrapped(read).ReadBuffer((byte[])decoded.Clone(), 0, count));
		Assert.Equal(data, read.Data);

		decoded[100] ^= 1;
		Assert.False(Wrapped(read).ReadBuffer(decoded, 0, count));
	}

	[Fact]
	public void ImageHeaderReadsTheSizeOfAPngAndAJpeg()
	{
		Assert.Equal(new Vector2i(534, 168), ImageHeader.GetDimensions(new Texture2D(534, 168).EncodeToPNG()));
		MemoryStream jpeg = new MemoryStream();
		new ImageWriter().WriteJpg(new byte[300 * 20 * 3], 300, 20, ColorComponents.RedGreenBlue, jpeg, 90);
		Assert.Equal(new Vector2i(300, 20), ImageHeader.GetDimensions(jpeg.ToArray()));
	}

	[Fact]
	public void TheContainerLeadsWithItsVersionAndEndsWithTheHashOfWhatPrecedes()
	{
		using (Game game = new Game())
		{
			BlockCodeDataContainer container = new BlockCodeDataContainer(new Bytes { Data = new byte[] { 7, 8, 9 } });
			byte[] buffer = new byte[container.CalculateRequiredBufferSize()];
			container.WriteBuffer(buffer, 0, buffer.Length);
			Assert.Equal(new byte[] { 3, 7, 8, 9 }, buffer[0..4]);
			Assert.Equal(HashCode.ByteArrayToHash(buffer, 0, 4), IntegerUtils.BytesToInt(buffer, 4));

			buffer[0] = 2;
			Assert.False(container.ReadBuffer(buffer, 0, buffer.Length));
			Assert.Contains("Unsupported version block code container version: 2", game.Log);
		}
	}

	[Fact]
	public void TheSaltTakesABitFromEachBrightChannelSkippingTwoCorners()
	{
		Texture2D image = new Texture2D(4, 4);
		Color32[] white = new Color32[16];
		System.Array.Fill(white, new Color32(255, 255, 255, 255));
		image.SetPixels32(white);
		SaltWrapSerializable salted = new SaltWrapSerializable(new Bytes { Data = new byte[6] }, image);
		byte[] buffer = new byte[salted.CalculateRequiredBufferSize()];
		salted.WriteBuffer(buffer, 0, buffer.Length);
		// 14 pixels give 42 bits; the key starts at its second byte.
		Assert.Equal(new byte[] { 1, 0xFF, 0xFF, 0xFF, 0xFF, 0x03, 0xFF }, buffer);
	}

	[Fact]
	public void TheCodeImageHoldsUpTo1142Bytes()
	{
		int width, height;
		Assert.True(Encoder.CalculateRequiredImageSize(Encoder.CalculatedEncodedDataSize(1142), out width, out height, Encoder.BlockCodeImageWidth, Encoder.BlockCodeImageHeight));
		Assert.False(Encoder.CalculateRequiredImageSize(Encoder.CalculatedEncodedDataSize(1143), out width, out height, Encoder.BlockCodeImageWidth, Encoder.BlockCodeImageHeight));
		Assert.Equal((534, 168), (width, height));
		Assert.True(Encoder.CalculateRequiredImageSize(Encoder.CalculatedEncodedDataSize(100), out width, out height));
		Assert.Equal((534, 6 * (3 + 2)), (width, height));
	}
}
