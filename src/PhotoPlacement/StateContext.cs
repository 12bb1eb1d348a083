/*
 * Shared data passed between the photo-placement states. It holds scene references for the
 * placement mesh, frame and loading animator, the raw image bytes and size, the decoded area data,
 * the rendered texture, the jelly matrix objects and the appear curve. States fill and clear these
 * fields as the flow advances.
 */
using System.Collections.Generic;
using UnityEngine;
using StateMachine;

namespace PhotoPlacement
{
	public class StateContext : IStateContext
	{
		public const int PlacementTextureSize = 256;

		public Processor Processor;

		public MeshRenderer PlacementMesh;
		public MeshRenderer PlacementSearchBg;

		public GameObject PlacementFrame;

		public float PlacementMeshScale;

		public Animator LoadingVisualiser;

		public byte[] ImageFile;
		public int ImageWidth;
		public int ImageHeight;

		public CompactEncodedAreaData CompactAreaData;

		public Texture RenderedArea;

		public Rect OffscreenBounds;

		public JellyMatrix JellyMatrix;
		public JellyMatrixMesh JellyMatrixMesh;

		public List<JObject> Objects;

		public AnimationCurve AppearAnimationCurve;

		public Texture2D PhotoToPlace;
	}
}
