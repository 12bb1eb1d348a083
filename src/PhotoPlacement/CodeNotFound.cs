namespace PhotoPlacement
{
	/// <summary>
	/// Entered by VisualiseSearch when no block code was found in the photo: the search visual
	/// shows the refusal, and once it has left its "show" state placement ends.
	/// </summary>
	public class CodeNotFound : State
	{
		protected override void _Activate(StateContext context)
		{
			Analytics.SendSelectedPhotoEvent(false);
		}

		protected override void _Process(StateContext context)
		{
			if (!context.LoadingVisualiser.GetCurrentAnimatorStateInfo(0).IsName("show"))
			{
				OnCancel(context);
			}
		}
	}
}
