/// <summary>
/// The jelly groups being dragged or shown in the GUI (World.JellyGroupManager): they are added
/// and removed by their owners and updated after every frame.
/// </summary>
public class JellyGroupManager
{
	public void AddJellyGroup(JellyGroupController jellyGroupController)
	{
		throw new System.NotImplementedException();
	}

	public void RemoveJellyGroup(JellyGroupController jellyGroupController)
	{
		throw new System.NotImplementedException();
	}

	public void LateUpdate()
	{
		throw new System.NotImplementedException();
	}
}
