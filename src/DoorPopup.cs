using UnityEngine;

/// <summary>
/// The pooled popup shown above a door while a character stands at it (DoorObject); pressing it
/// takes the characters through the door.
/// </summary>
public class DoorPopup : BaseButton, IReusable
{
	DoorObject door;

	public void Show(DoorObject door, Vector3 position)
	{
		this.door = door;
		transform.position = position;
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void PrepareForReuse()
	{
		door = null;
	}

	public override void PerformAction()
	{
		door.OnButtonPressed();
	}
}
