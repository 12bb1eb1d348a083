/*
 * Callback interface for GUI events such as a camera pan stopping, a character being selected and
 * the realm changing.
 */
namespace JellyGUI
{
	//! \brief Interface defining GUI events
	//! 
	public interface IEventHandler
	{

		void OnCameraPanStopped();
		void OnCharacterSelected(JCharacterController character);
		void OnRealmChanged(int newRealmId);
		void OnCloseButton();
		void OnOpenAlbumButton();
		void OnPostRender();

	}
	
}
