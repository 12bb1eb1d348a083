using UnityEngine;

/// <summary>
/// The value of one grid cell: its compound type (up to four colours) and its links to the eight
/// neighbours, packed into a long for the section matrices; merges with another jelly and answers
/// the per-type questions (behaviour, render type, top growth) of the jelly code.
/// </summary>
public class Jelly
{
	/// <summary>
	/// The eight neighbour directions, going round: Left, UpLeft, Up, UpRight, Right, DownRight,
	/// Down, DownLeft (JellyManager.UpdateConnections indexes neighbours on that order).
	/// </summary>
	public static JellyConnection[] AllConnections
	{
		get { throw new System.NotImplementedException(); }
	}

	/// <summary>
	/// The four side directions.
	/// </summary>
	public static JellyConnection[] AllAxisConnections
	{
		get { throw new System.NotImplementedException(); }
	}

	/// <summary>
	/// A field, as JellyManager passes it by ref to SetBaseType.
	/// </summary>
	public CompoundType CompoundType;

	public Jelly(long data)
	{
		throw new System.NotImplementedException();
	}

	public Jelly(CompoundType compoundType, int connections = 0)
	{
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// The JellyConnection bits (0 to 255) of the links to the neighbours.
	/// </summary>
	public int Connections
	{
		get { throw new System.NotImplementedException(); }
		set { throw new System.NotImplementedException(); }
	}

	public long DataAsInt64()
	{
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// The type this jelly would have after merging the other into it.
	/// </summary>
	public CompoundType TypeAfterMergeWithJelly(Jelly other)
	{
		throw new System.NotImplementedException();
	}

	public void MergeWithJelly(Jelly other)
	{
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// Turns the compound type into the given jelly type, the result of a merge recipe.
	/// </summary>
	public void SetBaseType(ref CompoundType compoundType, JellyType type)
	{
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// Whether the other jelly (possibly null) is the same kind of jelly.
	/// </summary>
	public bool SameAsJelly(Jelly other)
	{
		throw new System.NotImplementedException();
	}

	public bool IsTransport()
	{
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// Whether characters pass through the jelly (water and the like).
	/// </summary>
	public bool IsPassthrough()
	{
		throw new System.NotImplementedException();
	}

	public Color DebugColor()
	{
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// The world rectangle of the cell at a grid position.
	/// </summary>
	public static Rect BoundsAtPosition(Vector2 gridPosition)
	{
		throw new System.NotImplementedException();
	}

	public static JellyBehaviour GetFirstBehaviour(CompoundType compoundType)
	{
		throw new System.NotImplementedException();
	}

	public static JellyRenderType GetFirstRenderType(CompoundType compoundType)
	{
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// The decoration growing on top of a cell with these links and type, or null for none.
	/// </summary>
	public static TopgrowthBlueprint GetValidTopGrowth(int connectionIndex, CompoundType compoundType)
	{
		throw new System.NotImplementedException();
	}

	public static int ConnectionFromInt64(long data)
	{
		throw new System.NotImplementedException();
	}

	public static CompoundType CompoundTypeFromInt64(long data)
	{
		throw new System.NotImplementedException();
	}

	public static long DataFromConnectionAndType(JellyConnection connections, CompoundType compoundType)
	{
		throw new System.NotImplementedException();
	}
}
