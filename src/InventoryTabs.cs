/*
 * Manages a vertical stack of inventory category tabs. It sorts them by category, shows only the
 * tabs whose list has content, and changes the selected tab when a press or pan lands on one.
 * PreInventorySetup must run before PostInventorySetup and Tick, because it creates the touch
 * receiver and pan gesture that Tick reads. PostInventorySetup computes tabHeight, which Layout
 * needs. The selected tab is moved to a fixed z, and the other tabs take a z from their array
 * index.
 */
using System;
using UnityEngine;

public class InventoryTabs : MasterBehaviour
{
	/// <summary>
	/// Amount by which each tab overlaps the one above it, in world units. It is used for both the
	/// height calculation and the vertical spacing.
	/// </summary>
	private const float TAB_OVERLAP = 0.17f;

	private const float SELECTED_TAB_Z = 0.1f;

	public InventoryTab[] Tabs;

	private TouchReceiver receiver;

	private PanGesture panGesture;

	private InventoryTab selectedTab;

	private float tabHeight;

	public void PreInventorySetup(Inventory inventory)
	{
		// GetTabForCategory indexes Tabs by category value, so this sort must happen before any
		// lookup.
		Array.Sort<InventoryTab>(Tabs, CompareByCategory);
		receiver = new TouchReceiver(TouchPriority.INVENTORY, new TouchInputSystem.TouchCondition(IsTouchInBounds), true);
		panGesture = new PanGesture(receiver, new TouchGesture.PositionFunc(TouchToWorldPosition), null);
		foreach (InventoryTab tab in Tabs)
		{
			tab.PreInventorySetup(inventory);
		}
	}

	public void PostInventorySetup()
	{
		SetSelectedTab(GetFirstTabWithContent(), false);
		SetupTabsPosition();
		SetupTabHeight();
		Layout();
	}

	public override void Tick()
	{
		// Runs every frame while pressed or panning, so dragging across the stack selects each tab
		// it passes over. The first tab with content that is hit wins.
		if (panGesture.PullPressed() || panGesture.PullIsPanning())
		{
			for (int i = 0; i < Tabs.Length; i++)
			{
				InventoryTab tab = Tabs[i];
				if (tab.List.HasContent() && tab.GetBounds().HitTest(panGesture.PullPanPositions()))
				{
					SetSelectedTab(tab, true);
					break;
				}
			}
		}
	}

	public InventoryList GetListForSelectedTab()
	{
		if (selectedTab == null)
		{
			return null;
		}
		return selectedTab.List;
	}

	public InventoryTab GetTabForCategory(InventoryCategory category)
	{
		return Tabs[(int)category];
	}

	public void LayoutAllLists()
	{
		foreach (InventoryTab tab in Tabs)
		{
			tab.List.Layout();
		}
	}

	public void Layout()
	{
		int visibleIndex = 0;
		for (int i = 0; i < Tabs.Length; i++)
		{
			InventoryTab tab = Tabs[i];
			if (!tab.List.HasContent())
			{
				tab.gameObject.SetActive(false);
			}
			else
			{
				tab.gameObject.SetActive(true);
				Vector3 position = Tabs[i].transform.localPosition;
				// With tabHeight 1.0, visible tabs sit at y 0, -0.83 and -1.66. Hidden tabs take
				// no slot.
				position.y = visibleIndex * -(tabHeight - TAB_OVERLAP);
				// Unselected tabs take z from their array index, not visibleIndex, so a hidden tab
				// still shifts the depth of the tabs after it.
				position.z = tab == selectedTab ? SELECTED_TAB_Z : TabZForIndex(i);
				tab.gameObject.transform.localPosition = position;
				visibleIndex++;
			}
		}
	}

	private float TabZForIndex(int i)
	{
		// Index 0 gets z 0 and index 3 gets z -0.3.
		return i * -0.1f;
	}

	public Rect GetBounds()
	{
		Bounds bounds = RecursiveAdditions.TotalBounds(gameObject, false);
		return new Rect(bounds.min, bounds.size);
	}

	public Rect GetCurrentListBounds()
	{
		if (selectedTab == null)
		{
			return default(Rect);
		}
		Bounds bounds = RecursiveAdditions.TotalBounds(selectedTab.List.gameObject, false);
		return new Rect(bounds.min, bounds.size);
	}

	private void SetZOfTab(InventoryTab tab, float z)
	{
		Vector3 position = tab.transform.localPosition;
		position.z = z;
		tab.transform.localPosition = position;
	}

	private void SetSelectedTab(InventoryTab selectedTab, bool playSound = true)
	{
		// Reselecting the current tab, or passing null, returns early, so the sound does not
		// replay.
		if (this.selectedTab == selectedTab || selectedTab == null)
		{
			return;
		}
		if (this.selectedTab != null)
		{
			this.selectedTab.SetSelected(false);
			SetZOfTab(this.selectedTab, TabZForIndex(Array.IndexOf<InventoryTab>(Tabs, this.selectedTab)));
		}
		int index = Array.IndexOf<InventoryTab>(Tabs, selectedTab);
		// The sound is chosen by tab index and is skipped when the audio array has no entry for
		// that index.
		if (playSound && SingleMasterBehaviour<JelliesAudioHubGame>.Instance.InventoryTabSelected.Length > index)
		{
			Jellies.Audio.PlayEffect(SingleMasterBehaviour<JelliesAudioHubGame>.Instance.InventoryTabSelected[index], 1f, -1f);
		}
		selectedTab.SetSelected(true);
		this.selectedTab = selectedTab;
		SetZOfTab(this.selectedTab, SELECTED_TAB_Z);
	}

	private InventoryTab GetFirstTabWithContent()
	{
		foreach (InventoryTab tab in Tabs)
		{
			if (tab.List.HasContent())
			{
				return tab;
			}
		}
		// If every list is empty, SetSelectedTab ignores this null, so selectedTab stays null and
		// the getters return null or an empty Rect.
		return null;
	}

	private void SetupTabsPosition()
	{
		Vector3 position = transform.position;
		// Aligns the top of the stack with the top edge of the GUI camera frustum.
		position.y = Jellies.GuiManager.GuiCamera.GetFrustum().max.y;
		transform.position = position;
	}

	private void SetupTabHeight()
	{
		float screenHeight = Jellies.GuiManager.GuiCamera.GetFrustum().height;
		float toolbarHeight = Jellies.GuiManager.Toolbar.RightBounds.height;
		float margin = 0.02f;
		float availableHeight = screenHeight - toolbarHeight - margin;
		// Solves n*h - (n-1)*overlap = available for h, counting all tabs, including hidden ones.
		// For example, 3.0 available with 4 tabs gives (3.0+0.51)/4 = 0.8775.
		tabHeight = (availableHeight + TAB_OVERLAP * (Tabs.Length - 1)) / Tabs.Length;
		foreach (InventoryTab tab in Tabs)
		{
			tab.SetHeight(tabHeight);
		}
	}

	private static int CompareByCategory(InventoryTab x, InventoryTab y)
	{
		if (x.InventoryCategory == y.InventoryCategory)
		{
			return 0;
		}
		return (int)x.InventoryCategory >= (int)y.InventoryCategory ? 1 : -1;
	}

	private bool IsTouchInBounds(TiTouch touch)
	{
		Vector3 worldPoint = Jellies.GuiManager.Camera.ScreenToWorldPoint(touch.Position);
		Rect bounds = GetBounds();
		return bounds.HitTest(worldPoint);
	}

	private static Vector2 TouchToWorldPosition(TiTouch touch)
	{
		return Jellies.GuiManager.Camera.ScreenToWorldPoint(touch.Position);
	}
}
