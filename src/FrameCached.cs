using System;
using UnityEngine;

/// <summary>
/// A value computed at most once per frame (World.PlayTime, MovingPlatform's per-frame velocity):
/// reading it runs the compute function on the first read of a frame; setting it overrides the
/// value.
/// </summary>
public class FrameCached<T>
{
	readonly Func<T> compute;
	T value;
	int frame = -1;

	public FrameCached(Func<T> compute)
	{
		this.compute = compute;
	}

	public T Value
	{
		get
		{
			if (frame != Time.frameCount)
			{
				// The frame is marked before computing, so a compute function that reads Value
				// gets the previous value.
				frame = Time.frameCount;
				value = compute();
			}
			return value;
		}
		set
		{
			this.value = value;
			frame = Time.frameCount;
		}
	}
}
