using System.IO;

/// <summary>
/// A queued piece of world work, as handed out by an IReusableOrder and run by the world's
/// OrderManager, which saves the orders still pending with the world.
/// </summary>
public class Order
{
	/// <summary>
	/// Runs the order for this frame; true when it is done.
	/// </summary>
	public virtual bool Process()
	{
		return true;
	}

	public virtual void Write(BinaryWriter writer)
	{
	}

	public virtual void Read(BinaryReader reader)
	{
	}
}
