/*
 * Bit flags for the four sides plus an undirected bit, with combined masks.
 */
using System;

[Flags]
public enum CollisionDirection
{
	None			= 0,
	Left			= 1 << 0,
	Up				= 1 << 1,
	Right			= 1 << 2,
	Down			= 1 << 3,
	Undirectional	= 1 << 4,
	All				= Left | Up | Right | Down | Undirectional,
	Vertical		= Up | Down,
	Horizontal		= Left | Right
}
