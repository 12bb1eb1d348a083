namespace JellyGUI
{
	/// <summary>
	/// The plain game GUI: toolbar, character bar and buttons shown, no tool frame (GUIManager's
	/// starting mode; DrawItem and DeleteItem return to it). A character that is selected here
	/// opens character control.
	/// </summary>
	public class NormalMode : IModeController
	{
		public NormalMode()
		{
		}

		public bool IsTransitioning()
		{
			return false;
		}

		public bool ShouldTransitionImmediately()
		{
			return true;
		}

		public bool IsBlocking()
		{
			return false;
		}

		public void ProcessTransition()
		{
		}

		public void Activate(StateMachine.IStateContext context)
		{
		}

		public void Process(StateMachine.IStateContext context)
		{
		}

		public void Deactivate(StateMachine.IStateContext context)
		{
		}

		public void OnCameraPanStopped()
		{
		}

		public void OnCharacterSelected(JCharacterController character)
		{
			Jellies.GuiManager.RequestGUIModeSwitch<CharacterMode>();
		}

		public void OnRealmChanged(int newRealmId)
		{
		}

		public void OnCloseButton()
		{
		}

		public void OnOpenAlbumButton()
		{
		}

		public void OnPostRender()
		{
		}
	}
}
