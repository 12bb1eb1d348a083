//! \brief Priority levels for touch processing
//! 
public enum TouchPriority
{
	/// <summary>
	/// The levels run 0 to 6 in declaration order, with GUI_OVERLAY_FRONT holding the largest
	/// value.
	/// </summary>
	ZERO,
	WORLD,
	CHARACTERS,
	INVENTORY,
	GUI,
	GUI_OVERLAY,
	GUI_OVERLAY_FRONT
}
