using UnityEngine;

/// <summary>
/// Button to the downloaded blocks content.
/// </summary>
public class MyBlocksButton : MonoBehaviour
{
	/// <summary>
	/// The downloaded blocks content is not part of this program, so the button never shows.
	/// </summary>
	public static bool ShouldExist()
	{
		return false;
	}
}
