/// <summary>
/// Six world-opening modes, with implicit values zero to five.
/// </summary>
public enum OpenWorldState
{
	LatestWorld,
	NewWorld,
	LoadWorld,
	LatestWorldWithPhoto,
	LoadWorldWithPhoto,
	LoadWorldInCameraState
}
