using System;

/// <summary>
/// A value computed at most once per frame (World.PlayTime, MovingPlatform's per-frame velocity):
/// reading it runs the compute function on the first read of a frame; setting it overrides the
/// value.
/// </summary>
public class FrameCached<T>
{
	readonly Func<T> compute;

	public FrameCached(Func<T> compute)
	{
		this.compute = compute;
	}

	public T Value
	{
		get { throw new System.NotImplementedException(); }
		set { throw new System.NotImplementedException(); }
	}
}
