namespace PhotoPlacement
{
	/// <summary>
	/// Entered by VisualiseSearch when the photo held a block code: unpacks the decoded area into
	/// the context's jelly matrix and objects, and hands over to WaitingForPlacement, which shows
	/// the area appearing.
	/// </summary>
	public class CodeFound : State
	{
		protected override void _Activate(StateContext context)
		{
			Analytics.SendSelectedPhotoEvent(true);
			CompactEncodedAreaData area = context.CompactAreaData;
			context.JellyMatrix = new JellyMatrix(new long[area.Cells.Length], new Vector2i(area.AreaWidth, area.AreaWidth));
			for (int i = 0; i < area.Cells.Length; i++)
			{
				if (area.Cells[i] != CompoundType.None)
				{
					context.JellyMatrix.SetJelly(i, new Jelly(area.Cells[i]));
				}
			}
			context.Objects = area.Objects;
			WaitingForPlacement.Appear();
		}

		protected override void _Process(StateContext context)
		{
			context.Processor.RequestStateSwitch<WaitingForPlacement>(context);
		}
	}
}
