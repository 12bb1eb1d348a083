/*
 * First step of the search visualisation. On activation it fires the loading animator's search
 * trigger and decodes ImageFile into a texture. It shrinks that texture to a 512x512
 * point-filtered copy and shows it on the placement mesh, scaled to the photo's aspect ratio. It
 * then frees the bytes and the intermediate texture. Each frame it waits until the animator
 * reaches "show", then switches to CodeFound or CodeNotFound depending on whether CompactAreaData
 * is set.
 */
using UnityEngine;
using System;
using StateMachine;

namespace PhotoPlacement
{
	public class VisualiseSearch : State
	{

		public VisualiseSearch ()
		{
		}

		protected override void _Activate (StateContext context)
		{
			context.LoadingVisualiser.SetTrigger ("search");
			context.LoadingVisualiser.SetBool ("code_found", context.CompactAreaData != null);

            // LoadImage resizes this 2x2 placeholder to the decoded image's size.
            Texture2D croppedPhoto = new Texture2D(2, 2, TextureFormat.RGB24, false);
			croppedPhoto.LoadImage (context.ImageFile);
			context.ImageFile = null;

			Vector2 screenToPhotoRatio;

			// The longer side maps to 1: 1280x720 gives (1, 0.5625), and 720x1280 gives (0.5625,
			// 1).
			if (context.ImageHeight < context.ImageWidth)
				screenToPhotoRatio = new Vector2(1,(float) context.ImageHeight / (float) context.ImageWidth);
			else
				screenToPhotoRatio = new Vector2((float) context.ImageWidth / (float) context.ImageHeight, 1);

            Texture2D resizedPhoto = new Texture2D(512, 512, TextureFormat.RGB24, false);
            resizedPhoto = TextureBlitter.PointResize (resizedPhoto, croppedPhoto);
            resizedPhoto.filterMode = FilterMode.Point;



			MonoBehaviour.DestroyImmediate (croppedPhoto);

			croppedPhoto = null;
			
			// Destroys the previous photo texture before the new one replaces it.
			if (context.PlacementMesh.material.mainTexture != null)
				MonoBehaviour.DestroyImmediate (context.PlacementMesh.material.mainTexture);
			
			context.PlacementMesh.material.mainTexture = resizedPhoto;
			context.PlacementMesh.material.color = new Color (1, 1, 1, 1);
			context.PlacementMesh.transform.localScale = new Vector3 (screenToPhotoRatio.x, screenToPhotoRatio.y, 1) 
				* context.PlacementMeshScale;
			context.PlacementMesh.enabled = true;
			context.PlacementSearchBg.enabled = true;

			// Runs after the cropped texture and the byte array are released, so their memory can
			// be reclaimed.
			Resources.UnloadUnusedAssets ();
			System.GC.Collect ();
		}

		protected override void _Process (StateContext context)
		{

			if (context.LoadingVisualiser.GetCurrentAnimatorStateInfo (0).IsName ("show")) {
				if (context.CompactAreaData == null)
					context.Processor.RequestStateSwitch<CodeNotFound> (context);
				else
					context.Processor.RequestStateSwitch<CodeFound> (context);
			}
		}
	}
}
