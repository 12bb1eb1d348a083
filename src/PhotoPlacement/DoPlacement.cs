namespace PhotoPlacement
{
	/// <summary>
	/// Entered by WaitingForPlacement.OnPlace: writes the decoded area (jellies and objects) into
	/// the world at the framed spot.
	/// </summary>
	public class DoPlacement : State
	{
		protected override void _Activate(StateContext context)
		{
			throw new System.NotImplementedException();
		}
	}
}
