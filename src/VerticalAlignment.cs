/// <summary>
/// Vertical alignment options Up, Down and Center, valued zero to two.
/// </summary>
public enum VerticalAlignment
{
	Up,
	Down,
	Center
}
