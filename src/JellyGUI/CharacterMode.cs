using UnityEngine;

namespace JellyGUI
{
	/// <summary>
	/// Character control: the selected character is followed by the camera and steered through the
	/// character controls of the character bar; touching the world elsewhere, or the close button,
	/// goes back to the normal mode (GUIManager asks it which character is selected).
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
			return character != null && character == selectedCharacter;
		}

		/// <summary>
		/// Null when no character is selected, or when the selected one was unloaded with its realm.
		/// </summary>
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

		/// <summary>
		/// Selects the character the context names (the one touched last).
		/// </summary>
		public void Activate(StateMachine.IStateContext context)
		{
			Jellies.InputManager.Mode = WorldInputMode.CharacterControl;
			Jellies.GuiManager.SetCharacterBarActive(true);
			OnCharacterSelected(((Context)context).LastSelectedCharacter);
		}

		public void Process(StateMachine.IStateContext context)
		{
			if (selectedCharacter == null)
			{
				Jellies.GuiManager.RequestGUIModeSwitch<NormalMode>();
				return;
			}
			foreach (CharacterControl characterControl in characterControls)
			{
				characterControl.Steer(selectedCharacter);
			}
		}

		/// <summary>
		/// A tool selected meanwhile has already set its own input mode, which is kept.
		/// </summary>
		public void Deactivate(StateMachine.IStateContext context)
		{
			if (selectedCharacter != null)
			{
				selectedCharacter.Selected = false;
			}
			selectedCharacter = null;
			Jellies.GuiManager.SetCharacterBarActive(false);
			if (Jellies.InputManager.Mode == WorldInputMode.CharacterControl)
			{
				Jellies.InputManager.Mode = WorldInputMode.Normal;
			}
		}

		/// <summary>
		/// A touch on the world that no character took ends character control.
		/// </summary>
		public void OnCameraPanStopped()
		{
			Jellies.GuiManager.RequestGUIModeSwitch<NormalMode>();
		}

		/// <summary>
		/// The character becomes the selected one and the camera follows it; touching the selected
		/// character again makes it greet again.
		/// </summary>
		public void OnCharacterSelected(JCharacterController character)
		{
			if (character == selectedCharacter)
			{
				character.Selected = true;
				return;
			}
			if (selectedCharacter != null)
			{
				selectedCharacter.Selected = false;
			}
			selectedCharacter = character;
			character.Selected = true;
			character.MakeCameraFollowThis();
		}

		/// <summary>
		/// The selected character stays selected only if it went along into the new realm.
		/// </summary>
		public void OnRealmChanged(int newRealmId)
		{
			if (selectedCharacter == null || selectedCharacter.Data.CurrentRealm != newRealmId)
			{
				Jellies.GuiManager.RequestGUIModeSwitch<NormalMode>();
			}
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
