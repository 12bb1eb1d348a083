/// <summary>
/// The tutorial hints of the game scene (Jellies.TutorialManager): records what the player has
/// done (scrolled, moved a character) and stops a running hint when the realm changes.
/// </summary>
[System.Serializable]
public class TutorialManager : SubComponent
{
	public void SetInteractedWithScroll()
	{
		throw new System.NotImplementedException();
	}

	public void SetInteractedWithCharacter()
	{
		throw new System.NotImplementedException();
	}

	public void AbortTutorial()
	{
		throw new System.NotImplementedException();
	}
}
