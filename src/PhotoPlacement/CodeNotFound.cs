namespace PhotoPlacement
{
	/// <summary>
	/// Entered by VisualiseSearch when no block code was found in the photo: tells the player and
	/// leaves placement.
	/// </summary>
	public class CodeNotFound : State
	{
		protected override void _Activate(StateContext context)
		{
			throw new System.NotImplementedException();
		}
	}
}
