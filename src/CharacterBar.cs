/// <summary>
/// The bar of character buttons in the game GUI (GUIManager.CharacterBar): it can be switched on
/// and off, shifted aside while the inventory is open, and hidden.
/// </summary>
public class CharacterBar : MasterBehaviour
{
	/// <summary>
	/// Moves the bar aside (left) while the inventory is open, or back.
	/// </summary>
	public void Shift(bool left)
	{
		throw new System.NotImplementedException();
	}

	public void SetActive(bool active)
	{
		throw new System.NotImplementedException();
	}

	public bool IsActive()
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
