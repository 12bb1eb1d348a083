/*
 * Recognizes a tap: a press on the receiver that is released within TAP_DURATION seconds and
 * within 50 units of its raw start position. A tap sets a flag and a mapped position, which
 * PullTap and PullTapPosition report until Tick clears the flag.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class TapGesture : TouchGesture
{
	const float TAP_DURATION = 0.42f;
	const float DUBBLE_TAP_DURATION = 0.64f;

	TiTouch touch;
	float touchTime;

	bool pendingTap;
	public Vector2 tapPosition;

	PositionFunc positionFunc;

	Vector2 touchStartPos;

	public TapGesture (TouchReceiver receiver, PositionFunc positionFunc = null) : base (receiver)
	{
		if (positionFunc == null) {
			this.positionFunc = (touch) => touch.Position;
		} else {
			this.positionFunc = positionFunc;
		}
	}

	public override void OnUpdateInput (List<TiTouch> touches)
	{
		if (touch == null) {
			// Watch for touches on the receiver
			TiTouch t = TouchInputSystem.FilterTouch (touches, receiver, TiTouchState.Press, false);
			if (t != null) {
				t.CurrentReceiver = receiver;
				touch = t;
				touchTime = Time.time;
				touchStartPos = touch.Position;
			}
		} else if (touch != null) {
			if (touch.IsReleased ()) {
				// For example, a press at time 1.00 released at 1.30 after moving 20 units gives
				// 0.30 < 0.42, so it counts as a tap. A release at 1.50 fails the check, but the
				// touch is still dropped.
				if (Time.time - touchTime < TAP_DURATION) {
					// Distance is checked on raw positions, while the reported tapPosition goes
					// through positionFunc.
					if ((touchStartPos - touch.Position).magnitude < 50f) {
						pendingTap = true;
						tapPosition = positionFunc (touch);
					}
				}

				touch = null;
			}
		}

		// Eat all other touch points for ourselves
		TouchInputSystem.EatAdditionalTouches (touches, receiver, TiTouchState.Press);
	}

	// Used to clear events
	public override void Tick ()
	{
		pendingTap = false;
	}

	public bool PullTap ()
	{
		return pendingTap;
	}

	public Vector2 PullTapPosition ()
	{
		return tapPosition;
	}

	public override void Release ()
	{
		if (touch != null) {
			TouchInputSystem.system.ReleaseTouch (touch);
		}

		pendingTap = false;
		touch = null;
	}
}
