/*
 * Drives a bare touch input system by hand. Each frame the player runs one step and the system
 * ticks, and gestures on receivers read what was dispatched. A pan must start only once the
 * movement, in the gesture's own position units, passes its threshold. A receiver of higher
 * priority claims a touch, while a button still sees touches inside its own area.
 */
using UnityEngine;
using Xunit;

public class TouchTests
{
	static TouchInputSystem NewSystem()
	{
		TouchInputSystem system = new TouchInputSystem();
		// Init comes before Setup.
		system.Init();
		system.Setup();
		return system;
	}

	static void Frame(TouchInputSystem system)
	{
		// The player step comes first, so the tick sees that frame's touch changes.
		Player.Run(1);
		system.Tick();
	}

	[Fact]
	public void APanStartsOnlyPastItsThresholdInTheUnitsOfItsPositions()
	{
		using (new Game())
		{
			TouchInputSystem system = NewSystem();
			// Positions are divided by 100, so the 0.1 threshold is 10 screen pixels.
			PanTapGesture gesture = new PanTapGesture(new TouchReceiver(TouchPriority.WORLD, null), 0.1f, touch => touch.Position / 100f);

			Input.TouchDown(0, new Vector2(100, 100));
			Frame(system);
			Assert.True(gesture.PullTapPressed());
			// 8 pixels is 0.08, under the threshold, so the touch ends as a tap.
			Input.TouchMove(0, new Vector2(108, 100));
			Frame(system);
			Assert.False(gesture.PullIsPanning());
			Input.TouchUp(0, new Vector2(108, 100));
			Frame(system);
			Assert.True(gesture.PullTapReleased());
			Assert.False(gesture.PullPanReleased());

			Input.TouchDown(0, new Vector2(100, 100));
			Frame(system);
			// 12 pixels is 0.12, past the threshold, so panning starts. The pan has moved 0.12
			// from its start.
			Input.TouchMove(0, new Vector2(112, 100));
			Frame(system);
			Assert.True(gesture.PullIsPanning() && gesture.PullPressed());
			Assert.True(gesture.PullPanPositions() - gesture.PullPanStartPositions() == new Vector2(0.12f, 0f));
			// In a frame without new movement, PullPressed reads false.
			Frame(system);
			Assert.False(gesture.PullPressed());
			Input.TouchUp(0, new Vector2(112, 100));
			Frame(system);
			Assert.True(gesture.PullPanReleased());
			Assert.False(gesture.PullTapReleased());
		}
	}

	[Fact]
	public void TheHigherPriorityReceiverClaimsATouchAndAButtonStillSeesItsOwn()
	{
		using (new Game())
		{
			TouchInputSystem system = NewSystem();
			// The world receiver has no filter. The GUI and button receivers accept only touches
			// left of x = 500.
			PanGesture world = new PanGesture(new TouchReceiver(TouchPriority.WORLD, null));
			PanGesture gui = new PanGesture(new TouchReceiver(TouchPriority.GUI, touch => touch.Position.x < 500));
			ButtonGesture button = new ButtonGesture(new TouchReceiver(TouchPriority.ZERO, touch => touch.Position.x < 500));

			// At x = 100 the GUI pan has the higher priority and claims the touch over the world
			// pan. The button, at zero priority, still sees it.
			Input.TouchDown(0, new Vector2(100, 100));
			Frame(system);
			Assert.True(gui.HasTouch());
			Assert.False(world.HasTouch());
			Assert.True(button.PullIsPressed());
			Input.TouchUp(0, new Vector2(100, 100));
			Frame(system);
			Assert.True(button.PullReleased());

			// At x = 900 both filters refuse the touch, so only the world receiver gets it.
			Input.TouchDown(0, new Vector2(900, 100));
			Frame(system);
			Assert.True(world.HasTouch());
			Assert.False(gui.HasTouch() || button.PullIsPressed());
		}
	}
}
