namespace JellyGUI
{
	/// <summary>
	/// Character control: the touched character is selected and the world input is in
	/// CharacterControl (GUIManager asks it which character is selected). A touch on the world or
	/// the close button goes back to the normal GUI, and so does a change of realm, which leaves the
	/// selected character behind. Steering the selected character through the character controls
	/// is the characters' part; it belongs in Activate, Process and Deactivate.
	/// </summary>
	public class CharacterMode : IModeController
	{
		readonly CharacterControl[] characterControls;
		JCharacterController selectedCharacter;

		public CharacterMode(CharacterControl[] characterControls)
		{
			this.characterControls = characterControls;
		}

		public bool IsCharacterSelected(JCharacterController character)
		{
			return selectedCharacter == character;
		}

		public JCharacterController GetSelectedCharacter()
		{
			return selectedCharacter;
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
			selectedCharacter = ((Context)context).LastSelectedCharacter;
			Jellies.InputManager.Mode = WorldInputMode.CharacterControl;
		}

		public void Process(StateMachine.IStateContext context)
		{
		}

		/// <summary>
		/// A tool selected meanwhile has already set its own input mode, which is kept.
		/// </summary>
		public void Deactivate(StateMachine.IStateContext context)
		{
			selectedCharacter = null;
			if (Jellies.InputManager.Mode == WorldInputMode.CharacterControl)
			{
				Jellies.InputManager.Mode = WorldInputMode.Normal;
			}
		}

		public void OnCameraPanStopped()
		{
			Jellies.GuiManager.RequestGUIModeSwitch<NormalMode>();
		}

		public void OnCharacterSelected(JCharacterController character)
		{
			selectedCharacter = character;
		}

		public void OnRealmChanged(int newRealmId)
		{
			Jellies.GuiManager.RequestGUIModeSwitch<NormalMode>();
		}

		public void OnCloseButton()
		{
			Jellies.GuiManager.RequestGUIModeSwitch<NormalMode>();
		}

		public void OnOpenAlbumButton()
		{
		}

		public void OnPostRender()
		{
		}
	}
}
