using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Takes the touches that pass its condition, at its priority, for the gestures built on it. It
/// registers itself with the scene's touch input system.
/// </summary>
public class TouchReceiver
{
	public readonly TouchPriority Priority;
	public TouchInputSystem.TouchCondition condition;

	readonly List<TouchGesture> gestures = new List<TouchGesture>();
	readonly bool debugMode;
	bool enabled;

	public TouchReceiver(TouchPriority priority, TouchInputSystem.TouchCondition condition, bool enabled = true, bool debugMode = false)
	{
		Priority = priority;
		this.condition = condition;
		this.enabled = enabled;
		this.debugMode = debugMode;
		TouchInputSystem.system.AddReceiver(this);
	}

	public void AddGesture(TouchGesture gesture)
	{
		gestures.Add(gesture);
	}

	public void Enable()
	{
		enabled = true;
	}

	/// <summary>
	/// A disabled receiver sees no touches; its gestures keep what they hold.
	/// </summary>
	public void Disable()
	{
		enabled = false;
	}

	public void Tick()
	{
		foreach (TouchGesture gesture in gestures)
		{
			gesture.Tick();
		}
	}

	public void OnInput(List<TiTouch> touches)
	{
		if (!enabled)
		{
			return;
		}
		if (debugMode && touches.Count > 0)
		{
			Debug.Log("TouchReceiver " + Priority + ": " + touches.Count + " touches, first at " + touches[0].Position);
		}
		foreach (TouchGesture gesture in gestures)
		{
			gesture.OnUpdateInput(touches);
		}
	}

	public void ReleaseAll()
	{
		foreach (TouchGesture gesture in gestures)
		{
			gesture.Release();
		}
	}
}
