/*
 * Writes world and inventory files by hand in each record version. Checks that the loader reads
 * every one and refuses both a newer version and a truncated file. Also checks that a saved world
 * round-trips. A last test checks how positions map to sections, including negative positions and
 * edges, and that a section's cells, jelly connections and objects survive a save and a reload.
 * The writers here must match the loader's layout field by field and in order. BinaryWriter writes
 * an int or a float as four bytes, a long as eight and a short as two.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class WorldFilesTests
{
	static void WriteFile(string path, Action<BinaryWriter> write)
	{
		// The world folder may not exist yet. Disposing the writer closes the file before the
		// loader opens it.
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		using (BinaryWriter writer = new BinaryWriter(File.Create(path)))
		{
			write(writer);
		}
	}

	/// <summary>An inventory of the version's layout: Red and a Bomb, and a pattern from version 4 on.</summary>
	static void WriteInventory(BinaryWriter writer, int version)
	{
		// Each list is a count followed by its entries.
		writer.Write(1);
		writer.Write((short)JellyType.Red);
		writer.Write(1);
		writer.Write((short)JObjectType.Bomb);
		if (version >= 4)
		{
			writer.Write(1);
			writer.Write((int)new CompoundType(JellyType.Red, JellyType.Grass));
		}
	}

	/// <summary>
	/// A world record of each version: camera at (3, 4), the second character at (5, 6) in the inside
	/// realm, which is also the current one from version 2 on, an inventory up to version 6, orders
	/// from version 3 and the medium zoom from version 6.
	/// </summary>
	static void WriteWorld(BinaryWriter writer, int version, long id)
	{
		// Order: version, id, play time and current realm id. Version 1 then adds two zero ints.
		writer.Write(version);
		writer.Write(id);
		writer.Write(12f);
		writer.Write(World.InsideRealmId);
		if (version == 1)
		{
			writer.Write(0);
			writer.Write(0);
		}
		// Three characters. From version 2 each starts with its index and ends with its realm id.
		// From version 5 a false flag follows.
		for (int i = 0; i < 3; i++)
		{
			if (version > 1)
			{
				writer.Write(i);
			}
			writer.Write(i == 1 ? 5f : 0f);
			writer.Write(i == 1 ? 6f : 0f);
			writer.Write(1f);
			if (version > 1)
			{
				writer.Write(World.InsideRealmId);
			}
			if (version >= 5)
			{
				writer.Write(false);
			}
		}
		// The inventory stays in its own file, which the test still writes at version 7.
		writer.Write(3f);
		writer.Write(4f);
		if (version < 7)
		{
			WriteInventory(writer, version);
		}
		if (version >= 3)
		{
			writer.Write(0);
		}
		if (version >= 6)
		{
			writer.Write((byte)ZoomLevelType.Medium);
		}
	}

	[Fact]
	public void WorldAndInventoryFilesOfEveryVersionLoad()
	{
		using (new Game())
		{
			for (int version = 1; version <= 7; version++)
			{
				// The world id equals the version, so each loaded world can be matched to the
				// layout it came from.
				WriteFile(Path.Combine(DataManager.WorldPath(version), "world.bytes"), writer => WriteWorld(writer, version, version));
				World world = DataManager.LoadWorld(version);
				Assert.Equal(version, world.Id);
				Assert.Equal(12f, world.PlayTime.Value);
				Assert.Equal(new Vector3(3f, 4f), world.SavedPosition);
				Assert.Equal(new Vector2(5f, 6f), world.CharacterManager.Characters[1].Position);
				// A version 1 record loads into the outdoor realm, for both the world and the
				// character. Later versions use the inside realm.
				int realm = version == 1 ? World.OutdoorRealmId : World.InsideRealmId;
				Assert.Equal(new[] { realm, realm }, new[] { world.CurrentRealm.Id, world.CharacterManager.Characters[1].CurrentRealm });
				// Records without a zoom byte load as Close.
				Assert.Equal(version >= 6 ? ZoomLevelType.Medium : ZoomLevelType.Close, world.SavedZoomLevelType);

				// The inventory file holds its version followed by that version's inventory
				// layout.
				WriteFile(Path.Combine(Application.persistentDataPath, "inventory.bytes"), writer => { writer.Write(version); WriteInventory(writer, version); });
				InventoryManager inventory = DataManager.LoadInventory();
				Assert.Equal(new[] { JellyType.Red }, inventory.JellyTypes);
				Assert.Equal(new[] { JObjectType.Bomb }, inventory.JObjectTypes);
				Assert.Equal(version >= 4, inventory.HasItem(new CompoundType(JellyType.Red, JellyType.Grass)));
			}
			// Version 8 is past the newest version the loader reads, so it returns null. The
			// version 9 file holds only a 7 and ends there, which also gives null.
			WriteFile(Path.Combine(DataManager.WorldPath(8), "world.bytes"), writer => WriteWorld(writer, 8, 8));
			Assert.Null(DataManager.LoadWorld(8));
			WriteFile(Path.Combine(DataManager.WorldPath(9), "world.bytes"), writer => writer.Write(7));
			Assert.Null(DataManager.LoadWorld(9));
		}
	}

	[Fact]
	public void TheWorldRecordRoundTrips()
	{
		using (new Game())
		{
			World world = World.CreateWorld(42);
			world.PlayTime.Value = 30f;
			world.SavedPosition = new Vector2(-7f, 2f);
			world.SavedZoomLevelType = ZoomLevelType.Medium;
			world.CurrentRealm = world.InsideRealm;
			world.CurrentRealmId = World.InsideRealmId;
			// Character 2's position is one of the fields checked after the read.
			world.CharacterManager.Characters[2].Position = new Vector2(1f, 9f);
			DataManager.SaveWorld(world);

			World read = DataManager.LoadWorld(42);
			// SavedPosition was assigned a Vector2 and is compared as a Vector3 with z 0.
			Assert.Equal(new object[] { 42L, 30f, new Vector3(-7f, 2f), ZoomLevelType.Medium, World.InsideRealmId, new Vector2(1f, 9f) },
				new object[] { read.Id, read.PlayTime.Value, read.SavedPosition, read.SavedZoomLevelType, read.CurrentRealm.Id, read.CharacterManager.Characters[2].Position });
		}
	}

	[Fact]
	public void SectionsAreFoundAtNegativePositionsAndEdgesAndKeepTheirJelliesAndObjects()
	{
		using (new Game())
		{
			GameState.PrepareNewWorld(0);
			GameTests.StartGame();
			SectionManager sections = Jellies.CurrentWorld.CurrentRealm.SectionManager;
			// Sections are 32 units on a side and are found by flooring. -0.5 and -0.01 go to
			// column and row -1. 31.99 stays in column 0, 32 starts column 1, -32 is the first x
			// of column -1, and -32.01 falls into column -2.
			Assert.Equal(new Vector2i(-1, -1), sections.SectionAtPosition(new Vector2(-0.5f, -0.01f)).ColumnRow);
			Assert.Equal(new Vector2i(0, 0), sections.SectionAtPosition(new Vector2(31.99f, 0f)).ColumnRow);
			Assert.Equal(new Vector2i(1, 0), sections.SectionAtPosition(new Vector2(32f, 0f)).ColumnRow);
			Assert.Equal(new Vector2i(-1, 0), sections.SectionAtPosition(new Vector2(-32f, 0f)).ColumnRow);
			Assert.Equal(new Vector2i(-2, 0), sections.SectionAtPosition(new Vector2(-32.01f, 0f)).ColumnRow);
			// (-32, 31.5) and (-0.01, 0) are opposite corners of section (-1, 0).
			Assert.Same(sections.SectionAtPosition(new Vector2(-32f, 31.5f)), sections.SectionAtPosition(new Vector2(-0.01f, 0f)));

			// Two red jellies in neighbouring cells and a rock at (-5.5, 3.2) all lie in section
			// (-1, 0), which (-1, 1) also falls in.
			Jellies.JellyManager.DropJellyAtPosition(new Jelly(new CompoundType(JellyType.Red)), new Vector2(-32f, 31f), JellyAnimationFlag.NONE, false);
			Jellies.JellyManager.DropJellyAtPosition(new Jelly(new CompoundType(JellyType.Red)), new Vector2(-31f, 31f), JellyAnimationFlag.NONE, false);
			Jellies.CurrentWorld.CurrentRealm.AddNewObjectAt(new Vector2(-5.5f, 3.2f), Jellies.JObjects.BlueprintForType(JObjectType.Rock));
			// Copied before the save, so the comparison after the reload uses the values from this
			// moment.
			long[] cells = (long[])sections.SectionAtPosition(new Vector2(-1f, 1f)).Matrix._data.Clone();
			Jellies.SaveData();

			GameState.PrepareLoadWorld(Jellies.CurrentWorld.Id);
			GameTests.StartGame();
			Section section = Jellies.CurrentWorld.CurrentRealm.SectionManager.SectionAtPosition(new Vector2(-1f, 1f));
			Assert.Equal(cells, section.Matrix._data);
			// The left jelly records its right neighbour as a connection.
			Assert.Equal((int)JellyConnection.Right, Jellies.JellyManager.JellyAtPosition(new Vector2(-32f, 31f)).Connections);
			JObject rock = section.Objects.Single();
			// The rock's grid position floors (-5.5, 3.2) to (-6, 3).
			Assert.Equal(new object[] { JObjectType.Rock, new Vector2i(-6, 3) }, new object[] { rock.Blueprint.Type, rock.GridPosition });
		}
	}
}
