using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Collects the jelly controllers a collision query visits (JCharacterController: jellies to break
/// or to react to), keeping them until ReleaseJellyControllers gives them back to the pool.
/// </summary>
public class JellyControllerCollector : CollisionSystem.IColliderVisitor
{
	readonly List<JellyController> jellyControllers = new List<JellyController>();

	public int Count
	{
		get { return jellyControllers.Count; }
	}

	public JellyController this[int index]
	{
		get { return jellyControllers[index]; }
	}

	public void Reset()
	{
		jellyControllers.Clear();
	}

	/// <summary>
	/// Keeps jelly controllers only; other owners are passed over.
	/// </summary>
	public void Visit(ICollider collider)
	{
		var jellyController = collider.Owner as JellyController;
		if (jellyController != null)
		{
			jellyControllers.Add(jellyController);
		}
	}

	public void ReleaseJellyControllers()
	{
		Jellies.ObjectPool.ReleaseJellyControllers(jellyControllers);
		jellyControllers.Clear();
	}
}
