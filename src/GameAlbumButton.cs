/// <summary>
/// The album button of the game GUI (GUIManager.AlbumButton) that opens the photo album for photo
/// placement; no caller uses a member of it yet.
/// </summary>
public class GameAlbumButton : MasterBehaviour
{
}
