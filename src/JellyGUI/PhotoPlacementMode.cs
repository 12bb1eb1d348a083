namespace JellyGUI
{
	/// <summary>
	/// Photo placement: the photo in Context.PhotoToPlace is searched for a block code and its area
	/// placed in the world through the PhotoPlacementController.
	/// </summary>
	public class PhotoPlacementMode : IModeController
	{
		readonly PhotoPlacementController photoPlacementController;

		public PhotoPlacementMode(PhotoPlacementController photoPlacementController)
		{
			this.photoPlacementController = photoPlacementController;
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
