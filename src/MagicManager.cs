using UnityEngine;

/// <summary>
/// Spreads magic through touching magic jellies from a tapped or touched one and triggers the
/// objects it reaches (Jellies.MagicManager).
/// </summary>
[System.Serializable]
public class MagicManager : SubComponent
{
	public void StartMagic(Vector2 position)
	{
		throw new System.NotImplementedException();
	}

	public void StopAllMagic()
	{
		throw new System.NotImplementedException();
	}
}
