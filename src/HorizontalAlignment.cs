//!
//! \brief     Orientation for text, etc.
//!
public enum HorizontalAlignment
{
	/// <summary>
	/// Center is last (2); it does not sit between Left and Right.
	/// </summary>
	Left,
	Right,
	Center
}
