namespace JellyGUI
{
	/// <summary>
	/// A GUI mode (normal, character, photo capture, tool frame, photo placement): a state of the
	/// GUIManager's processor that also receives the GUI events.
	/// </summary>
	public interface IModeController : StateMachine.IState, IEventHandler
	{
	}
}
