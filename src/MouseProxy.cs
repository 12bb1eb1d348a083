/*
 * Turns the left mouse button into one TiTouch with id 0: a press starts it, holding moves it,
 * letting go marks it released, and the next Update drops it. Update returns true only when it
 * submitted the touch to a running system.
 */
using UnityEngine;

/// <summary>
/// The mouse's left button as a single touch, for a desktop.
/// </summary>
public class MouseProxy : TouchInputSystem.InputProxy
{
	readonly TouchInputSystem system;
	TiTouch touch;
	bool ignored;

	public MouseProxy(TouchInputSystem system)
	{
		this.system = system;
	}

	public bool Update(bool allowNewTouches = true)
	{
		if (touch != null && (touch.IsReleased() || touch.IsCanceled()))
		{
			touch = null;
		}
		Vector2 position = Input.mousePosition;
		if (touch == null)
		{
			if (Input.GetMouseButtonDown(0) && allowNewTouches && !ignored)
			{
				touch = new TiTouch(0, position);
			}
		}
		else
		{
			touch.Position = position;
			touch.State = Input.GetMouseButton(0) ? TiTouchState.Hold : TiTouchState.Release;
		}
		if (!Input.GetMouseButton(0))
		{
			ignored = false;
		}
		if (touch == null || !system.IsRunning())
		{
			return false;
		}
		system.SubmitTouch(touch);
		return true;
	}

	public void ReleaseAllTouches()
	{
		if (touch != null)
		{
			ReleaseTouch(touch);
		}
	}

	public void ReleaseTouch(TiTouch released)
	{
		if (released == touch)
		{
			touch = null;
			// Blocks new touches until the button is let go, so the press that was cut off cannot
			// start a touch again.
			ignored = true;
		}
	}
}
