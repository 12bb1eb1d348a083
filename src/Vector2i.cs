/// <summary>
/// A pair of ints: a grid position, size or direction.
/// </summary>
[System.Serializable]
public struct Vector2i
{
	public int X;
	public int Y;

	public Vector2i(int x, int y)
	{
		X = x;
		Y = y;
	}

	/// <summary>
	/// The grid cell of a position (JCharacterTransporter): rounded down, as the world spans
	/// negative coordinates too.
	/// </summary>
	public Vector2i(UnityEngine.Vector2 position)
	{
		X = (int)UnityEngine.Mathf.Floor(position.x);
		Y = (int)UnityEngine.Mathf.Floor(position.y);
	}

	/// <summary>
	/// X times Y: the cell count of a size.
	/// </summary>
	public int Area
	{
		get { return X * Y; }
	}

	public UnityEngine.Vector2 ToVector2()
	{
		return new UnityEngine.Vector2(X, Y);
	}

	public static Vector2i zero
	{
		get { return new Vector2i(0, 0); }
	}

	public static Vector2i right
	{
		get { return new Vector2i(1, 0); }
	}

	public static Vector2i up
	{
		get { return new Vector2i(0, 1); }
	}

	public static Vector2i operator +(Vector2i a, Vector2i b)
	{
		return new Vector2i(a.X + b.X, a.Y + b.Y);
	}

	public static Vector2i operator /(Vector2i a, int divisor)
	{
		return new Vector2i(a.X / divisor, a.Y / divisor);
	}

	public static Vector2i operator -(Vector2i a)
	{
		return new Vector2i(-a.X, -a.Y);
	}

	public static bool operator ==(Vector2i a, Vector2i b)
	{
		return a.X == b.X && a.Y == b.Y;
	}

	public static bool operator !=(Vector2i a, Vector2i b)
	{
		return !(a == b);
	}

	public override bool Equals(object other)
	{
		return other is Vector2i && this == (Vector2i)other;
	}

	public override int GetHashCode()
	{
		return X * 73856093 ^ Y * 19349663;
	}

	public override string ToString()
	{
		return "(" + X + ", " + Y + ")";
	}
}
