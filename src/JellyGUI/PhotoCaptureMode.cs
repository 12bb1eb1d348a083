namespace JellyGUI
{
	/// <summary>
	/// Photo capture: the toolbar and the home button slide away, the photo frame shows in the
	/// capture colour with the album button, and the PhotoCaptureController frames the world, which
	/// only pans, until the photo button takes the photo; the zoom button stays, as the zoom sets
	/// the area's size (entered from the photo button, or by Jellies when the game opens in camera
	/// state).
	/// </summary>
	public class PhotoCaptureMode : IModeController
	{
		readonly PhotoCaptureController photoCaptureController;
		WorldInputMode inputMode;

		public PhotoCaptureMode(PhotoCaptureController photoCaptureController)
		{
			this.photoCaptureController = photoCaptureController;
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
			GUIManager gui = Jellies.GuiManager;
			gui.HideToolbar(true, true);
			gui.HideHomeButton(true, true);
			gui.AlbumButton.gameObject.SetActive(true);
			gui.PhotoFrame.SetFrameColor(gui.PhotoCaptureModeFrameColor);
			gui.PhotoFrame.Show();
			photoCaptureController.StartFraming();
			inputMode = Jellies.InputManager.Mode;
			Jellies.InputManager.Mode = WorldInputMode.OnlyPan;
		}

		public void Process(StateMachine.IStateContext context)
		{
		}

		public void Deactivate(StateMachine.IStateContext context)
		{
			GUIManager gui = Jellies.GuiManager;
			photoCaptureController.StopFraming();
			Jellies.InputManager.Mode = inputMode;
			gui.PhotoFrame.Hide();
			gui.AlbumButton.gameObject.SetActive(false);
			gui.HideToolbar(false, true);
			gui.HideHomeButton(false, true);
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
			Jellies.GuiManager.EndPhotoMode();
		}

		public void OnOpenAlbumButton()
		{
			photoCaptureController.OpenAlbum();
		}

		public void OnPostRender()
		{
		}
	}
}
