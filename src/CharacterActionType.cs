//! \brief Character action request types
//! 
public enum CharacterActionType
{
	None,		//!< Idle
	MoveLeft,	//!< Moving left
	MoveRight,	//!< Moving right
	Jump,		//!< Jump action
	Swim,		//!< Character is swimming
	ClimbUp,	//!< Climb up
	ClimbDown,	//!< Slide down or drop from object
	/// <summary>
	/// Drop takes the next implicit value, 7; inserting a member would renumber the ones after it.
	/// </summary>
	Drop
}
