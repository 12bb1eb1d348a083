using System.Collections.Generic;

namespace StateMachine
{
	/// <summary>
	/// Runs one state of a fixed list at a time: processes the current state every update and
	/// switches to another listed state on request (the GUI modes, the photo-placement steps). A
	/// blocking state refuses switches; one that does not switch immediately runs its transition
	/// first, and the switch happens once it is no longer transitioning.
	/// </summary>
	public class Processor
	{
		readonly List<IState> states;
		IState current;
		IState pending;

		public Processor(List<IState> states, IState initialState, IStateContext context)
		{
			this.states = states;
			current = initialState;
			current.Activate(context);
		}

		public void Update(IStateContext context)
		{
			if (pending != null)
			{
				current.ProcessTransition();
				if (!current.IsTransitioning())
				{
					Switch(pending, context);
				}
			}
			current.Process(context);
		}

		/// <summary>
		/// Switches to the listed state of type T; false when the switch is refused.
		/// </summary>
		public bool RequestStateSwitch<T>(IStateContext context) where T : IState
		{
			IState next = states.Find(state => state is T);
			if (next == null || current.IsBlocking())
			{
				return false;
			}
			if (current.ShouldTransitionImmediately())
			{
				Switch(next, context);
			}
			else
			{
				pending = next;
			}
			return true;
		}

		void Switch(IState next, IStateContext context)
		{
			pending = null;
			current.Deactivate(context);
			current = next;
			current.Activate(context);
		}

		/// <summary>
		/// The current state as a T, or null when it is not one.
		/// </summary>
		public T GetCurrentState<T>() where T : class
		{
			return current as T;
		}
	}
}
