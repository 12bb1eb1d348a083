using UnityEngine;

/// <summary>
/// The premade worlds that new worlds start from: the tutorial world first, then the others in
/// turn.
/// </summary>
public class PremadeWorldsPattern : ScriptableObject
{
	public string TutorialWorldName;
	public string[] Names;
}
