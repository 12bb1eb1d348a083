using UnityEngine;

/// <summary>
/// The value of one grid cell: its compound type (up to four colours) and its links to the eight
/// neighbours, packed into a long for the section matrices; merges with another jelly and answers
/// the per-type questions (behaviour, render type, top growth) of the jelly code.
/// </summary>
public class Jelly
{
	/// <summary>
	/// The compound type takes the low 32 bits of the packed long and the links the 8 bits above
	/// them, so an empty cell (no type, no links) packs to 0.
	/// </summary>
	const int ConnectionShift = 32;

	static readonly JellyConnection[] allConnections =
	{
		JellyConnection.Left, JellyConnection.UpLeft, JellyConnection.Up, JellyConnection.UpRight,
		JellyConnection.Right, JellyConnection.DownRight, JellyConnection.Down, JellyConnection.DownLeft
	};

	static readonly JellyConnection[] allAxisConnections =
	{
		JellyConnection.Left, JellyConnection.Up, JellyConnection.Right, JellyConnection.Down
	};

	/// <summary>
	/// The eight neighbour directions, going round: Left, UpLeft, Up, UpRight, Right, DownRight,
	/// Down, DownLeft (JellyManager.UpdateConnections indexes neighbours on that order).
	/// </summary>
	public static JellyConnection[] AllConnections
	{
		get { return allConnections; }
	}

	/// <summary>
	/// The four side directions.
	/// </summary>
	public static JellyConnection[] AllAxisConnections
	{
		get { return allAxisConnections; }
	}

	/// <summary>
	/// A field, as JellyManager passes it by ref to SetBaseType.
	/// </summary>
	public CompoundType CompoundType;

	public Jelly(long data)
	{
		CompoundType = CompoundTypeFromInt64(data);
		Connections = ConnectionFromInt64(data);
	}

	public Jelly(CompoundType compoundType, int connections = 0)
	{
		CompoundType = compoundType;
		Connections = connections;
	}

	/// <summary>
	/// The JellyConnection bits (0 to 255) of the links to the neighbours.
	/// </summary>
	public int Connections { get; set; }

	public long DataAsInt64()
	{
		return DataFromConnectionAndType((JellyConnection)Connections, CompoundType);
	}

	/// <summary>
	/// The type this jelly would have after merging the other into it: its own types, then those
	/// of the other that it lacks, while there are free slots.
	/// </summary>
	public CompoundType TypeAfterMergeWithJelly(Jelly other)
	{
		CompoundType merged = CompoundType;
		int filled = merged.FilledCount;
		foreach (JellyType type in other.CompoundType)
		{
			if (type != JellyType.None && filled < merged.Count && merged.IndexOf(type) < 0)
			{
				merged[filled++] = type;
			}
		}
		return merged;
	}

	public void MergeWithJelly(Jelly other)
	{
		CompoundType = TypeAfterMergeWithJelly(other);
	}

	/// <summary>
	/// Turns the compound type into the given jelly type, the result of a merge recipe.
	/// </summary>
	public void SetBaseType(ref CompoundType compoundType, JellyType type)
	{
		compoundType = new CompoundType(type);
	}

	/// <summary>
	/// Whether the other jelly (possibly null) is the same kind of jelly.
	/// </summary>
	public bool SameAsJelly(Jelly other)
	{
		return other != null && other.CompoundType == CompoundType;
	}

	public bool IsTransport()
	{
		return GetFirstBehaviour(CompoundType) == JellyBehaviour.Transport;
	}

	/// <summary>
	/// Whether characters pass through the jelly (water and the like).
	/// </summary>
	public bool IsPassthrough()
	{
		return GetFirstBehaviour(CompoundType) == JellyBehaviour.Water;
	}

	public Color DebugColor()
	{
		return CompoundType[0].DebugColor();
	}

	public override string ToString()
	{
		return Connections + ":" + (int)CompoundType;
	}

	/// <summary>
	/// The world rectangle of the cell at a grid position.
	/// </summary>
	public static Rect BoundsAtPosition(Vector2 gridPosition)
	{
		float gridSize = Jellies.Settings.GridSize;
		return new Rect(gridPosition, new Vector2(gridSize, gridSize));
	}

	public static JellyBehaviour GetFirstBehaviour(CompoundType compoundType)
	{
		return Jellies.JellyHub.BlueprintForType(compoundType[0]).Behaviour;
	}

	public static JellyRenderType GetFirstRenderType(CompoundType compoundType)
	{
		return Jellies.JellyHub.BlueprintForType(compoundType[0]).RenderType;
	}

	/// <summary>
	/// The decoration growing on top of a cell with these links and type, or null for none: only a
	/// single-type jelly whose top is open grows one, if its blueprint has one.
	/// </summary>
	public static TopgrowthBlueprint GetValidTopGrowth(int connectionIndex, CompoundType compoundType)
	{
		if (compoundType.FilledCount != 1 || (connectionIndex & (int)JellyConnection.Up) != 0)
		{
			return null;
		}
		TopgrowthBlueprint[] topgrowths = Jellies.JellyHub.BlueprintForType(compoundType[0]).Topgrowths;
		return topgrowths.Length > 0 ? topgrowths[0] : null;
	}

	public static int ConnectionFromInt64(long data)
	{
		return (int)((data >> ConnectionShift) & 0xFF);
	}

	public static CompoundType CompoundTypeFromInt64(long data)
	{
		return new CompoundType((int)data);
	}

	public static long DataFromConnectionAndType(JellyConnection connections, CompoundType compoundType)
	{
		return ((long)((int)connections & 0xFF) << ConnectionShift) | (uint)(int)compoundType;
	}
}
