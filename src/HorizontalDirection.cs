/// <summary>
/// Values match their sign, so casting to int yields -1, 0 or 1.
/// </summary>
public enum HorizontalDirection
{
	Left = -1,
	Back = 0,
	Right = 1
}
