/// <summary>
/// A sub-component of the game root (Jellies.cullingManager) that decides what is near enough the
/// camera to render and to run; no caller uses a member of it yet.
/// </summary>
[System.Serializable]
public class CullingManager : SubComponent
{
}
