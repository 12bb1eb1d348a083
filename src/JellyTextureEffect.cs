//! \brief Texture effect type of a shader element applied to a jelly
//! 
public enum JellyTextureEffect
{
	/// <summary>
	/// NONE is the only member, so every value of this type is 0.
	/// </summary>
	NONE
}
