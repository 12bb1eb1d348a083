/// <summary>
/// Touch phases press, hold, release and cancel, numbered zero to three.
/// </summary>
public enum TiTouchState
{
	Press,
	Hold,
	Release,
	Cancel
}
