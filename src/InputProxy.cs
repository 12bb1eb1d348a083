using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Turns the device's touches into TiTouches: a finger is Press on its first frame, then Hold,
/// then Release or Cancel for one frame.
/// </summary>
public class InputProxy : TouchInputSystem.InputProxy
{
	readonly TouchInputSystem system;
	readonly Dictionary<int, TiTouch> touches = new Dictionary<int, TiTouch>();
	/// <summary>Fingers still down whose touches were released: they are ignored until lifted.</summary>
	readonly HashSet<int> ignored = new HashSet<int>();

	public InputProxy(TouchInputSystem system)
	{
		this.system = system;
	}

	public bool Update(bool allowNewTouches = true)
	{
		foreach (int finger in new List<int>(touches.Keys))
		{
			TiTouchState state = touches[finger].State;
			if (state == TiTouchState.Release || state == TiTouchState.Cancel)
			{
				touches.Remove(finger);
			}
		}
		HashSet<int> down = new HashSet<int>();
		foreach (Touch t in Input.touches)
		{
			down.Add(t.fingerId);
			if (ignored.Contains(t.fingerId))
			{
				continue;
			}
			TiTouch touch;
			if (!touches.TryGetValue(t.fingerId, out touch))
			{
				if (!allowNewTouches || t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
				{
					ignored.Add(t.fingerId);
					continue;
				}
				touch = new TiTouch(t.fingerId, t.position);
				touches[t.fingerId] = touch;
				continue;
			}
			touch.Position = t.position;
			touch.State = t.phase == TouchPhase.Ended ? TiTouchState.Release : t.phase == TouchPhase.Canceled ? TiTouchState.Cancel : TiTouchState.Hold;
		}
		ignored.IntersectWith(down);
		if (!system.IsRunning())
		{
			return false;
		}
		foreach (TiTouch touch in touches.Values)
		{
			system.SubmitTouch(touch);
		}
		return touches.Count > 0;
	}

	public void ReleaseAllTouches()
	{
		foreach (int finger in touches.Keys)
		{
			ignored.Add(finger);
		}
		touches.Clear();
	}

	public void ReleaseTouch(TiTouch touch)
	{
		if (touches.Remove(touch.FingerId))
		{
			ignored.Add(touch.FingerId);
		}
	}
}
