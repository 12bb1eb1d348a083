/// <summary>
/// Runs photo capture (handed to JellyGUI.PhotoCaptureMode by GUIManager): frames the world and
/// takes the photo; no caller uses a member of it yet.
/// </summary>
public class PhotoCaptureController : MasterBehaviour
{
}
