//! \brief Character states used in all character calculations
//! 
public enum CharacterState
{
	/// <summary>
	/// The explicit numbers 0 to 10 keep each state's value fixed even if the members are
	/// reordered.
	/// </summary>
	Normal = 0,			//!< Shouldn't be in this state outside of jelly collision
	Jumping = 1,		//!< Ascending
	Falling = 2,		//!< Descending
	Flying = 3,			//!< Dedicated flying state
	Crouching = 4,
	Punching = 5,
	ClimbingWall = 6,	//!< Moving along vertical axis
	ClimbingCeiling = 7,	//!< Moving on same height
	SwingingUp = 8,		//!< Swinging up after enter climb
	Teleporting = 9,	//!< Transition state when character enter/leaving building
	ClimbingObject = 10	//!< In trigger object teleport state
}
