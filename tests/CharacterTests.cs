using System;
using System.IO;
using UnityEngine;
using Xunit;

public class CharacterRecordTests
{
	static BinaryReader Reader(Action<BinaryWriter> write)
	{
		MemoryStream stream = new MemoryStream();
		BinaryWriter writer = new BinaryWriter(stream);
		write(writer);
		writer.Flush();
		stream.Position = 0;
		return new BinaryReader(stream);
	}

	[Fact]
	public void TheRecordOfEachVersionReadsBack()
	{
		JCharacter riding = new JCharacter { CharacterID = 2, Position = new Vector2(3.5f, -1f), HorizontalDirection = -1, CurrentRealm = 2 };
		riding.MovingPlatformState.IsOnMovingPlatform = true;
		riding.MovingPlatformState.MovingObjectPosition = new Vector2i(-4, 7);
		JCharacter standing = new JCharacter { CharacterID = 1, Position = new Vector2(1f, 2f) };

		// Versions 5 to 7 are what Write writes; the platform cell follows only its flag.
		BinaryReader reader = Reader(w => { riding.Write(w); standing.Write(w); });
		JCharacter read = JCharacterIO.ReadFromStream(reader, 7);
		Assert.Equal(new object[] { 2, new Vector2(3.5f, -1f), -1f, 2, true, new Vector2i(-4, 7) },
			new object[] { read.CharacterID, read.Position, read.HorizontalDirection, read.CurrentRealm, read.MovingPlatformState.IsOnMovingPlatform, read.MovingPlatformState.MovingObjectPosition });
		read = JCharacterIO.ReadFromStream(reader, 5);
		Assert.Equal(new object[] { 1, new Vector2(1f, 2f), 1f, World.OutdoorRealmId, false }, new object[] { read.CharacterID, read.Position, read.HorizontalDirection, read.CurrentRealm, read.MovingPlatformState.IsOnMovingPlatform });
		Assert.Equal(reader.BaseStream.Length, reader.BaseStream.Position);

		// Versions 2 to 4 end with the realm.
		reader = Reader(w => { w.Write(0); w.Write(1f); w.Write(2f); w.Write(-1f); w.Write(2); w.Write(99); });
		read = JCharacterIO.ReadFromStream(reader, 3);
		Assert.Equal(new object[] { 0, new Vector2(1f, 2f), -1f, 2 }, new object[] { read.CharacterID, read.Position, read.HorizontalDirection, read.CurrentRealm });
		Assert.Equal(99, reader.ReadInt32());

		// Version 1 has no id and no realm: it is read into the slot's character, outdoors.
		reader = Reader(w => { w.Write(4f); w.Write(5f); w.Write(1f); });
		Assert.Null(JCharacterIO.ReadFromStream(reader, 1));
		JCharacter slot = new JCharacter { CharacterID = 2, CurrentRealm = 2 };
		slot.Read(reader, 1);
		Assert.Equal(new object[] { 2, new Vector2(4f, 5f), 1f, World.OutdoorRealmId }, new object[] { slot.CharacterID, slot.Position, slot.HorizontalDirection, slot.CurrentRealm });
	}
}
