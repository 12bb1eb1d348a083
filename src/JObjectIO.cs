/*
 * Serializes a JObject as a version int, the blueprint type as an int, the grid position, the
 * toggle flag and, for moving objects, two movement bytes. Write always emits the current version,
 * 4. Read accepts versions 1 to 4, sets the fields first and then the blueprint, so the collider
 * is rebuilt at the loaded position.
 */
using UnityEngine;
using System.IO;

public static class JObjectIO {

	public static int version = 4;
	
	public static void Write(this JObject jObject, BinaryWriter writer) {

		writer.Write(version);
		writer.Write ((int)jObject.Blueprint.Type);
		writer.Write(jObject.GridPosition.X);
		writer.Write(jObject.GridPosition.Y);
		writer.Write(jObject.State.ToggleOn);

		if(jObject.Blueprint.Type ==  JObjectType.MovingObject) {
			writer.Write(jObject.MovingObjectState.Timeslot);
			writer.Write(jObject.MovingObjectState.MovementGridPosition);
		}
	}
	
	public static bool Read(this JObject jObject, BinaryReader reader) {
        int fileVersion = reader.ReadInt32();
		JObjectType jObjectType = (JObjectType)reader.ReadInt32();

		switch (fileVersion) {
		case 1:
			// Versions 1 and 2 stored positions as floats, and the cast truncates them, so 3.7
			// becomes 3. Version 1 has no toggle flag, so the toggle is read as off.
			int gridPositionX1 = (int)reader.ReadSingle();
			int gridPositionY1 = (int)reader.ReadSingle();
			var gridPosition1 = new Vector2i(gridPositionX1, gridPositionY1);
			jObject.SetGridPosition(gridPosition1);
			jObject.State.ToggleOn = false;
			break;
		case 2:
			int gridPositionX2 = (int)reader.ReadSingle();
			int gridPositionY2 = (int)reader.ReadSingle();
			var gridPosition2 = new Vector2i(gridPositionX2, gridPositionY2);
			jObject.SetGridPosition(gridPosition2);
			jObject.State.ToggleOn = reader.ReadBoolean();
			break;
		case 3:
			int gridPositionX3 = reader.ReadInt32();
			int gridPositionY3 = reader.ReadInt32();
			var gridPosition3 = new Vector2i(gridPositionX3, gridPositionY3);
			jObject.SetGridPosition(gridPosition3);
			jObject.State.ToggleOn = reader.ReadBoolean();
			break;
		case 4:
			int gridPositionX4 = reader.ReadInt32();
			int gridPositionY4 = reader.ReadInt32();
			var gridPosition4 = new Vector2i(gridPositionX4, gridPositionY4);
			jObject.SetGridPosition(gridPosition4);
			jObject.State.ToggleOn = reader.ReadBoolean();
			// Only version 4 carries movement bytes; older data leaves whatever MovingObjectState
			// the object already holds.
			if(jObjectType ==  JObjectType.MovingObject) {
				jObject.MovingObjectState.Timeslot = reader.ReadByte();
				jObject.MovingObjectState.MovementGridPosition = reader.ReadByte();
			}
			break;
		}

		// The blueprint comes after the position so the collider is built at the loaded position.
		// An unknown version reads no further fields, yet still gets a blueprint, is marked as
		// loaded and returns true.
		jObject.Blueprint = Jellies.JObjects.BlueprintForType(jObjectType);

		jObject.LoadedFromDisk = true;
		
		return true;
	}
}
