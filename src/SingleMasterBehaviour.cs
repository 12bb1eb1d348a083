/// <summary>
/// A MasterBehaviour reached through Instance: the one made last, when there are several.
/// </summary>
public class SingleMasterBehaviour<T> : MasterBehaviour where T : MasterBehaviour
{
	public static T Instance { get; private set; }

	protected override void Registered()
	{
		Instance = this as T;
	}

	protected override void Unregistered()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}
}
