//! \brief Input model used to control the game
//! 
public enum WorldInputMode
{
	Normal,				//!< Touch to move, interact character
	Draw,				//!< Input drawing
	Delete,				//!< Input delete
	CharacterControl,	//!< Touch control characters
	/// <summary>
	/// OnlyPan takes the next implicit value, 4.
	/// </summary>
	OnlyPan
}
