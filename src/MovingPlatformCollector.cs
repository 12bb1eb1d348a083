using System.Collections.Generic;

/// <summary>
/// Collects the moving platforms of the objects a grid query visits (JCharacterController finds
/// again the platform a saved character stood on).
/// </summary>
public class MovingPlatformCollector : CollisionSystem.IObjectVisitor
{
	readonly List<MovingPlatform> movingPlatforms = new List<MovingPlatform>();

	public int Count
	{
		get { return movingPlatforms.Count; }
	}

	public MovingPlatform this[int index]
	{
		get { return movingPlatforms[index]; }
	}

	public void Reset()
	{
		movingPlatforms.Clear();
	}

	public void Visit(JObject jobject)
	{
		if (jobject.GetMovingPlatform() != null)
		{
			movingPlatforms.Add(jobject.GetMovingPlatform());
		}
	}
}
