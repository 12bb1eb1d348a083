/// <summary>
/// The drawing of a JellyGroupController (its View): the toolbar and inventory buttons turn its
/// top growth off.
/// </summary>
public class JellyGroupView
{
	public bool RenderTopgrowth
	{
		set { throw new System.NotImplementedException(); }
	}
}
