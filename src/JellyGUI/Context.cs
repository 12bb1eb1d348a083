using UnityEngine;

namespace JellyGUI
{
	/// <summary>
	/// What the GUI modes share: the character selected last and the photo waiting to be placed.
	/// </summary>
	public class Context : StateMachine.IStateContext
	{
		public JCharacterController LastSelectedCharacter;
		public Texture2D PhotoToPlace;
	}
}
