using System.Collections.Generic;
using BlockCode;
using PhotoPlacement;
using StateMachine;
using UnityEngine;

/// <summary>
/// Runs photo placement (handed to JellyGUI.PhotoPlacementMode by GUIManager): owns the
/// PhotoPlacement.StateContext and its processor, decodes the block code of the photo it is
/// handed, and places the area when the placement mesh is tapped.
/// </summary>
public class PhotoPlacementController : MasterBehaviour
{
	public MeshRenderer PlacementMesh;
	public MeshRenderer PlacementSearchBg;
	public GameObject PlacementFrame;
	public float PlacementMeshScale;
	public Animator LoadingVisualiser;
	public AnimationCurve AppearAnimationCurve;

	StateContext context;
	TapGesture placeTap;

	public override void Setup()
	{
		context = new StateContext
		{
			PlacementMesh = PlacementMesh,
			PlacementSearchBg = PlacementSearchBg,
			PlacementFrame = PlacementFrame,
			PlacementMeshScale = PlacementMeshScale,
			LoadingVisualiser = LoadingVisualiser,
			AppearAnimationCurve = AppearAnimationCurve
		};
		Inactive inactive = new Inactive();
		context.Processor = new Processor(new List<IState>()
			{
				inactive,
				new VisualiseSearch(),
				new CodeFound(),
				new CodeNotFound(),
				new WaitingForPlacement(),
				new DoPlacement()
			}, inactive, context);

		// The mesh changes its size as it appears, so its bounds are taken at each touch.
		placeTap = new TapGesture(new TouchReceiver(TouchPriority.GUI, touch => PlacementMesh.enabled && touch.HitTest(Sphere.BoundingSphereForGameObject(PlacementMesh.gameObject).Translate(PlacementMesh.transform.position), Jellies.GuiManager.Camera)));
	}

	/// <summary>
	/// Keeps the photo's file, decodes the area its block code carries (null when there is none
	/// or it does not read back) and starts the search.
	/// </summary>
	public void PlacePhoto(Texture2D photo)
	{
		context.ImageFile = photo.EncodeToPNG();
		Vector2i size = ImageHeader.GetDimensions(context.ImageFile);
		context.ImageWidth = size.X;
		context.ImageHeight = size.Y;

		byte[] decoded = new byte[Encoder.GetTotalBlockDataSize()];
		int count = Decoder.DecodeImage(context.ImageFile, decoded);
		CompactEncodedAreaData area = new CompactEncodedAreaData();
		bool valid = new BlockCodeDataContainer(new SaltWrapSerializable(area, Jellies.GuiManager.SaltImage)).ReadBuffer(decoded, 0, count);
		context.CompactAreaData = valid ? area : null;
		context.Processor.RequestStateSwitch<VisualiseSearch>(context);
	}

	public void Process()
	{
		context.Processor.Update(context);
		if (placeTap.PullTap())
		{
			context.Processor.GetCurrentState<State>().OnPlace(context);
		}
	}

	public bool IsInactive()
	{
		return context.Processor.GetCurrentState<Inactive>() != null;
	}

	public void Cancel()
	{
		context.Processor.GetCurrentState<State>().OnCancel(context);
	}
}
