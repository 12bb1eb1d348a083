using UnityEngine;

/// <summary>
/// A scripted finger: down at From, moved to To over Duration seconds, then lifted.
/// </summary>
public class FakeTouch
{
	public Vector2 From;
	public Vector2 To;
	public float Duration;
}
