using UnityEngine;

/// <summary>
/// Collects the moving platforms of the objects a grid query visits (JCharacterController finds
/// again the platform a saved character stood on).
/// </summary>
public class MovingPlatformCollector : CollisionSystem.IObjectVisitor
{
	public int Count
	{
		get { throw new System.NotImplementedException(); }
	}

	public MovingPlatform this[int index]
	{
		get { throw new System.NotImplementedException(); }
	}

	public void Reset()
	{
		throw new System.NotImplementedException();
	}

	public void Visit(JObject jobject)
	{
		throw new System.NotImplementedException();
	}
}
