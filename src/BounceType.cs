//! \brief Character bounce type
//! 
public enum BounceType
{
	/// <summary>
	/// Normal is 0 and is the default for any field of this type.
	/// </summary>
	Normal,
	Super
}
