/// <summary>
/// Runs photo placement (handed to JellyGUI.PhotoPlacementMode by GUIManager): owns the
/// PhotoPlacement.StateContext and its processor; no caller uses a member of it yet.
/// </summary>
public class PhotoPlacementController : MasterBehaviour
{
}
