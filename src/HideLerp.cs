/*
 * Moves a transform between an original and a hidden local position: SetHidden records the target
 * and snaps unless animated, and Tick eases toward the target by deltaTime times 5.
 */
using UnityEngine;

public class HideLerp : SubComponent
{
	private bool hidden;

	public Vector3 HiddenLocalPosition, OriginalLocalPosition;
	public Transform HiddenTransform;

	Transform GetHiddenTransform()
	{
		// Without an assigned transform the component's own transform is used and cached.
		if (HiddenTransform == null)
		{
			HiddenTransform = transform;
		}
		return HiddenTransform;
	}

	public void SetHidden(bool hidden, bool animated = false)
	{
		this.hidden = hidden;
		if (!animated)
		{
			GetHiddenTransform().localPosition = LocalPositionWhenHidden(hidden);
		}
	}

	private Vector3 LocalPositionWhenHidden(bool hidden)
	{
		return (hidden ? HiddenLocalPosition : OriginalLocalPosition);
	}

	public override void Tick()
	{
		GetHiddenTransform().localPosition = Vector3.Lerp(GetHiddenTransform().localPosition, LocalPositionWhenHidden(hidden), Time.deltaTime * 5);
	}
}
