namespace StateMachine
{
	/// <summary>
	/// The data a Processor hands to its states; each machine has its own kind.
	/// </summary>
	public interface IStateContext
	{
	}
}
