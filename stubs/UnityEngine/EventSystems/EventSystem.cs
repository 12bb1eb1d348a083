// Stand-in for UnityEngine.EventSystems.EventSystem: the UI's event system. No scene has one, so
// current stays null.
namespace UnityEngine.EventSystems
{
	public class EventSystem : MonoBehaviour
	{
		public static EventSystem current { get; }

		public bool alreadySelecting { get; }
	}
}
