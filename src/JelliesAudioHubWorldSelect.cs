/// <summary>
/// The sounds of the world-select scene.
/// </summary>
public class JelliesAudioHubWorldSelect : SingleMasterBehaviour<JelliesAudioHubWorldSelect>
{
	public SAEffect PlayButton;
	public SAEffect NextPage;
	public SAEffect SelectWorld;
	public SAEffect ToggleDeleteOn;
	public SAEffect ToggleDeleteOff;
}
