/// <summary>
/// Turns the world grid's delete mode on and off.
/// </summary>
public class DeleteModeToggleButton : BaseButton
{
	public WorldGrid WorldGrid;

	public override void PerformAction()
	{
		WorldGrid.ToggleDeleteMode();
	}

	/// <summary>
	/// The world grid keeps the mode; the button has no look of its own to change.
	/// </summary>
	public void SetDeleteMode(bool deleteMode)
	{
	}
}
