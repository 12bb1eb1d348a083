/*
 * Base behaviour for inventory entries that eases toward a target local position each Tick,
 * snapping instead when first placed, inactive or asked to be immediate. Hiding switches the whole
 * GameObject off, while selection, scale target and pan gesture are plain stored values for
 * subclasses to use.
 */
using UnityEngine;

public class InventoryItem : SingleMasterBehaviour<InventoryItem>
{
	private bool selected;
	protected PanTapGesture pan;
	private Vector3 targetLocalPosition;
	private bool initialPositionSet;
	public float GuiZPos;
	protected bool hidden;
	protected float targetScale = 1f;

	public void SetLocalPosition(Vector3 position, bool immediate = false)
	{
		targetLocalPosition = position;
		// Only these snapping placements call DidUpdatePostion; eased moves through Tick do not.
		if (!gameObject.activeSelf || immediate || !initialPositionSet)
		{
			transform.localPosition = targetLocalPosition;
			initialPositionSet = true;
			DidUpdatePostion();
		}
	}

	protected virtual void DidUpdatePostion()
	{
	}

	public virtual bool Selected
	{
		get
		{
			return selected;
		}
		set
		{
			selected = value;
		}
	}

	public virtual Bounds Bounds
	{
		get
		{
			Bounds bounds = gameObject.TotalBounds();
			return bounds;
		}
	}

	public virtual PanTapGesture Pan
	{
		get
		{
			return pan;
		}
		set
		{
			pan = value;
		}
	}

	public virtual void SetTargetScale(float targetScale)
	{
		this.targetScale = targetScale;
	}

	public virtual void SetHidden(bool hidden)
	{
		this.hidden = hidden;
		gameObject.SetActive(!hidden);
	}

	public bool IsHidden()
	{
		return hidden;
	}

	public override void Tick()
	{
		float delta = Vec2.New(transform.localPosition - targetLocalPosition).sqrMagnitude;
		// Above a squared distance of 0.0001 (about 0.01 units) the item eases with z held at
		// target z plus 1; once closer it snaps exactly, restoring the target z.
		if (delta > 0.0001f)
		{
			Vector3 desiredPosition = Vector3.Lerp(transform.localPosition, targetLocalPosition, Time.deltaTime * 5);
			desiredPosition.z = targetLocalPosition.z + 1f;
			transform.localPosition = desiredPosition;
		}
		else if (!Mathf.Approximately(delta, 0))
		{
			transform.localPosition = targetLocalPosition;
		}
	}

	public virtual Vector3 PanOffsetFromPan(PanGesture pan)
	{
		return Vector3.zero;
	}

	public virtual void SetPanOffset(Vector3 panOffset)
	{
	}
}
