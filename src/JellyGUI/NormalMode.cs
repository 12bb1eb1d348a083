namespace JellyGUI
{
	/// <summary>
	/// The plain game GUI: toolbar, character bar and buttons shown, no tool frame (GUIManager's
	/// starting mode; DrawItem and DeleteItem return to it).
	/// </summary>
	public class NormalMode : IModeController
	{
		public NormalMode()
		{
		}

		public bool IsTransitioning()
		{
			throw new System.NotImplementedException();
		}

		public bool ShouldTransitionImmediately()
		{
			throw new System.NotImplementedException();
		}

		public bool IsBlocking()
		{
			throw new System.NotImplementedException();
		}

		public void ProcessTransition()
		{
			throw new System.NotImplementedException();
		}

		public void Activate(StateMachine.IStateContext context)
		{
			throw new System.NotImplementedException();
		}

		public void Process(StateMachine.IStateContext context)
		{
			throw new System.NotImplementedException();
		}

		public void Deactivate(StateMachine.IStateContext context)
		{
			throw new System.NotImplementedException();
		}

		public void OnCameraPanStopped()
		{
			throw new System.NotImplementedException();
		}

		public void OnCharacterSelected(JCharacterController character)
		{
			throw new System.NotImplementedException();
		}

		public void OnRealmChanged(int newRealmId)
		{
			throw new System.NotImplementedException();
		}

		public void OnCloseButton()
		{
			throw new System.NotImplementedException();
		}

		public void OnOpenAlbumButton()
		{
			throw new System.NotImplementedException();
		}

		public void OnPostRender()
		{
			throw new System.NotImplementedException();
		}
	}
}
