namespace StateMachine
{
	/// <summary>
	/// A state run by a Processor: activated when switched to, processed each update, deactivated
	/// when left; it tells the processor how a switch away from it may happen.
	/// </summary>
	public interface IState
	{
		bool IsTransitioning();
		bool ShouldTransitionImmediately();
		bool IsBlocking();
		void ProcessTransition();
		void Activate(IStateContext context);
		void Process(IStateContext context);
		void Deactivate(IStateContext context);
	}
}
