using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Records the behaviours of the jellies a collision query visits and releases their controllers
/// (JCharacterController asks whether a transport jelly is there). A compound jelly counts with
/// its first behaviour, as everywhere in the character code.
/// </summary>
public class JellyBehaviourCollector : CollisionSystem.IColliderVisitor
{
	readonly HashSet<JellyBehaviour> behaviours = new HashSet<JellyBehaviour>();

	public void Reset()
	{
		behaviours.Clear();
	}

	public void Visit(ICollider collider)
	{
		var jellyController = collider.Owner as JellyController;
		if (jellyController != null)
		{
			behaviours.Add(Jelly.GetFirstBehaviour(jellyController.Jelly.CompoundType));
			Jellies.ObjectPool.ReleaseJellyController(jellyController);
		}
	}

	public bool Contains(JellyBehaviour behaviour)
	{
		return behaviours.Contains(behaviour);
	}
}
