using System.IO;

/// <summary>
/// The world's queue of pending orders (World.OrderManager): processed every frame, and saved
/// with the world record (WorldIO, world versions 3 and later).
/// </summary>
public class OrderManager
{
	public void Process()
	{
		throw new System.NotImplementedException();
	}

	public void Write(BinaryWriter writer)
	{
		throw new System.NotImplementedException();
	}

	public void Read(BinaryReader reader)
	{
		throw new System.NotImplementedException();
	}
}
