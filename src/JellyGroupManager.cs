using System.Collections.Generic;

/// <summary>
/// The jelly groups being dragged or shown in the GUI (World.JellyGroupManager): they are added
/// and removed by their owners and updated after every frame.
/// </summary>
public class JellyGroupManager
{
	readonly List<JellyGroupController> jellyGroups = new List<JellyGroupController>();

	public void AddJellyGroup(JellyGroupController jellyGroupController)
	{
		jellyGroups.Add(jellyGroupController);
	}

	public void RemoveJellyGroup(JellyGroupController jellyGroupController)
	{
		jellyGroups.Remove(jellyGroupController);
	}

	/// <summary>
	/// A group may be removed by its own release while the groups are updated.
	/// </summary>
	public void LateUpdate()
	{
		foreach (JellyGroupController jellyGroupController in jellyGroups.ToArray())
		{
			jellyGroupController.Update();
		}
	}
}
