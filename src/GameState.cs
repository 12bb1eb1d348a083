/*
 * Static fields carry the world-open request from one scene to the next. A Prepare call records a
 * world id and how to open that world, and the game side reads it back through the Should queries
 * and GetCurrentWorldId. The state lasts until the next Prepare call, so the queries keep giving
 * the same answer.
 */
using UnityEngine;

/// <summary>
/// What the world-select scene hands to the game scene: which world to open and how, and a photo
/// to place in it.
/// </summary>
public static class GameState
{
	/// <summary>
	/// Until a Prepare call runs, the game opens the latest world.
	/// </summary>
	static OpenWorldState openWorldState = OpenWorldState.LatestWorld;
	static long currentWorldId;
	static Texture2D photoToPlace;

	public static void PrepareNewWorld(long worldId)
	{
		openWorldState = OpenWorldState.NewWorld;
		currentWorldId = worldId;
	}

	public static void PrepareLoadWorld(long worldId)
	{
		openWorldState = OpenWorldState.LoadWorld;
		currentWorldId = worldId;
	}

	public static void PrepareLoadWorldInCameraState(long worldId)
	{
		openWorldState = OpenWorldState.LoadWorldInCameraState;
		currentWorldId = worldId;
	}

	public static long GetCurrentWorldId()
	{
		return currentWorldId;
	}

	public static void SetCurrentWorldId(long worldId)
	{
		currentWorldId = worldId;
	}

	public static bool ShouldLoadLatestWorld()
	{
		return openWorldState == OpenWorldState.LatestWorld || openWorldState == OpenWorldState.LatestWorldWithPhoto;
	}

	public static bool ShouldEnterCameraState()
	{
		return openWorldState == OpenWorldState.LoadWorldInCameraState;
	}

	public static bool HasPhotoToPlace()
	{
		return photoToPlace != null;
	}

	/// <summary>
	/// Clears the photo, so it is handed over once; a second call returns null.
	/// </summary>
	public static Texture2D PopPhotoToPlace()
	{
		Texture2D photo = photoToPlace;
		photoToPlace = null;
		return photo;
	}

	public static ApplicationData GetApplicationData()
	{
		return DataManager.LoadApplicationData();
	}

	/// <summary>
	/// Loads the application data afresh on each call; any tutorial state but None counts as shown.
	/// </summary>
	public static bool HasShownTutorial()
	{
		return GetApplicationData().TutorialState != TutorialState.None;
	}
}
