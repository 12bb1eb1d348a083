using System;

//! \brief       Render flags determin valid texture adjacency calculations
//!
[Flags]
public enum JellyRenderFlags : short
{
	NONE		= 0,		//!< No merge, single edge should be drawn
	/// <summary>
	/// The type is backed by short, so there are at most 16 flag bits, and 1 &lt;&lt; 15 would be
	/// negative.
	/// </summary>
	NO_EDGE	= 1<<0,		//!< No edge, solid across all sides
}
