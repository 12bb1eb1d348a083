/// <summary>
/// The tutorial of the game scene (Jellies.TutorialManager): records in the application data how
/// far the player has got. A first game starts it; scrolling the world and moving a character
/// take it on; leaving the realm ends it.
/// </summary>
[System.Serializable]
public class TutorialManager : SubComponent
{
	bool interactedWithScroll;
	bool interactedWithCharacter;

	public override void Setup()
	{
		Advance(TutorialState.Initial);
	}

	/// <summary>
	/// Called every frame the world is dragged; it is recorded once.
	/// </summary>
	public void SetInteractedWithScroll()
	{
		if (!interactedWithScroll)
		{
			interactedWithScroll = true;
			Advance(TutorialState.JellyAuto);
		}
	}

	public void SetInteractedWithCharacter()
	{
		if (!interactedWithCharacter)
		{
			interactedWithCharacter = true;
			Advance(TutorialState.CharacterPostInteract);
		}
	}

	public void AbortTutorial()
	{
		Advance(TutorialState.Final);
	}

	/// <summary>
	/// The tutorial only goes forward.
	/// </summary>
	static void Advance(TutorialState state)
	{
		ApplicationData data = GameState.GetApplicationData();
		if (data.TutorialState < state)
		{
			data.TutorialState = state;
			DataManager.SaveApplicationData(data);
		}
	}
}
