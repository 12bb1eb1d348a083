/*
 * Serializes a World to a binary stream with a leading version number, and reads back every format
 * from version 1 to 7. Write always emits the current layout. Read switches on the stored version
 * and follows that version's field order, rebuilding both realms, placing characters, restoring
 * the saved camera position and, in older formats, consuming inventory data. Fields that an older
 * version lacks keep their constructor defaults.
 */
using System.IO;
using UnityEngine;

public static class WorldIO
{
    /// <summary>
    /// Written as the header of every save; Read needs a matching case for each value this has
    /// held.
    /// </summary>
    private static int currentVersion = 7;

    /// <summary>
    /// Layout: int version, long timestamp, float play time, int current realm id, every character,
    /// camera x and y floats, order manager data, then the zoom byte; the version 7 branch of Read
    /// consumes the same order.
    /// </summary>
    public static void Write(this World world, BinaryWriter writer)
    {
        writer.Write(currentVersion);
        writer.Write(world.CreatedTimestamp);
        writer.Write(world.PlayTime.Value);
        writer.Write(world.CurrentRealmId);

        // No character count is written; Read loops over Characters.Length, so the array length
        // must match when the save is read back.
        for (var i = 0; i < world.CharacterManager.Characters.Length; i++)
            JCharacterIO.Write(world.CharacterManager.Characters[i], writer);

        // Uses the live camera position when a camera is attached, otherwise SavedPosition.
        var position = world.CameraPosition;
        writer.Write(position.x);
        writer.Write(position.y);
        world.OrderManager.Write(writer);

        // The zoom level is stored in one byte and read back with a byte cast.
        writer.Write((byte) world.GetCurrentZoomLevelType());
    }

    /// <summary>
    /// A version with no case, such as 0 or 8, consumes only the version int and leaves the world's
    /// fields unset.
    /// </summary>
    public static void Read(this World world, BinaryReader reader)
    {
        var version = reader.ReadInt32();
        if (version != currentVersion)
            Debug.Log("this world will be patched" + version + " -> " + currentVersion);

        switch (version)
        {
            case 1:
                world.CreatedTimestamp = reader.ReadInt64();
                world.PlayTime.Value = reader.ReadSingle();
                // Version 1 stores two ints here and one more after the realm setup; all three are
                // read and discarded, and the current realm is always outdoor.
                reader.ReadInt32();
                reader.ReadInt32();
                world.OutdoorRealm = new Realm(world, World.OutdoorRealmId, true);
                world.InsideRealm = new Realm(world, World.InsideRealmId);
                world.CurrentRealm = world.OutdoorRealm;
                world.CurrentRealmId = world.CurrentRealm.Id;

                reader.ReadInt32();

                for (var i = 0; i < world.CharacterManager.Characters.Length; i++)
                {
                    var character = world.CharacterManager.Characters[i];
                    // Version 1 reads characters in place, in array order, into the slots the
                    // constructor created.
                    JCharacterIO.Read(character, reader, version);
                }

                var cameraPosX = reader.ReadSingle();
                var cameraPosY = reader.ReadSingle();

                world.SavedPosition = new Vector2(cameraPosX, cameraPosY);

                // Inventory data is stored in versions 1 to 6; without a Jellies instance it is
                // read into a throwaway manager just to move the stream past it.
                if (Jellies.Instance != null)
                    InventoryManagerIO.Read(Jellies.InventoryManager, reader, version);
                else
                {
                    var inventory = new InventoryManager();
                    InventoryManagerIO.Read(inventory, reader, version);
                }
                break;
            case 2:
                world.CreatedTimestamp = reader.ReadInt64();
                world.PlayTime.Value = reader.ReadSingle();

                // Any stored id other than OutdoorRealmId selects the inside realm, so 2 or a
                // stray value such as 9 both give InsideRealm.
                var currentRealmId = reader.ReadInt32();

                world.OutdoorRealm = new Realm(world, World.OutdoorRealmId, true);
                world.InsideRealm = new Realm(world, World.InsideRealmId);
                world.CurrentRealm = currentRealmId == World.OutdoorRealmId
                    ? world.OutdoorRealm
                    : world.InsideRealm;
                world.CurrentRealmId = world.CurrentRealm.Id;


                for (var i = 0; i < world.CharacterManager.Characters.Length; i++)
                {
                    // Each character read replaces the slot at its own CharacterID; an
                    // out-of-range id is read but dropped, e.g. id 5 with five slots, and
                    // unmatched slots keep their constructor characters.
                    var character = JCharacterIO.ReadFromStream(reader, version);
                    if (character.CharacterID >= 0 &&
                        character.CharacterID < world.CharacterManager.Characters.Length)
                        world.CharacterManager.Characters[character.CharacterID] = character;
                }
                var cameraPosX2 = reader.ReadSingle();
                var cameraPosY2 = reader.ReadSingle();

                world.SavedPosition = new Vector2(cameraPosX2, cameraPosY2);


                if (Jellies.Instance != null)
                    InventoryManagerIO.Read(Jellies.InventoryManager, reader, version);
                else
                {
                    var inventory = new InventoryManager();
                    InventoryManagerIO.Read(inventory, reader, version);
                }
                // Version 2 stores no orders or zoom level, so OrderManager and SavedZoomLevelType
                // keep their defaults.
                break;


            // Versions 3 to 5 share one layout, which adds order manager data after the inventory.
            case 3:
            case 4:
            case 5:
                world.CreatedTimestamp = reader.ReadInt64();
                world.PlayTime.Value = reader.ReadSingle();

                var currentRealmId3 = reader.ReadInt32();

                world.OutdoorRealm = new Realm(world, World.OutdoorRealmId, true);
                world.InsideRealm = new Realm(world, World.InsideRealmId);
                world.CurrentRealm = currentRealmId3 == World.OutdoorRealmId
                    ? world.OutdoorRealm
                    : world.InsideRealm;
                world.CurrentRealmId = world.CurrentRealm.Id;

                for (var i = 0; i < world.CharacterManager.Characters.Length; i++)
                {
                    var character = JCharacterIO.ReadFromStream(reader, version);
                    if (character.CharacterID >= 0 &&
                        character.CharacterID < world.CharacterManager.Characters.Length)
                        world.CharacterManager.Characters[character.CharacterID] = character;
                }

                var cameraPosX3 = reader.ReadSingle();
                var cameraPosY3 = reader.ReadSingle();

                world.SavedPosition = new Vector2(cameraPosX3, cameraPosY3);


                if (Jellies.Instance != null)
                    InventoryManagerIO.Read(Jellies.InventoryManager, reader, version);
                else
                {
                    var inventory = new InventoryManager();
                    InventoryManagerIO.Read(inventory, reader, version);
                }

                world.OrderManager.Read(reader);
                break;


            case 6:
                world.CreatedTimestamp = reader.ReadInt64();
                world.PlayTime.Value = reader.ReadSingle();

                var currentRealmId6 = reader.ReadInt32();

                world.OutdoorRealm = new Realm(world, World.OutdoorRealmId, true);
                world.InsideRealm = new Realm(world, World.InsideRealmId);
                world.CurrentRealm = currentRealmId6 == World.OutdoorRealmId
                    ? world.OutdoorRealm
                    : world.InsideRealm;
                world.CurrentRealmId = world.CurrentRealm.Id;

                for (var i = 0; i < world.CharacterManager.Characters.Length; i++)
                {
                    var character = JCharacterIO.ReadFromStream(reader, version);
                    if (character.CharacterID >= 0 &&
                        character.CharacterID < world.CharacterManager.Characters.Length)
                        world.CharacterManager.Characters[character.CharacterID] = character;
                }

                var cameraPosX6 = reader.ReadSingle();
                var cameraPosY6 = reader.ReadSingle();

                world.SavedPosition = new Vector2(cameraPosX6, cameraPosY6);


                if (Jellies.Instance != null)
                    InventoryManagerIO.Read(Jellies.InventoryManager, reader, version);
                else
                {
                    var inventory = new InventoryManager();
                    InventoryManagerIO.Read(inventory, reader, version);
                }

                world.OrderManager.Read(reader);
                // Version 6 adds the zoom level byte at the end.
                world.SavedZoomLevelType = (ZoomLevelType) reader.ReadByte();
                break;

            // Version 7 drops the inventory block, matching what Write emits.
            case 7:
                world.CreatedTimestamp = reader.ReadInt64();
                world.PlayTime.Value = reader.ReadSingle();

                var currentRealmId7 = reader.ReadInt32();

                world.OutdoorRealm = new Realm(world, World.OutdoorRealmId, true);
                world.InsideRealm = new Realm(world, World.InsideRealmId);
                world.CurrentRealm = currentRealmId7 == World.OutdoorRealmId
                    ? world.OutdoorRealm
                    : world.InsideRealm;
                world.CurrentRealmId = world.CurrentRealm.Id;

                for (var i = 0; i < world.CharacterManager.Characters.Length; i++)
                {
                    var character = JCharacterIO.ReadFromStream(reader, version);
                    if (character.CharacterID >= 0 &&
                        character.CharacterID < world.CharacterManager.Characters.Length)
                        world.CharacterManager.Characters[character.CharacterID] = character;
                }

                var cameraPosX7 = reader.ReadSingle();
                var cameraPosY7 = reader.ReadSingle();

                world.SavedPosition = new Vector2(cameraPosX7, cameraPosY7);

                world.OrderManager.Read(reader);
                world.SavedZoomLevelType = (ZoomLevelType) reader.ReadByte();
                break;
        }
    }
}
