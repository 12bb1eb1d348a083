using UnityEngine;

/// <summary>
/// One dot under the world grid; the dot of the page in view is selected.
/// </summary>
public class PageIndicator : MonoBehaviour
{
	public bool Selected { get; set; }
}
