using System.Collections.Generic;
using System.IO;

/// <summary>
/// A square area of the world as a photo's block code carries it (PhotoPlacement.StateContext
/// .CompactAreaData): AreaWidth by AreaWidth cells, row by row from the lower-left cell, and the
/// objects whose grid position lies in it, placed relative to that cell.
/// Layout: the width as a byte; each cell as two bytes, the four jelly types of its compound type
/// as four bits each, first type lowest; the object count as a byte; each object as JObjectIO
/// writes it.
/// </summary>
public class CompactEncodedAreaData : IByteBufferSerializable
{
	public int AreaWidth;
	public CompoundType[] Cells;
	public List<JObject> Objects = new List<JObject>();

	public bool WriteBuffer(byte[] buffer, int offset, int length)
	{
		using (BinaryWriter writer = new BinaryWriter(new MemoryStream(buffer, offset, length)))
		{
			writer.Write((byte)AreaWidth);
			foreach (CompoundType cell in Cells)
			{
				int packed = 0;
				for (int i = 0; i < cell.Count; i++)
				{
					packed |= ((int)cell[i] & 15) << (i * 4);
				}
				writer.Write((ushort)packed);
			}
			writer.Write((byte)Objects.Count);
			foreach (JObject jObject in Objects)
			{
				jObject.Write(writer);
			}
		}
		return true;
	}

	public bool ReadBuffer(byte[] buffer, int offset, int length)
	{
		using (BinaryReader reader = new BinaryReader(new MemoryStream(buffer, offset, length)))
		{
			AreaWidth = reader.ReadByte();
			Cells = new CompoundType[AreaWidth * AreaWidth];
			for (int c = 0; c < Cells.Length; c++)
			{
				int packed = reader.ReadUInt16();
				for (int i = 0; i < Cells[c].Count; i++)
				{
					Cells[c][i] = (JellyType)((packed >> (i * 4)) & 15);
				}
			}
			Objects.Clear();
			for (int count = reader.ReadByte(); count > 0; count--)
			{
				JObject jObject = new JObject();
				jObject.Read(reader);
				Objects.Add(jObject);
			}
		}
		return true;
	}

	public int CalculateRequiredBufferSize()
	{
		MemoryStream objects = new MemoryStream();
		using (BinaryWriter writer = new BinaryWriter(objects))
		{
			foreach (JObject jObject in Objects)
			{
				jObject.Write(writer);
			}
		}
		return 1 + 2 * Cells.Length + 1 + objects.ToArray().Length;
	}
}
