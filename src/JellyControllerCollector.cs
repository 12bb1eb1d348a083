using UnityEngine;

/// <summary>
/// Collects the jelly controllers a collision query visits (JCharacterController: jellies to break
/// or to react to), keeping them until ReleaseJellyControllers gives them back to the pool.
/// </summary>
public class JellyControllerCollector : CollisionSystem.IColliderVisitor
{
	public int Count
	{
		get { throw new System.NotImplementedException(); }
	}

	public JellyController this[int index]
	{
		get { throw new System.NotImplementedException(); }
	}

	public void Reset()
	{
		throw new System.NotImplementedException();
	}

	public void Visit(ICollider collider)
	{
		throw new System.NotImplementedException();
	}

	public void ReleaseJellyControllers()
	{
		throw new System.NotImplementedException();
	}
}
