using UnityEngine;

/// <summary>
/// The sections of one realm (Realm.SectionManager): finds the section holding a world position,
/// loading or creating it when needed, and saves the sections changed since the last save.
/// </summary>
public class SectionManager
{
	/// <summary>
	/// The section that holds the position; never null.
	/// </summary>
	public Section SectionAtPosition(Vector2 position)
	{
		throw new System.NotImplementedException();
	}

	public void SaveDirtySections()
	{
		throw new System.NotImplementedException();
	}
}
