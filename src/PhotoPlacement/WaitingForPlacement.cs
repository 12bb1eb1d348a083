/*
 * Shows the photo at a zoom-dependent scale while the player positions it, and hands over to
 * DoPlacement when OnPlace is called. Activation shows the mesh and frame and collapses the frame
 * to zero. It then runs one _Process pass immediately, so the first frame already has the right
 * scale. Each pass grows both with AppearAnimationCurve for 0.6 seconds after Appear resets the
 * shared static timer. When the player is not panning, it also pans the camera onto the placement
 * grid.
 */
using UnityEngine;
using StateMachine;

namespace PhotoPlacement
{
	public class WaitingForPlacement : State
	{
		const float appearingAnimationDuration = 0.6f;

		static float appearingTimer = 0f;

		public WaitingForPlacement ()
		{
		}

		protected override void _Activate (StateContext context)
		{
			context.PlacementMesh.enabled = true;
			context.PlacementMesh.transform.localScale = Vector3.one;
			context.PlacementFrame.SetActive (true);
			context.PlacementSearchBg.enabled = false;
			context.PlacementFrame.transform.localScale = Vector3.zero;
			_Process (context);

		}

		protected override void _Deactivate (StateContext context)
		{
			context.PlacementMesh.enabled = false;

		}

		protected override void _OnPlace (StateContext context)
		{
			context.Processor.RequestStateSwitch<DoPlacement> (context);
		}

		public static void Appear () {
			appearingTimer = 0f;
		}

		public static Vector2 GetGridClampedCameraPosition(StateContext context)
		{
			Vector2 camPos =  GameCamera.Instance.GetCurrentPosition ();
			
			// Odd area widths centre on half-cells and even widths on whole cells: camera x 3.7
			// gives 3.5 for width 7 and 4 for width 8.
			bool isEven = context.CompactAreaData.AreaWidth % 2 == 0;
			float clampedCameraX;
			float clampedCameraY;

			if (!isEven)
			{
				clampedCameraX = Mathf.Floor(camPos.x) + 0.5f;
				clampedCameraY = Mathf.Floor(camPos.y) + 0.5f;
			}
			else
			{
				clampedCameraX = Mathf.Round (camPos.x);
				clampedCameraY = Mathf.Round (camPos.y);
			}

			return new Vector2 (clampedCameraX, clampedCameraY);
		}

		protected override void _Process (StateContext context)
		{
			// Requires CompactAreaData to be set; width 7 picks the smaller parent scale, and any
			// other width picks double that value.
			float parentScale = context.CompactAreaData.AreaWidth == 7 ? 1.6428572f : 3.2857144f;



			float photoFrameScale = 0.6086956f;
			float camZoom = GameCamera.Instance.ZoomLevel;

			float worldScale = 1f / camZoom;
			// Scale shrinks as ZoomLevel grows: zoom 2 with width 7 gives 0.5 * 1.6428572 =
			// 0.8214286.
			float placementMeshScale = worldScale * parentScale;

			float animScale = 1.0f;

			// The timer runs on to 1 second, but the curve input is clamped at 1 after 0.6
			// seconds.
			if (appearingTimer < 1f) {
				appearingTimer += Time.deltaTime;
				animScale = context.AppearAnimationCurve.Evaluate(Mathf.Clamp01(appearingTimer / appearingAnimationDuration));
			}

			context.PlacementMesh.transform.localScale = new Vector3 (placementMeshScale, placementMeshScale, 1) * animScale;
			
			context.PlacementFrame.transform.localScale = new Vector3 (
				placementMeshScale * photoFrameScale,placementMeshScale * photoFrameScale, 1) * animScale;

			bool userPanning = Jellies.InputManager.IsPlayerPanning () || GameCamera.Instance.IsMovingSignificantly ();

			if (!userPanning)
				GameCamera.Instance.PanCameraTo (GetGridClampedCameraPosition (context), 0.1f);
		}
	}
}
