/*
 * Tracks one touch that presses on the receiver and reports it as a pan, with start, current and
 * previous positions in both raw and mapped form. OnUpdateInput claims the first press through
 * OnTouch. Each later update moves the current positions into the previous ones and reads new
 * ones. Release or cancel of the touch drops it and raises the release flag. The press, release
 * and cancel flags stay set until Tick clears them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class PanGesture : TouchGesture
{
	protected TiTouch touch;
	protected float touchTime;
	protected Vector2 startTouchPos;
	protected Vector2 startTouchPosRaw;
	protected Vector2 startOffset;
	protected Vector2 currentTouchPos;
	protected Vector2 currentTouchPosRaw;
	protected Vector2 previousTouchPos;
	protected Vector2 previousTouchPosRaw;

	/// <summary>
	/// Defaults to the raw touch position; every non-raw position field is produced through it.
	/// </summary>
	protected readonly PositionFunc positionFunc;
	/// <summary>
	/// Read once per press; startOffset is the gap between the mapped start and its value,
	/// subtracted from pan positions.
	/// </summary>
	protected readonly Func<Vector2> offsetFunc;

	protected bool pendingRelease;
	protected bool pendingPress;
	protected bool pendingCancel;

	public PanGesture (TouchReceiver receiver, PositionFunc positionFunc = null, Func<Vector2> offsetFunc = null) : base (receiver)
	{
		if (positionFunc == null) {
			this.positionFunc = (touch) => touch.Position;
		} else {
			this.positionFunc = positionFunc;
		}

		this.offsetFunc = offsetFunc;
	}

	public override void OnUpdateInput (List<TiTouch> touches)
	{
		if (touch == null) {
			// Watch for touches on the receiver
			TiTouch t = TouchInputSystem.FilterTouch (touches, receiver, TiTouchState.Press, false);
			if (t != null) {
				t.CurrentReceiver = receiver;
				touch = t;
				OnTouch (touch);
			}
		} else if (touch != null) {
			// Refresh touch ref
			previousTouchPosRaw = currentTouchPosRaw;
			previousTouchPos = currentTouchPos;
			currentTouchPosRaw = touch.Position;
			currentTouchPos = positionFunc (touch);

			// Only the touch is cleared, so the release frame still reports the last current and
			// previous positions.
			if (touch.IsReleased () || touch.IsCanceled ()) {
				touch = null;
				pendingRelease = true;
			}
		}

		// Eat all other touch points for ourselves
		TouchInputSystem.EatAdditionalTouches (touches, receiver, TiTouchState.Press);
	}

	void OnTouch (TiTouch touch)
	{
		this.touch = touch;

		// Maintain startTouchPos
		previousTouchPosRaw = currentTouchPosRaw = startTouchPosRaw = touch.Position;
		previousTouchPos = currentTouchPos = startTouchPos = positionFunc (touch);

		if (offsetFunc != null) {
			startOffset = startTouchPos - offsetFunc ();
		} else {
			startOffset = Vector2.zero;
		}

		// Make sure the touch is ours
		touch.CurrentReceiver = receiver;

		pendingPress = true;
		touchTime = Time.time;
	}

	// Used to clear events
	public override void Tick ()
	{
		pendingPress = false;
		pendingRelease = false;
		pendingCancel = false;
	}

	public float TouchTime ()
	{
		return touchTime;
	}

	public virtual bool PullIsPanning ()
	{
		return touch != null;
	}

	public virtual bool PullPressed ()
	{
		return pendingPress;
	}

	public bool PullReleased ()
	{
		return pendingRelease;
	}

	public bool PullCancel ()
	{
		return pendingCancel;
	}

	public Vector2 PullPanStartPositions ()
	{
		return startTouchPos;
	}

	public Vector2 PullRawPanStartPositions ()
	{
		return startTouchPosRaw;
	}

	public Vector2 PullPanPositions ()
	{
		// For example, a mapped start of (100,50) with offsetFunc returning (90,40) gives
		// startOffset (10,10), so a current position of (130,60) yields (120,50).
		return currentTouchPos - startOffset;
	}

	public Vector2 PullRawPanPositions ()
	{
		return currentTouchPosRaw;
	}

	public Vector2 PullPreviousPanPosition ()
	{
		return previousTouchPos - startOffset;
	}

	public Vector2 PullRawPreviousPanPosition ()
	{
		return previousTouchPosRaw;
	}

	public Vector2 PullTranslation ()
	{
		// Needs no offset adjustment, because startOffset cancels out of the difference.
		return currentTouchPos - previousTouchPos;
	}

	public Vector2 PullRawTranslation ()
	{
		return currentTouchPosRaw - previousTouchPosRaw;
	}

	/// <summary>
	/// Hands the touch back without returning it to the input system; passing false drops it
	/// without raising a release.
	/// </summary>
	public TiTouch ReleaseTouch (bool release = true)
	{
		TiTouch releasedTouch = touch;
		touch = null;

		if (release) {
			pendingRelease = true;
		}

		return releasedTouch;
	}

	public void TakeTouch (TiTouch newTouch)
	{
		if (touch != null) {
			// Cancel current touch
			Release ();
		}

		if (newTouch != null) {
			OnTouch (newTouch);
		}
	}

	public bool HasTouch ()
	{
		return touch != null;
	}

	public bool IsActive ()
	{
		// Stays true through the update in which a release is pending, so consumers see that final
		// update.
		return HasTouch () || pendingRelease;
	}

	/// <summary>
	/// Raises cancel if a touch was held or a release was still unread, and clears press and
	/// release so only the cancel is reported.
	/// </summary>
	public override void Release ()
	{
		if (touch != null) {
			TouchInputSystem.system.ReleaseTouch (touch);
			pendingCancel = true;
		} else if (pendingRelease) {
			pendingCancel = true;
		}

		touch = null;
		pendingPress = false;
		pendingRelease = false;
	}
}
