namespace JellyGUI
{
	/// <summary>
	/// Photo placement: the toolbar, the home and the photo button slide away, the photo frame
	/// shows in the placement colour, and the photo in Context.PhotoToPlace goes to the
	/// PhotoPlacementController, whose states search it for a block code and place the area it
	/// carries; meanwhile the world only pans. When they are done, or the close button cancels
	/// them, the GUI goes back to normal mode, or to the tool frame while the pen or the eraser
	/// is selected.
	/// </summary>
	public class PhotoPlacementMode : IModeController
	{
		readonly PhotoPlacementController photoPlacementController;
		WorldInputMode inputMode;

		public PhotoPlacementMode(PhotoPlacementController photoPlacementController)
		{
			this.photoPlacementController = photoPlacementController;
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
			Context guiContext = (Context)context;
			GUIManager gui = Jellies.GuiManager;
			gui.HideToolbar(true, true);
			gui.HideHomeButton(true, true);
			gui.HidePhotoButton(true, true);
			gui.PhotoFrame.SetFrameColor(gui.PhotoPlacementModeFrameColor);
			gui.PhotoFrame.Show();
			photoPlacementController.PlacePhoto(guiContext.PhotoToPlace);
			guiContext.PhotoToPlace = null;
			inputMode = Jellies.InputManager.Mode;
			Jellies.InputManager.Mode = WorldInputMode.OnlyPan;
		}

		public void Process(StateMachine.IStateContext context)
		{
			photoPlacementController.Process();
			if (photoPlacementController.IsInactive())
			{
				Jellies.GuiManager.EndPhotoMode();
			}
		}

		public void Deactivate(StateMachine.IStateContext context)
		{
			GUIManager gui = Jellies.GuiManager;
			if (!photoPlacementController.IsInactive())
			{
				photoPlacementController.Cancel();
			}
			gui.PhotoFrame.Hide();
			gui.HideToolbar(false, true);
			gui.HideHomeButton(false, true);
			gui.HidePhotoButton(false, true);
			Jellies.InputManager.Mode = inputMode;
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
			photoPlacementController.Cancel();
		}

		public void OnOpenAlbumButton()
		{
		}

		public void OnPostRender()
		{
		}
	}
}
