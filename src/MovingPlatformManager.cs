/// <summary>
/// The moving platforms of one realm (Realm.MovingPlatformManager): a platform registers when its
/// collider is added and leaves when it is destroyed; the manager moves them every frame.
/// </summary>
public class MovingPlatformManager
{
	public void AddMovingPlatform(MovingPlatform movingPlatform)
	{
		throw new System.NotImplementedException();
	}

	public void RemoveMovingPlatform(MovingPlatform movingPlatform)
	{
		throw new System.NotImplementedException();
	}
}
