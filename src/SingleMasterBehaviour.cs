/// <summary>
/// A MasterBehaviour reached through Instance: the one made last, when there are several. As in
/// Unity, a destroyed one stays there, equal to null, until another is made.
/// </summary>
public class SingleMasterBehaviour<T> : MasterBehaviour where T : MasterBehaviour
{
	public static T Instance { get; private set; }

	protected override void Registered()
	{
		Instance = this as T;
	}
}
