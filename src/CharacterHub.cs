/// <summary>
/// A sub-component of the game root (Jellies.CharacterHub) for the characters' shared data; no
/// caller uses a member of it yet.
/// </summary>
[System.Serializable]
public class CharacterHub : SubComponent
{
}
