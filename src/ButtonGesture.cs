using System.Collections.Generic;

/// <summary>
/// A button press: a finger that goes down on the button, whichever receiver took it, is held
/// while it stays on the button, and a release on the button is reported until Tick.
/// </summary>
public class ButtonGesture : TouchGesture
{
	TiTouch touch;
	bool pressed;
	bool pendingRelease;

	public ButtonGesture(TouchReceiver receiver) : base(receiver)
	{
	}

	public override void OnUpdateInput(List<TiTouch> touches)
	{
		if (touch == null)
		{
			touch = TouchInputSystem.FilterTouch(touches, receiver, TiTouchState.Press, true);
			if (touch != null && touch.CurrentReceiver == null)
			{
				touch.CurrentReceiver = receiver;
			}
		}
		if (touch != null)
		{
			pressed = receiver.condition == null || receiver.condition(touch);
			if (touch.IsReleased() || touch.IsCanceled())
			{
				pendingRelease = pressed && touch.IsReleased();
				pressed = false;
				touch = null;
			}
		}
	}

	public override void Tick()
	{
		pendingRelease = false;
	}

	public bool PullIsPressed()
	{
		return pressed;
	}

	public bool PullReleased()
	{
		return pendingRelease;
	}

	public override void Release()
	{
		if (touch != null)
		{
			TouchInputSystem.system.ReleaseTouch(touch);
		}
		touch = null;
		pressed = false;
		pendingRelease = false;
	}
}
