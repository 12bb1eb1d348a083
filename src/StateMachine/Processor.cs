using System.Collections.Generic;

namespace StateMachine
{
	/// <summary>
	/// Runs one state of a fixed list at a time: processes the current state every update and
	/// switches to another listed state on request (the GUI modes, the photo-placement steps).
	/// A state that IsBlocking refuses to be left. A switch away from a state that
	/// ShouldTransitionImmediately happens inside the request; otherwise it waits for the next
	/// Update. While the current state IsTransitioning, Update runs its ProcessTransition instead of
	/// Process, and a pending switch waits until the transition is over.
	/// </summary>
	public class Processor
	{
		readonly List<IState> states;
		IState currentState;
		IState nextState;

		public Processor(List<IState> states, IState initialState, IStateContext context)
		{
			this.states = states;
			currentState = initialState;
			currentState.Activate(context);
		}

		public void Update(IStateContext context)
		{
			if (currentState.IsTransitioning())
			{
				currentState.ProcessTransition();
				return;
			}
			if (nextState != null)
			{
				Switch(context);
			}
			currentState.Process(context);
		}

		/// <summary>
		/// Switches to the listed state of type T; false when the switch is refused.
		/// </summary>
		public bool RequestStateSwitch<T>(IStateContext context) where T : IState
		{
			IState state = states.Find(s => s is T);
			if (state == null || state == currentState || currentState.IsBlocking())
			{
				return false;
			}
			nextState = state;
			if (currentState.ShouldTransitionImmediately())
			{
				Switch(context);
			}
			return true;
		}

		/// <summary>
		/// The current state as a T, or null when it is not one.
		/// </summary>
		public T GetCurrentState<T>() where T : class
		{
			return currentState as T;
		}

		void Switch(IStateContext context)
		{
			IState state = nextState;
			nextState = null;
			currentState.Deactivate(context);
			currentState = state;
			currentState.Activate(context);
		}
	}
}
