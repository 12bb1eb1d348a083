/*
 * Writes a JCharacter to a binary stream and rebuilds it for several save versions. Write emits
 * the version 5-7 layout: id, x, y, horizontal direction, realm, and a moving-platform flag,
 * followed by the platform's two integer coordinates only when that flag is true. ReadFromStream
 * builds a new character from that layout, while Read fills an existing character from a layout
 * with no id.
 */
using System.IO;
using UnityEngine;

public static class JCharacterIO {
    /// <summary>
    /// Field order and types here must match the readers exactly; reordering or changing the type
    /// of any value shifts every later read.
    /// </summary>
    public static void Write(this JCharacter character, BinaryWriter writer) {
        writer.Write(character.CharacterID);
        Vector2 pos = character.Position;
        writer.Write(pos.x);
        writer.Write(pos.y);
        writer.Write(character.HorizontalDirection);
        writer.Write(character.CurrentRealm);
        bool isOnMovingPlatform = character.MovingPlatformState.IsOnMovingPlatform;
        writer.Write(isOnMovingPlatform);
        if (isOnMovingPlatform) {
            Vector2i pos2 = character.MovingPlatformState.MovingObjectPosition;
            writer.Write(pos2.X);
            writer.Write(pos2.Y);
        }
    }

    /// <summary>
    /// Reads from the current stream position with no id field. Version 1 carries no realm and sets
    /// realm 1. Versions 2-7 log an error yet still read, and any other version leaves both the
    /// character and the stream untouched.
    /// </summary>
    public static void Read(this JCharacter character, BinaryReader reader, int version) {
        switch (version) {
            case 1: {
                    float x = reader.ReadSingle();
                    float y = reader.ReadSingle();
                    character.Position = new Vector2(x, y);
                    character.HorizontalDirection = reader.ReadSingle();
                    character.CurrentRealm = 1;
                }
                break;
            case 2:
            case 3:
            case 4: {
                    Debug.LogError("Cant read JCharacter version 2 or 3 using the Read function use ReadFromStream");
                    float x = reader.ReadSingle();
                    float y = reader.ReadSingle();
                    character.Position = new Vector2(x, y);
                    character.HorizontalDirection = reader.ReadSingle();
                    character.CurrentRealm = reader.ReadInt32();
                }
                break;
            // Unlike versions 2-4, these versions carry the moving-platform flag. The two
            // coordinates follow only when the flag is true, so a false flag ends the record after
            // one byte.
            case 5:
            case 6:
            case 7: {
                    Debug.LogError("Cant read JCharacter version 2 or 3 using the Read function use ReadFromStream");
                    float x = reader.ReadSingle();
                    float y = reader.ReadSingle();
                    character.Position = new Vector2(x, y);
                    character.HorizontalDirection = reader.ReadSingle();
                    character.CurrentRealm = reader.ReadInt32();
                    bool isOnMovingPlatform = reader.ReadBoolean();
                    character.MovingPlatformState.IsOnMovingPlatform = isOnMovingPlatform;
                    if (isOnMovingPlatform) {
                        int kindex = reader.ReadInt32();
                        int lindex = reader.ReadInt32();
                        character.MovingPlatformState.MovingObjectPosition = new Vector2i(kindex, lindex);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Returns null for version 1 and for any unrecognised version, so callers must check the
    /// result. Versions 2-4 leave the moving-platform state as the new instance sets it up.
    /// </summary>
    public static JCharacter ReadFromStream(BinaryReader reader, int version) {
        switch (version) {
            case 1:
                Debug.LogError("Cant read JCharacter version 1 useing the ReadFromStream function");
                break;
            case 2:
            case 3:
            case 4: {
                    var character = new JCharacter();
                    character.CharacterID = reader.ReadInt32();
                    float x = reader.ReadSingle();
                    float y = reader.ReadSingle();
                    character.Position = new Vector2(x, y);
                    character.HorizontalDirection = reader.ReadSingle();
                    character.CurrentRealm = reader.ReadInt32();
                    return character;
                }
            case 5:
            case 6:
            case 7: {
                    var character = new JCharacter();
                    character.CharacterID = reader.ReadInt32();
                    float x = reader.ReadSingle();
                    float y = reader.ReadSingle();
                    character.Position = new Vector2(x, y);
                    character.HorizontalDirection = reader.ReadSingle();
                    character.CurrentRealm = reader.ReadInt32();
                    bool isOnMovingPlatform = reader.ReadBoolean();
                    character.MovingPlatformState.IsOnMovingPlatform = isOnMovingPlatform;
                    if (isOnMovingPlatform) {
                        int kindex = reader.ReadInt32();
                        int lindex = reader.ReadInt32();
                        character.MovingPlatformState.MovingObjectPosition = new Vector2i(kindex, lindex);
                    }
                    return character;
                }
        }
        return null;
    }
}
