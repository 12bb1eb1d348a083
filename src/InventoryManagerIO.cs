/*
 * Saves and loads an InventoryManager as binary through extension methods. Write emits the current
 * version number, then three sections each headed by an Int32 count: jelly types and object types
 * as Int16 values, then pattern jellies as Int32 values. Read takes the version from the stream
 * and picks the matching layout, so older saves still load.
 */
using System.IO;

public static class InventoryManagerIO
{
    // Version 2:   3.2 and earlier
    // Version 3:   3.3 - 4.0 so that it caters for future expansion
    // Version 4:   4.1, Added pattern jellies
    // Version 5:   4.5+ Hard Inventory cap
    // Version 6:   6.1+, added LRU
    // Version 7:   7.0 Added slot pinning and serialize inventory (I think we might actually have a load of invalid data in here. Didn't double check until now,
    //                    but this really doesn't make much difference. Slot pinning isn't serialized, so we're only effected by data duplication.
    private const int version = 7;

    public static void Write(this InventoryManager inventoryManager, BinaryWriter writer)
    {
        // This is always the current version, so these saves are read back by the case 7 branch.
        writer.Write(version);

        writer.Write(inventoryManager.JellyTypes.Count);
        // The byte cast keeps only the low 8 bits of the type, and the short cast makes each entry
        // exactly 2 bytes, matching ReadInt16 on load.
        foreach (var type in inventoryManager.JellyTypes)
            writer.Write((short) (byte) type); // casting byte to int when writing makes it use 4 bytes! http://stackoverflow.com/questions/27770529/c-sharp-how-could-binarywriter-write-int32-method-use-4-bytes-for-a-byte-va

        writer.Write(inventoryManager.JObjectTypes.Count);
        foreach (var type in inventoryManager.JObjectTypes)
            writer.Write((short) type);

        writer.Write(inventoryManager.PatternJellies.Count());
        // Patterns are written in the order AllVallues returns them, and Read re-adds them in that
        // order.
        foreach (var type in inventoryManager.PatternJellies.AllVallues())
            writer.Write((int) type.value);
    }

    public static void Read(this InventoryManager inventoryManager, BinaryReader reader)
    {
        int version = reader.ReadInt32();
        // The overload below expects the stream to be positioned just after the version.
        Read(inventoryManager, reader, version);
    }

    public static void Read(this InventoryManager inventoryManager, BinaryReader reader, int version)
    {
        // A version that is not listed reads nothing and leaves the inventory unchanged. Versions
        // 1 to 6 merge into the current contents, while version 7 replaces them.
        switch(version)
        {
            case 1:
            case 2:
            case 3:
            {
                // Layouts up to version 3 have no pattern section. Duplicate types are skipped, so
                // loading into a filled inventory does not double entries.
                var jellyCount = reader.ReadInt32();
                for (int i = 0; i < jellyCount; i++)
                {
                    short jellyTypeAsByte = reader.ReadInt16();
                    if (!inventoryManager.JellyTypes.Contains((JellyType) jellyTypeAsByte))
                        inventoryManager.JellyTypes.Add((JellyType) jellyTypeAsByte);
                }

                var objectCount = reader.ReadInt32();
                for (int i = 0; i < objectCount; i++)
                {
                    short type = reader.ReadInt16();
                    if (!inventoryManager.JObjectTypes.Contains((JObjectType) type))
                        inventoryManager.JObjectTypes.Add((JObjectType) type);
                }
                break;
            }
            case 4:
            case 5:
            case 6:
            {
                var jellyCount = reader.ReadInt32();
                for (int i = 0; i < jellyCount; i++)
                {
                    short jellyTypeAsByte = reader.ReadInt16();
                    if (!inventoryManager.JellyTypes.Contains((JellyType) jellyTypeAsByte))
                        inventoryManager.JellyTypes.Add((JellyType) jellyTypeAsByte);
                }

                var objectCount = reader.ReadInt32();
                for (int i = 0; i < objectCount; i++)
                {
                    short type = reader.ReadInt16();
                    if (!inventoryManager.JObjectTypes.Contains((JObjectType) type))
                        inventoryManager.JObjectTypes.Add((JObjectType) type);
                }

                var patternCount = reader.ReadInt32();
                for (int i = 0; i < patternCount; i++)
                {
                    CompoundType patternJelly = new CompoundType(reader.ReadInt32());
                    // Every pattern value is still read so the stream stays aligned, but entries
                    // beyond MAX_PATTERN_JELLIES are dropped, e.g. 20 distinct stored patterns
                    // load as the first 15.
                    if (inventoryManager.PatternJellies.Count() < InventoryManager.MAX_PATTERN_JELLIES)
                        inventoryManager.PatternJellies.Add((int) patternJelly, patternJelly);
                }
                break;
            }
            case 7:
            {
                // Jellies
                var jellyCount = reader.ReadInt32();
                // Each collection is cleared first and then filled with every stored entry, with
                // no duplicate check.
                inventoryManager.JellyTypes.Clear();
                for(int i = 0; i < jellyCount; i++)
                {
                    short jellyTypeAsByte = reader.ReadInt16();
                    inventoryManager.JellyTypes.Add((JellyType) jellyTypeAsByte);
                }

                // JObjects
                var objectCount = reader.ReadInt32();
                inventoryManager.JObjectTypes.Clear();
                for (int i = 0; i < objectCount; i++)
                {
                    short type = reader.ReadInt16();
                    inventoryManager.JObjectTypes.Add((JObjectType) type);
                }

                // Pattern
                var patternCount = reader.ReadInt32();
                inventoryManager.PatternJellies.Clear();
                for (int i = 0; i < patternCount; i++)
                {
                    CompoundType patternJelly = new CompoundType(reader.ReadInt32());
                    inventoryManager.PatternJellies.Add((int) patternJelly, patternJelly);
                }
                break;
            }
        }
    }
}
