using UnityEngine;

/// <summary>
/// The pooled popup shown above a door while a character stands at it (DoorObject); pressing it
/// takes the characters through the door.
/// </summary>
public class DoorPopup : MasterBehaviour, IReusable
{
	public void Show(DoorObject door, Vector3 position)
	{
		throw new System.NotImplementedException();
	}

	public void Hide()
	{
		throw new System.NotImplementedException();
	}

	public void PrepareForReuse()
	{
		throw new System.NotImplementedException();
	}
}
