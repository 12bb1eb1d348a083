/// <summary>
/// The button that toggles the camera zoom (GUIManager.ZoomToggleButton): it moves with the
/// character bar and can be hidden.
/// </summary>
public class ZoomToggleButton : MasterBehaviour
{
	/// <summary>
	/// Moves the button aside (left) with the character bar, or back.
	/// </summary>
	public void Shift(bool left)
	{
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// Moves the button down into the place of the hidden character bar, or back.
	/// </summary>
	public void ShiftY(bool hide)
	{
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// Hides or shows it, sliding when animated.
	/// </summary>
	public void SetHidden(bool hide, bool animated)
	{
		throw new System.NotImplementedException();
	}
}
