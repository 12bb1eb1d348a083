/*
 * Lays out a toolbar along the bottom of the GUI camera view: left items packed from the left
 * edge, right items from the right edge, the scroll ball centred in the gap and a background plate
 * stretched across it. Setup must run LayoutItems before recording the original position, and
 * LateSetup then selects the default item and pushes its compound type to the draw item. All
 * selection paths go through SelectItem, where null falls back to DefualtItem, and a marker is
 * reparented onto the chosen item and spun each Tick. Hiding either slides single parts through
 * their HideLerp components or eases the whole toolbar down toward TargetPosition.
 */
using System;
using UnityEngine;

public class GuiToolbar : MasterBehaviour
{
	public GuiItem[] LeftItems;
	public GuiItem[] RightItems;
	public GuiScrollBall ScrollBall;
	public ToolbarBackgroundPlate BackgroundPlate;
	public GameObject ActiveMarker;

	public Rect LeftBounds;
	public Rect RightBounds;
	public Rect BackgroundBounds;

	public Inventory Inventory;
	public InventoryToggleItem InventoryToggle;

	public GuiItem DefualtItem;

	public Material guiItemMaterial;

	Quaternion ActiveMarkerTargetRotation;

	GuiItem selectedItem;
	public GuiItem SelectedItem
	{
		get { return selectedItem; }
	}

	Vector3 TargetPosition;
	Vector3 originalPosition;


	/// <summary>
	/// With hideScrollBall false, items and plate hide one by one and the ball stays; with true,
	/// the whole toolbar drops by the ball height plus 0.5, e.g. a height of 2 moves it 2.5 down,
	/// and only a non-animated call snaps it.
	/// </summary>
	public void SetHidden(bool hidden, bool animated = false, bool hideScrollBall = true)
	{
		if (!hideScrollBall)
		{
			foreach (GuiItem item in LeftItems)
			{
				item.HideLerp.SetHidden(hidden, animated);
			}

			BackgroundPlate.HideLerp.SetHidden(hidden, animated);

			foreach (GuiItem item in RightItems)
			{
				item.HideLerp.SetHidden(hidden, animated);
			}
		} else {
			// The offset is taken from originalPosition, which is only set in Setup, so this must
			// not be called before Setup.
			Vector3 off = originalPosition;
			off.y -= ScrollBall.gameObject.TotalBounds().size.y + 0.5f;
			TargetPosition = hidden ? off : originalPosition;
			if (!animated)
				transform.position = TargetPosition;
		}
	}

	public void SetLeftSideHidden(bool hidden, bool animated = false)
	{
		foreach (GuiItem item in LeftItems)
		{
			item.HideLerp.SetHidden(hidden, animated);
		}

		ScrollBall.HideLerp.SetHidden(hidden, animated);

		BackgroundPlate.HideLerp.SetHidden(hidden, animated);
	}

	public void SetRightSideHidden(bool hidden, bool animated = false)
	{
		foreach (GuiItem item in RightItems)
		{
			item.HideLerp.SetHidden(hidden, animated);
		}
	}

	public void SelectItem(GuiItem nextItem)
	{
		// Re-selecting the current item does nothing, so Selected flags and the marker are not
		// reset.
		if (selectedItem == nextItem) return;

		if (selectedItem != null)
			selectedItem.Selected = false;

		// A null request means the default item, so DefualtItem must be set; an item that
		// WantsToBeDefualt becomes the new default and later deselections return to it.
		if (nextItem == null)
			nextItem = DefualtItem;
		if (nextItem.WantsToBeDefualt)
			DefualtItem = nextItem;

		nextItem.Selected = true;

		ActiveMarker.SetActive(true);
		if (nextItem.ActiveMarkerMesh != null)
		{
			ActiveMarker.GetComponent<MeshFilter>().mesh = nextItem.ActiveMarkerMesh;
		}

		// The marker's old local position is re-applied after reparenting, so it keeps the same
		// offset inside the newly selected item.
		Vector3 oldPosition = ActiveMarker.transform.localPosition;
		ActiveMarker.transform.parent = nextItem.transform;
		ActiveMarker.transform.localPosition = oldPosition;
		selectedItem = nextItem;
	}

	bool active;

	public bool Active
	{
		get { return active; }
		set
		{
			active = value;
			foreach (GuiItem item in LeftItems)
			{
				item.Active = active;
			}
			foreach (GuiItem item in RightItems)
			{
				item.Active = active;
			}
			// The ball only reacts to true, releasing its touches.
			ScrollBall.Active = active;
		}
	}

	Vector3 HiddenOffset()
	{
		return Vector3.down * (ScrollBall.gameObject.TotalBounds().size.y + 0.5f);
	}

	/// <summary>
	/// A point belongs to the toolbar if it lies in the plate, either item strip, or the inventory.
	/// </summary>
	public bool HitTest(Vector2 guiCameraPosition)
	{
		return BackgroundBounds.HitTest(guiCameraPosition)
			|| LeftBounds.HitTest(guiCameraPosition)
			|| RightBounds.HitTest(guiCameraPosition)
			|| Inventory.HitTest(guiCameraPosition);
	}

	/// <summary>
	/// Positions are local to the frustum's bottom-left corner: left items with widths 1 and 2 get
	/// centres x 0.5 and 2, leaving start.x at 3, and right items are packed the same way leftward
	/// from the right edge.
	/// </summary>
	public void LayoutItems()
	{
		Vector2 bl = ScreenAlign.FrustumBottomLeft(Jellies.GuiManager.Camera);
		Vector2 tr = ScreenAlign.FrustumTopRight(Jellies.GuiManager.Camera);

		Vector2 start = bl;
		transform.position = start;

		start = Vector2.zero;
		Vector3 hiddenOffset = HiddenOffset();
			foreach (GuiItem item in LeftItems)
			{
				Bounds bounds = item.Bounds;
				item.LocalPosition = item.HideLerp.OriginalLocalPosition = new Vector3(
					start.x + bounds.extents.x,
					start.y + bounds.extents.y,
					item.transform.position.z
				);
				item.HideLerp.HiddenLocalPosition = item.HideLerp.OriginalLocalPosition + hiddenOffset;
				start.x += bounds.size.x;
				item.Toolbar = this;
			}

		Vector2 end = Vector2.zero;
		end.x = tr.x - bl.x;
			foreach (GuiItem item in RightItems)
			{
				Bounds bounds = item.Bounds;
				item.LocalPosition = item.HideLerp.OriginalLocalPosition = new Vector3(
					end.x - bounds.extents.x,
					end.y + bounds.extents.y,
					item.transform.position.z
				);
				item.HideLerp.HiddenLocalPosition = item.HideLerp.OriginalLocalPosition + hiddenOffset;
				end.x -= bounds.size.x;
				item.Toolbar = this;
			}

			// Strip height comes from the first left item, so LeftItems must not be empty.
			float Height = LeftItems[0].Bounds.size.y;
			RightBounds = new Rect(bl.x + end.x, bl.y, (tr.x - (bl.x + end.x)), Height);
			LeftBounds = new Rect(bl.x, bl.y, start.x, Height);

			Bounds scrollBallBounds = ScrollBall.gameObject.TotalBounds();
			// The ball is scaled so its width fills the gap between the two strips, e.g. a gap of
			// 4 and a ball 2 wide give ratio 2, still limited by its MaxScale; it is lifted by
			// 0.125 of its half-height times that ratio.
			float totalDif = (end - start).x;
			float ratio = totalDif / scrollBallBounds.size.x;

			Vector2 scrollBallPosition = (start + end) / 2;
			scrollBallPosition.y += 0.125f * scrollBallBounds.extents.y * ratio;

			ScrollBall.HideLerp.OriginalLocalPosition = ScrollBall.LocalPosition = new Vector3(
				scrollBallPosition.x,
				scrollBallPosition.y,
				ScrollBall.LocalPosition.z
			);
			ScrollBall.HideLerp.HiddenLocalPosition = ScrollBall.HideLerp.OriginalLocalPosition + hiddenOffset;
			ScrollBall.Scale = ratio;

		// The plate is scaled uniformly to the gap width and keeps its current local y offset on
		// top of the ball's y.
		float ScaleTo = totalDif;
		Vector3 to = BackgroundPlate.gameObject.TotalBounds().size;
			ratio = ScaleTo / to.x;
			BackgroundPlate.transform.localPosition = BackgroundPlate.HideLerp.OriginalLocalPosition = new Vector3(
				scrollBallPosition.x,
				scrollBallPosition.y + BackgroundPlate.transform.localPosition.y,
				ScrollBall.LocalPosition.z
			);
			BackgroundPlate.HideLerp.HiddenLocalPosition = BackgroundPlate.HideLerp.OriginalLocalPosition + hiddenOffset;
			BackgroundPlate.transform.localScale = new Vector3(ratio, ratio, ratio);
			Bounds backgroundPlateBounds = BackgroundPlate.gameObject.TotalBounds();
			// Measured after scaling so hit tests match what is drawn.
			BackgroundBounds = new Rect(backgroundPlateBounds.min, backgroundPlateBounds.size);
	}

	public override void Init()
	{
	}

	public override void Setup()
	{
		ActiveMarker.SetActive(false);
		LayoutItems();
		// Captured after LayoutItems has moved the toolbar to the bottom-left corner; SetHidden
		// offsets from this value.
		TargetPosition = originalPosition = transform.position;
	}

	public override void LateSetup()
	{
		SelectItem(DefualtItem);
		Jellies.GuiManager.DrawItem.DrawCompoundType = GetSelectedCompoundType();
	}

	public override void Tick()
	{
		ActiveMarkerTargetRotation = Quaternion.Euler(0, 180, Time.time * 50);
		ActiveMarker.transform.rotation = Quaternion.Slerp(ActiveMarker.transform.rotation, ActiveMarkerTargetRotation, Time.deltaTime * 5);
		// Eases the toolbar toward TargetPosition by deltaTime times 5 each frame, which animates
		// SetHidden calls made with animated true.
		transform.position = Vector3.Lerp(transform.position, TargetPosition, Time.deltaTime * 5);
	}

	#region Item toggling

	public void DeselectItem()
	{
		SelectItem(null);
	}

	public void DeselectWithCompletion(Action completion)
	{
		// The current item is closed before the switch, so selectedItem must not be null here.
		selectedItem.CloseWithCompletion(completion);
		SelectItem(null);
	}

	public void DeselectItem(GuiItem item)
	{
		if (item != selectedItem)
			return;
		SelectItem(null);
	}

	public void ItemDeselected(GuiItem item)
	{
		if (selectedItem == item)
			SelectItem(null);
	}

	public bool IsItemSelected(GuiItem item)
	{
		return selectedItem == item;
	}

	public void ToggleItemSelected(GuiItem item)
	{
		// Toggling the selected item selects null, which resolves to the default item; when the
		// item is the default, it ends up selected again.
		bool selecting = selectedItem != item;
		if (selecting)
		{
			SelectItem(item);
		}
		else
		{
			SelectItem(null);
		}
	}

	#endregion

	public CompoundType GetSelectedCompoundType()
	{
		if (selectedItem == null)
			return CompoundType.None;
		return selectedItem.GetCompoundType();
	}

	public JObjectType GetSelectedObjectType()
	{
		if (selectedItem == null)
			return JObjectType.None;
		return selectedItem.GetObjectType();
	}
	
	public void SelectDefaultItem()
	{
		SelectItem(DefualtItem);
	}
}
