//! \brief Character ability ids used by jelly behaviours, storage value must not be changed!
//! 
public enum CharacterAbility
{
	/// <summary>
	/// Append new abilities after Punch (2) so that no existing number changes.
	/// </summary>
	Fly		= 0,
	Climb	= 1,
	Punch	= 2
}
