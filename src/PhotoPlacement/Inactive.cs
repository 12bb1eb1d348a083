namespace PhotoPlacement
{
	/// <summary>
	/// The resting state of photo placement: nothing shown, nothing searched (State.OnCancel
	/// returns to it).
	/// </summary>
	public class Inactive : State
	{
	}
}
