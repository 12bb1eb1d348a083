/// <summary>
/// Locations a webview is opened from: start screen, world select, camera mode.
/// </summary>
public enum WebviewOpenedLocation
{
	StartScreen,
	WorldSelect,
	CameraMode
}
