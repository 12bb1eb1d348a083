namespace JellyGUI
{
	/// <summary>
	/// The GUI while the pen or the eraser is selected: the animated tool frame is shown (DrawItem
	/// and DeleteItem switch to it).
	/// </summary>
	public class ToolFrameMode : IModeController
	{
		public ToolFrameMode()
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
