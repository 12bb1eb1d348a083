/// <summary>
/// The sounds of the game scene: effects and loops that the jelly, tool, inventory, object and
/// character code plays through Jellies.Audio.
/// </summary>
public class JelliesAudioHubGame : SingleMasterBehaviour<JelliesAudioHubGame>
{
	public SAEffect BounceInTransportJelly;
	public SAEffect BounceOnBouncyJelly;
	public SAEffect BounceOnSuperBouncyJelly;
	public SAEffect BrakeMovingPlatform;
	public SAEffect CameraSelectButton;
	public SAEffect CloseInventory;
	public SAEffect DoorOpens;
	public SAEffect EnterTransportJelly;
	public SAEffect EnteringWater;
	public SAEffect EraseToolButton;
	public SAEffect EraserEatsJelly;
	public SAEffect ExitTransportJelly;
	public SAEffect ExitingWater;
	public SAEffect FootstepsOnGrass;
	public SAEffect JellyConnect;
	public SAEffect JellyDelete;
	public SAEffect JellyGrab;
	public SAEffect JellyMerge;
	public SAEffect JellyPlace;
	public SAEffect JellyTransformToObject;
	public SAEffect JellyWakeUp;
	public SAEffect OpenInventory;
	public SAEffect PaintToolButton;
	public SAEffect PaintToolChangeColor;
	public SAEffect PaintToolNote;
	public SAEffect PaintToolPaintJelly;
	public SAEffect PickUpItemFromInventory;
	public SAEffect PickUpJellyFromInventory;
	public SAEffect PickUpMovingPlatform;
	public SAEffect PlaceMovingPlatform;
	public SAEffect PlaceObject;
	public SAEffect ReleaseEraseTool;
	public SAEffect ReleasedFromStickyJelly;
	public SAEffect SelectItemInInventory;
	public SAEffect StickingOnStickyJelly;
	/// <summary>
	/// One per inventory tab, in the tabs' order (InventoryTabs).
	/// </summary>
	public SAEffect[] InventoryTabSelected;
	public SALoop BrakeScrollBall;
	public SALoop ConveyorLeft;
	public SALoop ConveyorRight;
	public SALoop EraserMoves;
	public SALoop MoveInTransportJelly;
	public SALoop MoveScrollBall;
	public SALoop MovingThroughWater;
}
