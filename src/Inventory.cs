/*
 * Runs an inventory panel that slides along x between ActiveX and InactiveX and holds tabbed lists
 * built from the inventory manager. LateSetup must call the tabs' pre-setup, snap the panel to
 * inactive, fill the lists, then call post-setup, in that order. Tick eases the panel toward
 * targetPosition and, once it settles while inactive, hides the selected list and stops spinning
 * the marker. Selecting an item reparents the marker onto it, updates the draw item's compound
 * type and plays a selection sound.
 */
using System.Collections.Generic;
using UnityEngine;

public class Inventory : MasterBehaviour
{
	public GameObject ActiveMarker;
	public InventoryTabs InventoryTabs;

	InventoryItem				selectedInventoryItem;
	Quaternion					ActiveMarkerTargetRotation;

	public float				ActiveX;
	public float				InactiveX;

	public bool					active;
	public bool					hidden;

	Vector3						targetPosition;

	public Rect Bounds
	{
		get
		{
			Bounds bounds = gameObject.TotalBounds();
			Rect res = new Rect(bounds.min, bounds.size);
			return res;
		}
	}

	public override void LateSetup()
	{
		InventoryTabs.PreInventorySetup(this);

		targetPosition = transform.position;

		SetActive(false, true);

		CreateListsFromInventory();

		InventoryTabs.PostInventorySetup();
	}

	public override void Tick()
	{
		// A squared distance of 0.001 means the panel is within about 0.03 units and counts as
		// settled.
		if ((transform.position - targetPosition).sqrMagnitude > 0.001f)
		{
			Vector3 desired = Vector3.Lerp(transform.position, targetPosition, Time.deltaTime * 8);
			transform.position = desired;
		} else if (!active && !hidden)
		{
			SetHidden(true);
		}

		if (hidden)
			return;

		UpdateActiveMarkerPosition();
	}

	public bool HitTest(Vector2 guiCameraPosition)
	{
		return InventoryTabs.GetBounds().HitTest(guiCameraPosition) || InventoryTabs.GetCurrentListBounds().HitTest(guiCameraPosition);
	}

	public void SetActive(bool active, bool immediate = false)
	{
		// Only x changes; y and z keep the values captured from the transform in LateSetup.
		targetPosition.x = active ? ActiveX : InactiveX;
		if (immediate)
		{
			transform.position = targetPosition;
		}
		this.active = active;
		// Every call unhides the list, and Tick hides it again once an inactive panel has settled.
		SetHidden(false);
	}

	public bool IsActive()
	{
		return active;
	}

	public void SetSelectedInventoryItem(InventoryItem inventoryItem, bool selectByDragging = false)
	{
		// Compared before assigning so the sound plays only when the selection really changes.
		bool sameItem = inventoryItem == selectedInventoryItem;
		selectedInventoryItem = inventoryItem;
		ActiveMarker.SetActive(inventoryItem != null);
		if (inventoryItem != null)
		{
			ActiveMarker.transform.parent = selectedInventoryItem.transform;
			ActiveMarker.transform.localPosition = new Vector3(0, 0, 0.25f);

			CompoundType type = GetCompoundType();
			// A non-jelly item leaves the draw item's compound type unchanged, so the last jelly
			// type stays drawable.
			if (type != CompoundType.None)
			{
				Jellies.GuiManager.DrawItem.DrawCompoundType = type;
			}
			if (!selectByDragging && !sameItem)
			{
				if (type != CompoundType.None)
				{
					Jellies.Audio.PlayEffect(SingleMasterBehaviour<JelliesAudioHubGame>.Instance.JellyWakeUp, 1, -1);
				}
				else
				{
					Jellies.Audio.PlayEffect(SingleMasterBehaviour<JelliesAudioHubGame>.Instance.SelectItemInInventory, 1, -1);
				}
			}
		}
		else
		{
			// Parking the marker back under the inventory keeps it from following a removed or
			// cleared item.
			ActiveMarker.transform.parent = transform;
		}
	}

	public void AddInventoryItem(JellyType type, bool relayout = true)
	{
		InventoryTab tab = InventoryTabs.GetTabForCategory(InventoryCategory.Blocks);
		// A single jelly becomes a compound with its other three slots set to None.
		tab.List.AddInventoryItem(new CompoundType(type, JellyType.None, JellyType.None, JellyType.None), relayout);
		// Callers adding many items pass false and lay the tabs out once at the end.
		if (relayout)
			InventoryTabs.Layout();
	}

	public void AddInventoryItem(JObjectType type, bool relayout = true)
	{
		JObjectBlueprint blueprint = Jellies.JObjects.BlueprintForType(type);
		InventoryTab tab = InventoryTabs.GetTabForCategory(blueprint.InventoryCategory);
		tab.List.AddInventoryItem(type, relayout);
		if (relayout)
			InventoryTabs.Layout();
	}

	public void UpdatePatternedItems(List<CompoundType> newPatternedItems)
	{
		InventoryTab tab = InventoryTabs.GetTabForCategory(InventoryCategory.PatternedBlocks);
		tab.List.UpdatePatternedItems(newPatternedItems);
		InventoryTabs.Layout();
	}

	public CompoundType GetCompoundType()
	{
		InventoryJellyItem jelly = selectedInventoryItem as InventoryJellyItem;
		if (jelly != null)
		{
			return jelly.GetCompoundType();
		}
		return CompoundType.None;
	}

	public JObjectType GetObjectType()
	{
		InventoryObjectItem obj = selectedInventoryItem as InventoryObjectItem;
		if (obj != null)
		{
			return obj.Type;
		}
		return JObjectType.None;
	}

	void UpdateActiveMarkerPosition()
	{
		ActiveMarkerTargetRotation = Quaternion.Euler(0, 180, Time.time * -50);
		ActiveMarker.transform.rotation = Quaternion.Slerp(ActiveMarker.transform.rotation, ActiveMarkerTargetRotation, Time.deltaTime * 5);
	}

	void SetHidden(bool hidden)
	{
		this.hidden = hidden;
		InventoryList list = InventoryTabs.GetListForSelectedTab();
		if (list != null)
		{
			list.SetActive(!hidden);
		}
	}

	// INVENTORY

	private void CreateListsFromInventory()
	{
		// Items are added without relayout, then the tabs and every list are laid out once after
		// all are added.
		List<JellyType> jellyTypes = Jellies.InventoryManager.JellyTypes;
		List<JObjectType> objectTypes = Jellies.InventoryManager.JObjectTypes;

		foreach (JellyType type in jellyTypes)
		{
			AddInventoryItem(type, false);
		}
		foreach (JObjectType type in objectTypes)
		{
			AddInventoryItem(type, false);
		}

		UpdatePatternedItems(Jellies.InventoryManager.PatternJellies.AllValuesAsList());

		InventoryTabs.Layout();

		InventoryTabs.LayoutAllLists();
	}
}
