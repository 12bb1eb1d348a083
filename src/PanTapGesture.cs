using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pan that starts only once the finger has moved more than panThreshold from where it went
/// down, measured in the units of positionFunc's positions; a release before that is a tap.
/// </summary>
public class PanTapGesture : PanGesture
{
	readonly float panThreshold;
	bool panning;
	bool pendingPanPress;
	bool pendingTapRelease;
	bool pendingPanRelease;

	public PanTapGesture(TouchReceiver receiver, float panThreshold, PositionFunc positionFunc = null, Func<Vector2> offsetFunc = null) : base(receiver, positionFunc, offsetFunc)
	{
		this.panThreshold = panThreshold;
	}

	public override void OnUpdateInput(List<TiTouch> touches)
	{
		bool hadTouch = HasTouch();
		base.OnUpdateInput(touches);
		if ((HasTouch() || hadTouch) && !panning && (currentTouchPos - startTouchPos).magnitude > panThreshold)
		{
			panning = true;
			pendingPanPress = true;
		}
		if (hadTouch && !HasTouch())
		{
			if (panning)
			{
				pendingPanRelease = true;
			}
			else
			{
				pendingTapRelease = true;
			}
			panning = false;
		}
	}

	public override void Tick()
	{
		base.Tick();
		pendingPanPress = false;
		pendingTapRelease = false;
		pendingPanRelease = false;
	}

	public override bool PullIsPanning()
	{
		return HasTouch() && panning;
	}

	/// <summary>
	/// The pan started this frame.
	/// </summary>
	public override bool PullPressed()
	{
		return pendingPanPress;
	}

	/// <summary>
	/// The finger went down this frame.
	/// </summary>
	public bool PullTapPressed()
	{
		return base.PullPressed();
	}

	public bool PullTapReleased()
	{
		return pendingTapRelease;
	}

	public bool PullPanReleased()
	{
		return pendingPanRelease;
	}

	public override void Release()
	{
		base.Release();
		panning = false;
		pendingPanPress = false;
		pendingTapRelease = false;
		pendingPanRelease = false;
	}
}
