/// <summary>
/// The home button of the game GUI (GUIManager.HomeButton): leaves the game for the world select;
/// its look follows the realm, and it can be hidden.
/// </summary>
public class GameHomeButton : MasterBehaviour
{
	public void ChangeHomeButtonForRealm(Realm realm)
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
