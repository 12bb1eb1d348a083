/// <summary>
/// Turns the world grid's delete mode on and off.
/// </summary>
public class DeleteModeToggleButton : BaseButton
{
	public WorldGrid WorldGrid;

	public bool DeleteMode { get; private set; }

	public override void PerformAction()
	{
		WorldGrid.ToggleDeleteMode();
	}

	public void SetDeleteMode(bool deleteMode)
	{
		DeleteMode = deleteMode;
	}
}
