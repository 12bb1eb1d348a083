namespace JellyGUI
{
	/// <summary>
	/// Photo capture: frames the world for a photo through the PhotoCaptureController (entered by
	/// Jellies when the game opens in camera state).
	/// </summary>
	public class PhotoCaptureMode : IModeController
	{
		readonly PhotoCaptureController photoCaptureController;

		public PhotoCaptureMode(PhotoCaptureController photoCaptureController)
		{
			this.photoCaptureController = photoCaptureController;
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
