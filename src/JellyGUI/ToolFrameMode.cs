namespace JellyGUI
{
	/// <summary>
	/// The GUI while the pen or the eraser is selected: the animated tool frame is shown (DrawItem
	/// and DeleteItem switch to it, after giving the frame the tool's material).
	/// </summary>
	public class ToolFrameMode : IModeController
	{
		public ToolFrameMode()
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
			Jellies.GuiManager.ToolFrame.Show();
		}

		public void Process(StateMachine.IStateContext context)
		{
		}

		public void Deactivate(StateMachine.IStateContext context)
		{
			Jellies.GuiManager.ToolFrame.Hide();
		}

		public void OnCameraPanStopped()
		{
		}

		public void OnCharacterSelected(JCharacterController character)
		{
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
