namespace PhotoPlacement
{
	/// <summary>
	/// Entered by VisualiseSearch when the photo held a block code: shows the decoded area and
	/// hands over to WaitingForPlacement.
	/// </summary>
	public class CodeFound : State
	{
		protected override void _Activate(StateContext context)
		{
			throw new System.NotImplementedException();
		}
	}
}
