/// <summary>
/// The camera button of the game GUI (GUIManager.PhotoButton) that enters photo capture; it can be
/// hidden.
/// </summary>
public class GamePhotoButton : MasterBehaviour
{
	/// <summary>
	/// Hides or shows it, sliding when animated.
	/// </summary>
	public void SetHidden(bool hide, bool animated)
	{
		throw new System.NotImplementedException();
	}
}
