/// <summary>
/// The music of the current realm (a prefab per realm, loaded by Jellies): fades out on leaving,
/// pauses with the app, switches to the dance music while a character dances, and tells the time
/// since the last beat.
/// </summary>
public class MusicManager : MasterBehaviour
{
	public void StartFadeOut(float duration)
	{
		throw new System.NotImplementedException();
	}

	public void OnPause(bool paused)
	{
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// Asks for the dance music this frame; JCharacterController calls it every frame a character
	/// dances.
	/// </summary>
	public void ShouldPlayDanceMusic()
	{
		throw new System.NotImplementedException();
	}

	public float TimeSinceLastBeat()
	{
		throw new System.NotImplementedException();
	}
}
