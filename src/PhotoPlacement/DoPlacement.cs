using UnityEngine;

namespace PhotoPlacement
{
	/// <summary>
	/// Entered by WaitingForPlacement.OnPlace: writes the decoded area into the current realm,
	/// centred where WaitingForPlacement snapped the camera: each jelly is drawn into its cell and
	/// each object added at its place. Then the photo is let go and placement ends.
	/// </summary>
	public class DoPlacement : State
	{
		protected override void _Activate(StateContext context)
		{
			int areaWidth = context.CompactAreaData.AreaWidth;
			Vector2 origin = WaitingForPlacement.GetGridClampedCameraPosition(context) - Vector2.one * (areaWidth / 2f);
			Realm realm = Jellies.CurrentWorld.CurrentRealm;
			for (int y = 0; y < areaWidth; y++)
			{
				for (int x = 0; x < areaWidth; x++)
				{
					Jelly jelly = context.JellyMatrix.GetJelly(x, y);
					if (jelly != null)
					{
						realm.JellyManager.DrawJellyAtPosition(jelly, origin + new Vector2(x, y));
					}
				}
			}
			foreach (JObject jObject in context.Objects)
			{
				JObject placed = new JObject();
				placed.SetGridPosition(new Vector2i((int)origin.x + jObject.GridPosition.X, (int)origin.y + jObject.GridPosition.Y));
				placed.Blueprint = jObject.Blueprint;
				placed.State = jObject.State;
				placed.MovingObjectState = jObject.MovingObjectState;
				realm.AddObject(placed, true, true, false);
			}
		}

		protected override void _Process(StateContext context)
		{
			OnCancel(context);
		}
	}
}
