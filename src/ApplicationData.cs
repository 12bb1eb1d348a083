/// <summary>
/// What the application keeps across worlds: how many worlds were made, and how far the tutorial
/// got.
/// </summary>
[System.Serializable]
public class ApplicationData
{
	public int CreatedWorldsCount;
	public TutorialState TutorialState;
}
