using System.Collections.Generic;
using System.IO;

/// <summary>
/// The world's queue of pending orders (World.OrderManager): processed every frame, and saved
/// with the world record (WorldIO, world versions 3 and later) as a count followed by the orders.
/// </summary>
public class OrderManager
{
	readonly List<Order> orders = new List<Order>();

	/// <summary>
	/// Runs every order and drops those that are done.
	/// </summary>
	public void Process()
	{
		orders.RemoveAll(order => order.Process());
	}

	public void Write(BinaryWriter writer)
	{
		writer.Write(orders.Count);
		foreach (Order order in orders)
		{
			order.Write(writer);
		}
	}

	public void Read(BinaryReader reader)
	{
		orders.Clear();
		int count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			Order order = new Order();
			order.Read(reader);
			orders.Add(order);
		}
	}
}
