namespace JellyGUI
{
	/// <summary>
	/// Character control: the touched character is selected and steered through the character
	/// controls (GUIManager asks it which character is selected).
	/// </summary>
	public class CharacterMode : IModeController
	{
		readonly CharacterControl[] characterControls;

		public CharacterMode(CharacterControl[] characterControls)
		{
			this.characterControls = characterControls;
		}

		public bool IsCharacterSelected(JCharacterController character)
		{
			throw new System.NotImplementedException();
		}

		public JCharacterController GetSelectedCharacter()
		{
			throw new System.NotImplementedException();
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
