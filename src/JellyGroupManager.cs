using System.Collections.Generic;

/// <summary>
/// The jelly groups being dragged or shown in the GUI (World.JellyGroupManager): they are added
/// and removed by their owners and rendered after every frame.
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
	/// Works on a copy, as a group let go while it renders removes itself.
	/// </summary>
	public void LateUpdate()
	{
		foreach (JellyGroupController jellyGroupController in jellyGroups.ToArray())
		{
			jellyGroupController.Render();
		}
	}
}
