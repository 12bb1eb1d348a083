//! \brief Section default fill mode
//! 
public enum SectionDefault
{
	/// <summary>
	/// Empty is 0 and is the default for an unset field.
	/// </summary>
	Empty,
	Ground,
	Full
}
