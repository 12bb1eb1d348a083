using System.Collections.Generic;

namespace StateMachine
{
	/// <summary>
	/// Runs one state of a fixed list at a time: processes the current state every update and
	/// switches to another listed state on request (the GUI modes, the photo-placement steps).
	/// </summary>
	public class Processor
	{
		public Processor(List<IState> states, IState initialState, IStateContext context)
		{
			throw new System.NotImplementedException();
		}

		public void Update(IStateContext context)
		{
			throw new System.NotImplementedException();
		}

		/// <summary>
		/// Switches to the listed state of type T; false when the switch is refused.
		/// </summary>
		public bool RequestStateSwitch<T>(IStateContext context) where T : IState
		{
			throw new System.NotImplementedException();
		}

		/// <summary>
		/// The current state as a T, or null when it is not one.
		/// </summary>
		public T GetCurrentState<T>() where T : class
		{
			throw new System.NotImplementedException();
		}
	}
}
