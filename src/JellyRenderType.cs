//! \brief Jelly render type enumeration
//! Used to create dynamic batches
//! 
public enum JellyRenderType
{
	/// <summary>
	/// Only NORMAL is explicit; the rest follow in order up to DANCE at 11.
	/// </summary>
	NORMAL = 0,
	MULTI,
	ALPHA,
	WATER,
	SPACE,
	MAGIC,
	GLOSSY,
	MAGIC_ALPHA,
	CONVEYOR_UL,
	CONVEYOR_DR,
    SUPER_BOUNCE,
    DANCE
}
