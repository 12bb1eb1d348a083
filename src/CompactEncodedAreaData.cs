/// <summary>
/// A world area decoded from a photo's block code (PhotoPlacement.StateContext.CompactAreaData),
/// to be placed into the world: its width in cells sets the placement frame.
/// </summary>
public class CompactEncodedAreaData
{
	public int AreaWidth;
}
