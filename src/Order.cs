/// <summary>
/// A queued piece of world work, as handed out by an IReusableOrder and run by the world's
/// OrderManager; no caller uses a member of it yet.
/// </summary>
public class Order
{
}
