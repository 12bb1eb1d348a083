/*
 * Bit flags for neighbouring connections: axis sides in bits 0–3, diagonals in bits 4–7, plus
 * combined masks.
 */
using System;

[Flags]
public enum JellyConnection
{
	Unconnected			= 0,
	Left				= 1 << 0,
	Up					= 1 << 1,
	Right				= 1 << 2,
	Down				= 1 << 3,
	AllAxisConnections	= Left | Up | Right | Down,
	UpLeft				= 1 << 4,
	UpRight				= 1 << 5,
	DownRight			= 1 << 6,
	DownLeft			= 1 << 7,
	AllConnections		= UpLeft | UpRight | DownRight | DownLeft | Left | Up | Right | Down
}
