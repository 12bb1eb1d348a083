/*
 * Plays queued FakeTouch scripts one at a time as touch id 0: each Update moves the touch from
 * From toward To and submits it until it releases.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays scripted touches one after the other, in place of the device's.
/// </summary>
public class FakeInputProxy : TouchInputSystem.InputProxy
{
	readonly TouchInputSystem system;
	readonly Queue<FakeTouch> queue = new Queue<FakeTouch>();
	FakeTouch playing;
	TiTouch touch;
	float startTime;

	public FakeInputProxy(TouchInputSystem system)
	{
		this.system = system;
	}

	public void AddFakeTouch(FakeTouch fakeTouch)
	{
		queue.Enqueue(fakeTouch);
	}

	public bool Update(bool allowNewTouches = true)
	{
		// A release submitted in the last Update ends the script, so the next queued one can start
		// in this same call.
		if (touch != null && touch.IsReleased())
		{
			touch = null;
			playing = null;
		}
		if (playing == null)
		{
			if (queue.Count == 0 || !allowNewTouches)
			{
				return false;
			}
			playing = queue.Dequeue();
			touch = new TiTouch(0, playing.From);
			startTime = Time.time;
		}
		else if (touch != null)
		{
			// Zero duration jumps straight to To and releases; with Duration 2, one second in, the
			// touch is held halfway.
			float progress = playing.Duration > 0f ? (Time.time - startTime) / playing.Duration : 1f;
			touch.Position = Vector2.Lerp(playing.From, playing.To, progress);
			touch.State = progress >= 1f ? TiTouchState.Release : TiTouchState.Hold;
		}
		// While the system is stopped nothing is submitted, but the script's clock keeps running.
		if (touch == null || !system.IsRunning())
		{
			return false;
		}
		system.SubmitTouch(touch);
		return true;
	}

	public void ReleaseAllTouches()
	{
		touch = null;
		playing = null;
	}

	public void ReleaseTouch(TiTouch released)
	{
		if (released == touch)
		{
			touch = null;
			playing = null;
		}
	}
}
