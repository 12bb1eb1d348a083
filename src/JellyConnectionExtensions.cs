/*
 * Provides named combinations of JellyConnection direction flags, plus extension methods that test
 * a flag set against them. It also maps single directions to their opposite, to a grid-cell offset
 * and to a world-space offset. Directions use y up, so Up is (0, 1) and DownLeft is (-1, -1).
 * Anything that is not exactly one of the eight single directions maps to Unconnected or to a zero
 * offset.
 */
using UnityEngine;

public static class JellyConnectionExtensions
{

    /// <summary>
    /// Each full corner is two side neighbours plus the diagonal between them, for example Right,
    /// Down and DownRight.
    /// </summary>
    public static JellyConnection FullCornerBottomRight = JellyConnection.Right | JellyConnection.Down | JellyConnection.DownRight;
    public static JellyConnection FullCornerTopRight    = JellyConnection.Up    | JellyConnection.Right | JellyConnection.UpRight;
    public static JellyConnection FullCornerBottomLeft  = JellyConnection.Left  | JellyConnection.Down  | JellyConnection.DownLeft;
    public static JellyConnection FullCornerTopLeft     = JellyConnection.Left  | JellyConnection.Up    | JellyConnection.UpLeft;


    /// <summary>
    /// Each of these is two side neighbours plus three diagonals, leaving out only the diagonal
    /// opposite the named corner; FullBottomRight omits UpLeft.
    /// </summary>
    public static JellyConnection FullBottomRight   = JellyConnection.Right | JellyConnection.Down | JellyConnection.UpRight | JellyConnection.DownRight | JellyConnection.DownLeft;
    public static JellyConnection FullTopRight      = JellyConnection.Up    | JellyConnection.Right | JellyConnection.UpLeft  | JellyConnection.UpRight  | JellyConnection.DownRight;
    public static JellyConnection FullBottomLeft    = JellyConnection.Left  | JellyConnection.Down  | JellyConnection.UpLeft  | JellyConnection.DownRight | JellyConnection.DownLeft;
    public static JellyConnection FullTopLeft       = JellyConnection.Left  | JellyConnection.Up    | JellyConnection.UpLeft  | JellyConnection.UpRight  | JellyConnection.DownLeft;

    /// <summary>
    /// FullRight and FullBottom add both diagonals on their side, while FullLeft adds only DownLeft
    /// and FullTop adds only UpRight.
    /// </summary>
    public static JellyConnection FullRight         = JellyConnection.Right | JellyConnection.UpRight | JellyConnection.DownRight;
    public static JellyConnection FullLeft          = JellyConnection.Left  | JellyConnection.DownLeft;
    public static JellyConnection FullBottom        = JellyConnection.Down  | JellyConnection.DownRight | JellyConnection.DownLeft;
    public static JellyConnection FullTop           = JellyConnection.Up    | JellyConnection.UpRight;


    public static bool HasConnections(this JellyConnection connection, JellyConnection connections)
    {
        // Returns true only when every bit of connections is present, not just some of them. Right
        // | Down | DownRight has FullCornerBottomRight, but Right | Down does not. A mask with no
        // bits set always passes.
        return (connection & connections) == connections;
    }
    
    /// <summary>
    /// The single-direction checks call HasConnections with one flag, so each tests just that bit
    /// and ignores all other bits.
    /// </summary>
    public static bool HasDown(this JellyConnection connection)
	{
		return connection.HasConnections(JellyConnection.Down);
	}
    
    public static bool HasUp(this JellyConnection connection)
    {
        return connection.HasConnections(JellyConnection.Up);
    }
    
    public static bool HasLeft(this JellyConnection connection)
    {
        return connection.HasConnections(JellyConnection.Left);
    }
    
    public static bool HasRight(this JellyConnection connection)
	{
		return connection.HasConnections(JellyConnection.Right);
	}
    
    public static bool HasFullCornerTopLeft(this JellyConnection connection)
    {
        return connection.HasConnections(FullCornerTopLeft);
    }
    
    public static bool HasFullCornerBottomLeft(this JellyConnection connection)
    {
        return connection.HasConnections(FullCornerBottomLeft);
    }
    
    public static bool HasFullCornerTopRight(this JellyConnection connection)
    {
        return connection.HasConnections(FullCornerTopRight);
    }
    
    public static bool HasFullCornerBottomRight(this JellyConnection connection)
    {
        return connection.HasConnections(FullCornerBottomRight);
    }

    public static JellyConnection OppositeConnection(this JellyConnection jellyConnection)
    {
        // The switch matches whole values, so a combined set such as Up | Right falls through to
        // Unconnected.
        switch (jellyConnection)
        {
            case JellyConnection.Left: return JellyConnection.Right;
            case JellyConnection.UpLeft: return JellyConnection.DownRight;
            case JellyConnection.Up: return JellyConnection.Down;
            case JellyConnection.UpRight: return JellyConnection.DownLeft;
            case JellyConnection.Right: return JellyConnection.Left;
            case JellyConnection.DownRight: return JellyConnection.UpLeft;
            case JellyConnection.Down: return JellyConnection.Up;
            case JellyConnection.DownLeft: return JellyConnection.UpRight;
        }
        return JellyConnection.Unconnected;
    }

    public static Vector2i OffsetFromConnection(this JellyConnection jellyConnection)
    {
        switch (jellyConnection)
        {
            case JellyConnection.Left: return new Vector2i(-1, 0);
            case JellyConnection.UpLeft: return new Vector2i(-1, 1);
            case JellyConnection.Up: return new Vector2i(0, 1);
            case JellyConnection.UpRight: return new Vector2i(1, 1);
            case JellyConnection.Right: return new Vector2i(1, 0);
            case JellyConnection.DownRight: return new Vector2i(1, -1);
            case JellyConnection.Down: return new Vector2i(0, -1);
            case JellyConnection.DownLeft: return new Vector2i(-1, -1);
        }
        return new Vector2i(0, 0);
    }
    
    public static Vector2 PositionOffsetFromConnection(this JellyConnection jellyConnection)
    {
        // Uses the same directions as OffsetFromConnection, scaled by Jellies.Settings.GridSize;
        // with a grid size of 2, UpLeft gives (-2, 2).
        var gridSize = Jellies.Settings.GridSize;
        switch (jellyConnection)
        {
            case JellyConnection.Left: return new Vector2(-gridSize, 0);
            case JellyConnection.UpLeft: return new Vector2(-gridSize, gridSize);
            case JellyConnection.Up: return new Vector2(0, gridSize);
            case JellyConnection.UpRight: return new Vector2(gridSize, gridSize);
            case JellyConnection.Right: return new Vector2(gridSize, 0);
            case JellyConnection.DownRight: return new Vector2(gridSize, -gridSize);
            case JellyConnection.Down: return new Vector2(0, -gridSize);
            case JellyConnection.DownLeft: return new Vector2(-gridSize, -gridSize);
        }
        return new Vector2(0, 0);
    }
}
