using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The sections of one realm (Realm.SectionManager): finds the section holding a world position,
/// loading it from its file or filling it with its defaults the first time, and saves the
/// sections changed since the last save. Loaded sections stay loaded.
/// </summary>
public class SectionManager
{
	const int FileVersion = 1;

	readonly World world;
	readonly Realm realm;
	readonly Dictionary<Vector2i, Section> sections = new Dictionary<Vector2i, Section>();

	public SectionManager(World world, Realm realm)
	{
		this.world = world;
		this.realm = realm;
	}

	public IEnumerable<Section> Sections
	{
		get { return sections.Values; }
	}

	/// <summary>
	/// The section that holds the position; never null. Section s_c_r covers x from c times the
	/// section width up to, not including, the next one, for negative c too.
	/// </summary>
	public Section SectionAtPosition(Vector2 position)
	{
		Vector2i size = Jellies.Settings.SectionSize;
		Vector2i columnRow = new Vector2i(Mathf.FloorToInt(position.x / size.X), Mathf.FloorToInt(position.y / size.Y));
		Section section;
		if (!sections.TryGetValue(columnRow, out section))
		{
			section = LoadSection(columnRow);
			sections.Add(columnRow, section);
		}
		return section;
	}

	public void SaveDirtySections()
	{
		foreach (Section section in sections.Values)
		{
			if (section.DiskDirty)
			{
				using (BinaryWriter writer = new BinaryWriter(File.Create(DataManager.SectionPath(world.Id, realm.Id, section.FileName))))
				{
					Write(section, writer);
				}
				section.DiskDirty = false;
			}
		}
	}

	/// <summary>
	/// A section never saved gets its defaults: outdoors, the ground's surface is the top of row
	/// -1, with solid jelly under it and nothing above; the inside realm is solid, and each door
	/// clears a room in it (DoorObject).
	/// </summary>
	Section LoadSection(Vector2i columnRow)
	{
		Section section = Jellies.ObjectPool.AcquireSection();
		string path = DataManager.SectionPath(world.Id, realm.Id, Section.FileNameForColumnRow(columnRow));
		if (File.Exists(path))
		{
			using (BinaryReader reader = new BinaryReader(File.OpenRead(path)))
			{
				Read(section, columnRow, reader);
			}
		}
		else
		{
			section.PopulateWithDefaults(realm, columnRow, !realm.outdoors || columnRow.Y < -1 ? SectionDefault.Full : columnRow.Y == -1 ? SectionDefault.Ground : SectionDefault.Empty);
		}
		return section;
	}

	/// <summary>
	/// The section file: its version, the cell count and the packed cells, then the object count
	/// and each object (JObjectIO).
	/// </summary>
	static void Write(Section section, BinaryWriter writer)
	{
		writer.Write(FileVersion);
		writer.Write(section.Matrix.Length);
		for (int i = 0; i < section.Matrix.Length; i++)
		{
			writer.Write(section.Matrix[i]);
		}
		writer.Write(section.Objects.Count);
		foreach (JObject jObject in section.Objects)
		{
			jObject.Write(writer);
		}
	}

	/// <summary>
	/// The cells go in before the section is placed, which builds its mesh from them; the objects
	/// after, as adding one needs the section's realm.
	/// </summary>
	void Read(Section section, Vector2i columnRow, BinaryReader reader)
	{
		reader.ReadInt32();
		int cellCount = reader.ReadInt32();
		for (int i = 0; i < cellCount; i++)
		{
			section.Matrix._data[i] = reader.ReadInt64();
		}
		section.Matrix.MarkDirty();
		section.Realm = realm;
		section.ColumnRow = columnRow;
		int objectCount = reader.ReadInt32();
		for (int i = 0; i < objectCount; i++)
		{
			JObject jObject = new JObject();
			jObject.Read(reader);
			section.AddObject(jObject, false, false, false, false, false);
		}
		section.DiskDirty = false;
	}
}
