using UnityEngine;

/// <summary>
/// Makes crumbling jellies fall apart after a character has stepped on them (Realm.CrumbleManager,
/// called by JCharacterController).
/// </summary>
public class CrumbleManager
{
	public void CrumbleAt(Vector2 position)
	{
		throw new System.NotImplementedException();
	}
}
