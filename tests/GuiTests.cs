using System.Collections.Generic;
using StateMachine;
using Xunit;

public class GuiRuleTests
{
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

	class First : Step { }
	class Second : Step { }

	[Fact]
	public void AProcessorRefusesABlockingStateAndWaitsForATransition()
	{
		First first = new First();
		Second second = new Second();
		Processor processor = new Processor(new List<IState> { first, second }, first, null);
		Assert.Equal(new[] { "activate" }, first.Calls);
		Assert.False(processor.RequestStateSwitch<First>(null));

		first.Blocking = true;
		Assert.False(processor.RequestStateSwitch<Second>(null));
		first.Blocking = false;
		first.Immediate = false;
		first.Transitioning = true;
		Assert.True(processor.RequestStateSwitch<Second>(null));
		processor.Update(null);
		Assert.Same(first, processor.GetCurrentState<Step>());
		Assert.Equal(new[] { "activate", "transition" }, first.Calls);

		first.Transitioning = false;
		processor.Update(null);
		Assert.Same(second, processor.GetCurrentState<Step>());
		Assert.Equal("deactivate", first.Calls[2]);
		Assert.Equal(new[] { "activate", "process" }, second.Calls);
		Assert.True(processor.RequestStateSwitch<First>(null));
		Assert.Same(first, processor.GetCurrentState<First>());
		Assert.Null(processor.GetCurrentState<Second>());
	}
}
