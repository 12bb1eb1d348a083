using System.Collections.Generic;

/// <summary>
/// The moving platforms of one realm (Realm.MovingPlatformManager): a platform registers when its
/// collider is added (again on every re-add, so it is held once) and leaves when it is destroyed;
/// the realm's Update moves every platform once a frame.
/// </summary>
public class MovingPlatformManager
{
	readonly HashSet<MovingPlatform> movingPlatforms = new HashSet<MovingPlatform>();

	public void AddMovingPlatform(MovingPlatform movingPlatform)
	{
		movingPlatforms.Add(movingPlatform);
	}

	public void RemoveMovingPlatform(MovingPlatform movingPlatform)
	{
		movingPlatforms.Remove(movingPlatform);
	}

	public void Update()
	{
		foreach (MovingPlatform movingPlatform in movingPlatforms)
		{
			movingPlatform.Move();
		}
	}
}
