using UnityEngine;

/// <summary>
/// Crumbles the crumbling jellies that a character stands on or climbs along (Realm.CrumbleManager,
/// called by JCharacterController): the jelly falls apart at once, so the character drops.
/// </summary>
public class CrumbleManager
{
	readonly Realm realm;

	public CrumbleManager(Realm realm)
	{
		this.realm = realm;
	}

	public void CrumbleAt(Vector2 position)
	{
		realm.JellyManager.RemoveJellyAtPosition(position);
	}
}
