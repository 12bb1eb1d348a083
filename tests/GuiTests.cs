/*
 * Checks the toolbar, the zoom button and the inventory through touches on the GUI camera.
 * EditTests' helpers start a game, tap, drag, and map GUI objects or world cells to screen points.
 * Most tests finish by asserting that the Game harness's log holds no exception. GuiRuleTests
 * drives the StateMachine Processor directly, with no scene, using a recording stub state to pin
 * down when a switch is refused, deferred or completed.
 */
using System.Collections.Generic;
using System.Linq;
using StateMachine;
using UnityEngine;
using Xunit;

public class GuiTests
{
	[Fact]
	public void OneToolIsSelectedAtATimeAndAToolShowsTheToolFrame()
	{
		using (Game game = new Game())
		{
			EditTests.StartGame();
			GuiToolbar toolbar = Jellies.GuiManager.Toolbar;
			DrawItem pen = Jellies.GuiManager.DrawItem;
			DeleteItem eraser = Jellies.GuiManager.DeleteItem;
			Transform frame = Jellies.GuiManager.ToolFrame.transform;
			// Choosing the eraser after the pen deselects the pen, moves the toolbar's active
			// marker under the eraser, sets world input to Delete and leaves the tool frame at
			// scale 1. The 20 frames let the frame's scaling settle.
			EditTests.Tap(EditTests.Gui(pen));
			EditTests.Tap(EditTests.Gui(eraser));
			Player.Run(20);
			Assert.Equal(new[] { false, true }, new[] { pen.Selected, eraser.Selected });
			Assert.Same(eraser.transform, toolbar.ActiveMarker.transform.parent);
			Assert.Equal(WorldInputMode.Delete, Jellies.InputManager.Mode);
			Assert.Equal(1f, frame.localScale.x, 2);

			// Tapping the already selected eraser falls back to the toolbar's default item and
			// Normal input, and the tool frame returns to scale 1.05.
			EditTests.Tap(EditTests.Gui(eraser));
			Player.Run(20);
			Assert.Same(toolbar.DefualtItem, toolbar.SelectedItem);
			Assert.False(eraser.Selected);
			Assert.Equal(WorldInputMode.Normal, Jellies.InputManager.Mode);
			Assert.Equal(1.05f, frame.localScale.x, 2);
			EditTests.AssertNoException(game);
		}
	}

	[Fact]
	public void TheZoomButtonTogglesBetweenCloseAndMedium()
	{
		using (Game game = new Game())
		{
			EditTests.StartGame();
			GameCamera camera = GameCamera.Instance;
			// From the starting zoom, one tap gives Medium and a second tap aims back at the close
			// level, checked through TargetZoomLevel.
			EditTests.Tap(EditTests.Gui(Jellies.GuiManager.ZoomToggleButton));
			Assert.Equal(ZoomLevelType.Medium, camera.GetCurrentZoomLevelType());
			EditTests.Tap(EditTests.Gui(Jellies.GuiManager.ZoomToggleButton));
			Assert.Equal(camera.CloseZoomLevel, camera.TargetZoomLevel);
			EditTests.AssertNoException(game);
		}
	}

	[Fact]
	public void TheInventoryOpensChangesTabsScrollsAndAnItemDraggedOutLandsInTheWorld()
	{
		using (Game game = new Game())
		{
			// The inventory is saved before boot, so the game starts owning every jelly type
			// except the enum's first value, which Skip(1) leaves out.
			InventoryManager saved = new InventoryManager();
			saved.JellyTypes.AddRange(System.Enum.GetValues(typeof(JellyType)).Cast<JellyType>().Skip(1));
			DataManager.SaveInventory(saved);
			EditTests.StartGame();
			Inventory inventory = Jellies.GuiManager.Toolbar.Inventory;
			InventoryTab blocks = inventory.InventoryTabs.GetTabForCategory(InventoryCategory.Blocks);
			InventoryTab misc = inventory.InventoryTabs.GetTabForCategory(InventoryCategory.Misc);
			EditTests.Tap(EditTests.Gui(Jellies.GuiManager.Toolbar.InventoryToggle));
			Player.Run(60);
			Assert.True(inventory.IsActive());
			Assert.Same(blocks.List, inventory.InventoryTabs.GetListForSelectedTab());

			// Tabs are tapped at the centre of their bounds, which are in GUI world space and are
			// converted through the GUI camera.
			EditTests.Tap(GUICamera.Instance.Camera.WorldToScreenPoint(misc.GetBounds().center));
			Assert.Same(misc.List, inventory.InventoryTabs.GetListForSelectedTab());
			EditTests.Tap(GUICamera.Instance.Camera.WorldToScreenPoint(blocks.GetBounds().center));
			Assert.Same(blocks.List, inventory.InventoryTabs.GetListForSelectedTab());

			Transform items = blocks.List.ListTransform;
			float top = items.position.y;
			Vector2 item = EditTests.Gui(items.GetChild(0));
			// Dragging the first block item 240 pixels upward scrolls the list, so the list's
			// transform must rise by more than 2 world units.
			EditTests.Drag(item, item + new Vector2(0f, 240f));
			Assert.True(items.position.y > top + 2f);

			InventoryJellyItem water = items.GetComponentsInChildren<InventoryJellyItem>().Single(slot => slot.GetCompoundType() == new CompoundType(JellyType.Water));
			// Dragging the water item out to world (3.5, 2.5) must place water in cell (3, 2).
			EditTests.Drag(EditTests.Gui(water), EditTests.World(3.5f, 2.5f));
			Assert.Equal(new CompoundType(JellyType.Water), EditTests.TypeAt(3, 2));
			EditTests.AssertNoException(game);
		}
	}

	[Fact]
	public void ATapWithAFewPixelsOfJitterChoosesAnInventoryItem()
	{
		using (Game game = new Game())
		{
			// Only water is owned, so the selected tab lists a single item, and that item must not
			// already be the inventory's chosen type.
			InventoryManager saved = new InventoryManager();
			saved.JellyTypes.Add(JellyType.Water);
			DataManager.SaveInventory(saved);
			EditTests.StartGame();
			Inventory inventory = Jellies.GuiManager.Toolbar.Inventory;
			EditTests.Tap(EditTests.Gui(Jellies.GuiManager.Toolbar.InventoryToggle));
			Player.Run(60);
			InventoryJellyItem item = inventory.InventoryTabs.GetListForSelectedTab().ListTransform.GetComponentInChildren<InventoryJellyItem>();
			Assert.NotEqual(item.GetCompoundType(), inventory.GetCompoundType());

			Vector2 at = EditTests.Gui(item);
			Input.TouchDown(0, at);
			Player.Run(2);
			// A move of 3 by 2 pixels between down and up must still count as a tap that chooses
			// the item, not as a drag.
			Input.TouchMove(0, at + new Vector2(3f, 2f));
			Player.Run(2);
			Input.TouchUp(0, at + new Vector2(3f, 2f));
			Player.Run(2);
			Assert.Equal(item.GetCompoundType(), inventory.GetCompoundType());
			EditTests.AssertNoException(game);
		}
	}

	[Fact]
	public void TheInventoryButtonFlipsOverOnOpeningAndBackOnClosing()
	{
		using (new Game())
		{
			EditTests.StartGame();
			InventoryToggleItem toggle = Jellies.GuiManager.Toolbar.InventoryToggle;
			Player.Run(2);
			// The z of the flip button's forward vector shows which face is turned out. After 30
			// frames of opening it is negated, and closing restores it, each to two decimals.
			float closed = (toggle.FlipButtonTransform.rotation * Vector3.forward).z;
			EditTests.Tap(EditTests.Gui(toggle));
			Player.Run(30);
			Assert.Equal(-closed, (toggle.FlipButtonTransform.rotation * Vector3.forward).z, 2);
			EditTests.Tap(EditTests.Gui(toggle));
			Player.Run(30);
			Assert.Equal(closed, (toggle.FlipButtonTransform.rotation * Vector3.forward).z, 2);
		}
	}
}

public class GuiRuleTests
{
	/// <summary>
	/// Stub state whose public flags the test sets to steer the processor, and whose Calls list
	/// records which callbacks ran and in what order.
	/// </summary>
	class Step : IState
	{
		public bool Blocking;
		public bool Transitioning;
		public bool Immediate = true;
		public readonly List<string> Calls = new List<string>();

		public bool IsTransitioning() { return Transitioning; }
		public bool ShouldTransitionImmediately() { return Immediate; }
		public bool IsBlocking() { return Blocking; }
		public void ProcessTransition() { Calls.Add("transition"); }
		public void Activate(IStateContext context) { Calls.Add("activate"); }
		public void Process(IStateContext context) { Calls.Add("process"); }
		public void Deactivate(IStateContext context) { Calls.Add("deactivate"); }
	}

	/// <summary>
	/// Two empty subclasses give the processor distinct types, since requests and lookups select a
	/// state by type.
	/// </summary>
	class First : Step { }
	class Second : Step { }

	[Fact]
	public void AProcessorRefusesABlockingStateAndWaitsForATransition()
	{
		First first = new First();
		Second second = new Second();
		// The constructor activates the initial state at once.
		Processor processor = new Processor(new List<IState> { first, second }, first, null);
		Assert.Equal(new[] { "activate" }, first.Calls);
		// A request for the state that is already current is refused.
		Assert.False(processor.RequestStateSwitch<First>(null));

		// While the current state is blocking, any switch is refused.
		first.Blocking = true;
		Assert.False(processor.RequestStateSwitch<Second>(null));
		first.Blocking = false;
		// A state that is neither immediate nor finished transitioning accepts the request but
		// stays current. Update only calls ProcessTransition on it.
		first.Immediate = false;
		first.Transitioning = true;
		Assert.True(processor.RequestStateSwitch<Second>(null));
		processor.Update(null);
		Assert.Same(first, processor.GetCurrentState<Step>());
		Assert.Equal(new[] { "activate", "transition" }, first.Calls);

		// Once the transition ends, a single Update deactivates the old state and then activates
		// and processes the new one.
		first.Transitioning = false;
		processor.Update(null);
		Assert.Same(second, processor.GetCurrentState<Step>());
		Assert.Equal("deactivate", first.Calls[2]);
		Assert.Equal(new[] { "activate", "process" }, second.Calls);
		// With default flags the switch happens within the request itself. GetCurrentState returns
		// null when the current state is not of the asked type.
		Assert.True(processor.RequestStateSwitch<First>(null));
		Assert.Same(first, processor.GetCurrentState<First>());
		Assert.Null(processor.GetCurrentState<Second>());
	}
}
