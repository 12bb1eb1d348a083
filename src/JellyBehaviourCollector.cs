using UnityEngine;

/// <summary>
/// Records the behaviours of the jellies a collision query visits and releases their controllers
/// (JCharacterController asks whether a transport jelly is there).
/// </summary>
public class JellyBehaviourCollector : CollisionSystem.IColliderVisitor
{
	public void Reset()
	{
		throw new System.NotImplementedException();
	}

	public void Visit(ICollider collider)
	{
		throw new System.NotImplementedException();
	}

	public bool Contains(JellyBehaviour behaviour)
	{
		throw new System.NotImplementedException();
	}
}
