/*
 * Drives the paint-pen toolbar item: selecting it, dragging it out into the world, painting
 * jellies cell by cell, and animating the pen both while drawing and while resting in the toolbar.
 * Tick is the per-frame entry point. It first routes touches through TouchUpdate to the press and
 * pan handlers. It then runs either the drawing animation (DrawUpdate) or the idle toolbar
 * animation, depending on how recently drawTime was refreshed. The handlers share drawTime,
 * drawStartTime, drawPositionTarget and previousDrawPosition. Changing DrawCompoundType rebuilds
 * DrawJelly and recolours the pen mesh.
 */
using UnityEngine;

public class DrawItem : GuiItem
{
	/// <summary>
	/// One duration shared by the pen's pop-in at draw start, its shrink-out after the last draw
	/// refresh, and its pop-back in the toolbar.
	/// </summary>
	private const float ANIMATION_DURATION = 0.22f;

    public Transform PenTransform;
    public Transform PenTipTransform;

	private Quaternion originalRotation;
	private Quaternion targetRotation;
	private Vector3 originalScale;
	private Vector3 targetScale;

	/// <summary>
	/// The item's own gesture, which converts screen touches to world points through the main
	/// camera; LocalTouchUpdate reads it.
	/// </summary>
	private PanTapGesture pan;

	public DrawItem() { }

	public JellyType DefaultType = JellyType.Grass;
	private CompoundType drawCompoundType;
	private Mesh mesh;
	/// <summary>
	/// Axis-aligned unit step taken by the last iteration of ProcessPan's cell walk, for example
	/// (1,0) or (0,-1).
	/// </summary>
	[HideInInspector] public Vector2 LastDrawDirection;
	public Color FrameColor;

    public override void Setup()
    {
		base.Setup();

        // Resting pose that the idle branch of Tick eases back to when the item is not selected.
        targetRotation = originalRotation = PenTransform.rotation;
        targetScale = originalScale = PenTransform.localScale;

		pan = new PanTapGesture( touchReceiver, 0.4f,
			(TiTouch touch) =>
			{
				Vector2 position = Camera.main.ScreenToWorldPoint(touch.Position);
				return position;
			} );

		penBodyMeshFilter = PenBody.GetComponent<MeshFilter>();
		penBodyRenderer = PenBody.GetComponent<Renderer>();
		var templateMesh = penBodyMeshFilter.sharedMesh;
		int vertexCount = templateMesh.vertices.Length;
		// Works on a per-item dynamic copy of the pen body mesh, so vertex colours can be
		// rewritten per compound type without touching the shared asset.
		mesh = new Mesh();
		mesh.MarkDynamic();
		mesh.vertices = templateMesh.vertices;
		mesh.uv = templateMesh.uv;
		mesh.colors32 = new Color32[vertexCount];
		
		// The template's vertex colour red and alpha are moved into uv2, because colors32 is
		// overwritten by colorBuffer in UpdateMesh.
		Vector2[] channelData = new Vector2[vertexCount];
		for (int i = 0; i < vertexCount; ++i)
		{
			channelData[i].x = templateMesh.colors[i].r;
			channelData[i].y = templateMesh.colors[i].a;
		}
		mesh.uv2 = channelData;
		mesh.triangles = templateMesh.triangles;
		
		PenBody.GetComponent<MeshFilter>().mesh = mesh;

		_PatternTex = Shader.PropertyToID("_PatternTex");

		// This must follow the mesh and renderer setup above, because the setter calls UpdateMesh,
		// which uses both.
		DrawCompoundType = new CompoundType(DefaultType);
		
        orgPos = PenTransform.localPosition;
	}

	public Jelly DrawJelly { get; private set; }
	public CompoundType DrawCompoundType
	{
		get { return drawCompoundType; }
		set
		{
			// An equal type returns early, so no new Jelly, recolour or change sound happens.
			if (drawCompoundType == value)
				return;
			drawCompoundType = value;
			
			// DrawJelly is the instance that the press and pan handlers drop or draw, so it is
			// recreated on every type change.
			DrawJelly = new Jelly(drawCompoundType);
			UpdateMesh();
		}
	}

	private void UpdateMesh()
	{
		// FilledCount picks the look. A count of 1 uses the single-type material. Counts of 2, 3
		// or 4 use PenMaterial with the matching pattern texture. Any other count keeps whatever
		// texture was last set.
		int pattern = drawCompoundType.FilledCount;
		if (pattern == 1)
		{
			if (penBodyRenderer.material != SingleTypePenMaterial)
			{
				penBodyRenderer.material = SingleTypePenMaterial;
			}
		}
		else
		{
			if (penBodyRenderer.material != PenMaterial)
			    penBodyRenderer.material = PenMaterial;
		    Material mat = penBodyRenderer.material;
			if (pattern == 2)
				mat.SetTexture(_PatternTex, pattern_2);
			else if (pattern == 3)
				mat.SetTexture(_PatternTex, pattern_3);
			else if (pattern == 4)
				mat.SetTexture(_PatternTex, pattern_4);
		}
        if (colorBuffer == null)
			colorBuffer = new JellyColorBuffer(drawCompoundType, mesh.vertexCount);
		else
			colorBuffer.Setup(drawCompoundType, mesh.vertexCount);
		// The mesh takes the buffer filled for the new type and vertex count.
		mesh.colors32 = colorBuffer.buffer;

		if (Selected)
			Jellies.Audio.PlayEffect(SingleMasterBehaviour<JelliesAudioHubGame>.Instance.PaintToolChangeColor, 1f);

		// Starts the bounce that the idle branch of Tick plays from lastChangeTime.
		lastChangeTime = Time.time;
	}

    public override bool Selected
    {
        set
        {
			base.Selected = value;
            Jellies.InputManager.Mode = value ? WorldInputMode.Draw : WorldInputMode.Normal;

			if (value)
			{
				Jellies.GuiManager.ToolFrame.SetPaintMaterial(FrameColor);
				Jellies.GuiManager.RequestGUIModeSwitch<JellyGUI.ToolFrameMode>();
			}
			else
			{
				Jellies.GuiManager.RequestGUIModeSwitch<JellyGUI.NormalMode>();
			}
		}
    }

	/// <summary>
	/// Starting at -100 puts the pen outside the 0.5 s drawing window in Tick. Starting
	/// lastChangeTime at -MaxValue makes the bounce begin already finished.
	/// </summary>
	private float drawTime = -100f;
	private float lastChangeTime = -float.MaxValue;
	
	public Transform PenBody;
	public Texture2D pattern_1;
	public Texture2D pattern_2;
	public Texture2D pattern_3;
	public Texture2D pattern_4;

	public Material SingleTypePenMaterial;
	public Material PenMaterial;
	
	MeshFilter penBodyMeshFilter;
	Renderer penBodyRenderer;
	public Vector3 DrawOffset = new Vector3(0f, 0f, 0f);
	public float DrawScale = 1.8f;
	
	private int _PatternTex;
    
	private JellyColorBuffer colorBuffer;

	private Vector3 drawPositionTarget;
	private Vector3 orgPos;
	private bool isDrawing;
	private float drawStartTime;
	private Vector3 drawPosition;

	private Quaternion PenTransformRotation;
	private Vector3 PenTransformLocalScale;

	private Vector2 previousDrawPosition;
	private bool hasEnteredWorld;

	/// <summary>
	/// Minimum interval between cell steps in ProcessPan; Tick also uses it as the 5% amplitude of
	/// the selected wobble scale.
	/// </summary>
	private const float DrawUpdateDelay = 0.05f;

	private float lastDrawUpdateTime;
	private float selectedTouchTime;

    Vector3 drawEndTargetPosition;
    bool animatingDrawEnd;

    ParticleEffect magicEffect;

    void UpdateColorPicking()
    {
        // Colour picking runs only if the press began on a jelly of another type and drawTime was
        // refreshed this very frame. SetDrawPos clears the flag, so moving to another cell cancels
        // the pick.
        if (colorPickingStartPos && Time.time - drawTime <= 0.001f)
        {
            
            // After 0.95 s of holding, the pen adopts the touched jelly's type and re-drops its
            // new DrawJelly on that cell.
            if (Time.time > drawStartTime + 0.95f)
            {
                DrawCompoundType = jellyTypeAtStartDraw;
                colorPickingStartPos = false;

                Vector3 drawPos = drawPosition;

                Jelly jellyAtPos = Jellies.JellyManager.JellyAtPosition(drawPos);
                if (jellyAtPos != null)
                    Jellies.JellyManager.RemoveJellyAtPosition(drawPos);
                Jellies.JellyManager.DropJellyAtPosition(DrawJelly, drawPos, JellyAnimationFlag.APPEAR_AS_POPUP, true);

                Vector2 worldPosition = GridUtils.PositionToGridPosition(drawPos);
                // The 0.5 offset centres the effect in the grid cell.
                Jellies.Particles.FireEffect(ref Jellies.Particles.ColorPickEffect, worldPosition + Vector2.one * 0.5f);
            }
            else
            {
                // Rotate pen for color picking effect
                float rotationMultiplier = (Time.time - drawStartTime - 0.15f) / 0.79999995f;
                // The multiplier is 0 at 0.15 s after the start and 1 at 0.95 s, and it is
                // negative before 0.15 s. DrawUpdate resets the rotation every frame before this
                // runs, so the wobble does not accumulate.
                PenTransform.eulerAngles += Vector3.forward * Mathf.Sin(Time.time * 50f) * 15f * rotationMultiplier;
            }
        }   
    }

	void TouchUpdate()
	{
		PanGesture pan = Jellies.InputManager.GetPan();

		// The item's own gesture wins when it is active and either the world pan is inactive or
		// its TouchTime value is lower than the world pan's.
		if (this.pan.IsActive() && (!pan.IsActive() || this.pan.TouchTime() < pan.TouchTime()))
		{
			LocalTouchUpdate();
			return;
		}
		
		if (Selected)
			WorldTouchUpdate(pan);
	}

	void LocalTouchUpdate()
	{
		// A fresh press on the button means the drag has not yet left the GUI.
		if (pan.PullTapPressed())
			hasEnteredWorld = false;

		if (!Selected)
		{
			if (pan.PullTapPressed())
			{
				selectedTouchTime = pan.TouchTime();
				Jellies.Audio.PlayEffect(SingleMasterBehaviour<JelliesAudioHubGame>.Instance.PaintToolButton, 1f);
				Toolbar.SelectItem(this);
			}
		}
		else
		{
			// Comparing with selectedTouchTime stops the release of the same press that selected
			// the pen from deselecting it again.
			if (selectedTouchTime != pan.TouchTime() && pan.PullTapReleased())
			{
				Jellies.Audio.PlayEffect(SingleMasterBehaviour<JelliesAudioHubGame>.Instance.PaintToolButton, 1f);
				Toolbar.DeselectItem(this);
			}

			if (pan.PullIsPanning())
			{
				if (hasEnteredWorld)
					ProcessPan(pan);
				else if (!Jellies.GuiManager.IsPositionInGui(SingleMasterBehaviour<GameCamera>.Instance.PositionToGuiCamera(pan.PullPanPositions())))
				{ 
					hasEnteredWorld = true;
					ProcessPress(pan);
				}
			}
		}
	}

	public void WorldTouchUpdate(PanGesture pan)
	{
		if (pan.PullPressed())
			ProcessPress(pan);
		else if (pan.PullIsPanning())
			ProcessPan(pan);
	}

	void ProcessPress(PanGesture pan)
	{
		Vector2 drawingPosition = pan.PullPanPositions();
		Vector2 gridPosition = GridUtils.PositionToGridPosition(drawingPosition);

		Jelly jellyAtPos = Jellies.JellyManager.JellyAtPosition(drawingPosition);

		RestartDrawAtPos(gridPosition, jellyAtPos);

		if (jellyAtPos != null)
			Jellies.JellyManager.RemoveJellyAtPosition(drawingPosition);
		Jellies.JellyManager.DropJellyAtPosition(DrawJelly, drawingPosition, JellyAnimationFlag.APPEAR_AS_POPUP, true);
		Jellies.Audio.PlayEffect(SingleMasterBehaviour<JelliesAudioHubGame>.Instance.PaintToolPaintJelly, 1f);
		Jellies.Audio.PlayEffect(SingleMasterBehaviour<JelliesAudioHubGame>.Instance.PaintToolNote, 1f);

		// Seeds the cell walk in ProcessPan.
		previousDrawPosition = GridUtils.PositionToGridPosition(drawingPosition);
	}

	void ProcessPan(PanGesture pan)
	{
		Vector2 drawingPosition = pan.PullPanPositions();
		Vector2 gridPosition = GridUtils.PositionToGridPosition(drawingPosition);
        
        if (Time.time - lastDrawUpdateTime > DrawUpdateDelay)
		{
			lastDrawUpdateTime = Time.time;

			// Walks from the last visited cell toward the finger one axis step at a time along the
			// larger difference. For example, going from (0,0) to (3,1) first steps to (1,0).
			while (gridPosition != previousDrawPosition)
			{
				Vector2 diff = gridPosition - previousDrawPosition;

				// When the x and y differences are equal, the step goes along y.
				Vector2 direction = Mathf.Abs(diff.x) > Mathf.Abs(diff.y)
				                    ? new Vector2(Mathf.Sign(diff.x), 0) : new Vector2(0, Mathf.Sign(diff.y));

				Vector2 testPosition = previousDrawPosition + direction;
				previousDrawPosition = testPosition;
				LastDrawDirection = direction;

				bool jellyIsSame = DrawJelly.SameAsJelly(Jellies.JellyManager.JellyAtPosition(testPosition));
				// A cell is painted only if it holds a different jelly and no character overlaps
				// it. After painting, the loop breaks, so at most one cell is painted per update;
				// the rest follow on later updates at least 0.05 s apart.
				if (!jellyIsSame && !Jellies.CollisionSystem.HitTest(Jelly.BoundsAtPosition(testPosition), CollisionLayer.Characters))
				{
					Jellies.JellyManager.DrawJellyAtPosition(DrawJelly, testPosition);
					SetDrawPos(GridUtils.PositionToGridPosition(testPosition));

					Jellies.Audio.PlayEffect(SingleMasterBehaviour<JelliesAudioHubGame>.Instance.PaintToolPaintJelly, 1f);
					Jellies.Audio.PlayEffect(SingleMasterBehaviour<JelliesAudioHubGame>.Instance.PaintToolNote, 1f);
					break;
				}
				else if (jellyIsSame)
				{
					// A matching jelly moves the pen to the finger's cell and keeps walking. A
					// blocked cell is stepped over without painting.
					SetDrawPos(GridUtils.PositionToGridPosition(drawingPosition));
				}
			}
		}
        
		// Runs on every pan frame, even when the throttle skipped the walk.
		KeepDrawing();
	}

	void DrawUpdate()
	{
		// t ramps up over 0.22 s from drawStartTime. It stays at 1 until 0.22 s after the last
		// drawTime refresh, then falls to 0 by 0.44 s.
		float localTime = Mathf.Clamp01((Time.time - drawStartTime) / ANIMATION_DURATION);
		float endTime   = 1.0f - Mathf.Clamp01((Time.time - (drawTime + ANIMATION_DURATION)) / ANIMATION_DURATION);
		float t = localTime * endTime;

		PenTransform.gameObject.SetActive(t < 0.001f ? false : true);

		// Eases the pen toward its target cell at a rate of 15 × deltaTime per frame.
		drawPosition = Vector3.Lerp(drawPosition, drawPositionTarget, 15f * Time.deltaTime);
		Vector3 worldPosition = SingleMasterBehaviour<GameCamera>.Instance.PositionToGuiCamera(drawPosition + new Vector3(0.7f, 0.7f, 0.0f) + DrawOffset * SingleMasterBehaviour<GameCamera>.Instance.ZoomLevel);
        // Keeps the depth of 10 set in SetDrawPos, overriding the converted z.
        worldPosition.z = drawPosition.z;
        
		PenTransform.position = worldPosition;
		PenTransform.rotation = Quaternion.Euler(15f,180f,270f);
		float scale = DrawScale * Jellies.GuiManager.PopupCurve.Evaluate(t);
		PenTransform.localScale = new Vector3(scale,scale,scale);

        // The tip effect exists only while the pen is fully popped in; otherwise it is stopped and
        // released.
        if (t >= 0.99f)
        {
            if (magicEffect == null)
                magicEffect = Jellies.Particles.FireEffect(ref Jellies.Particles.PenMagic, PenTipTransform.position);
            else
                magicEffect.SetPosition(PenTipTransform.position);
        }
        else if (magicEffect != null)
        {
            magicEffect.Stop();
            magicEffect = null;
        }

        UpdateColorPicking();
	}

	public override void Tick()
	{
        base.Tick();
		TouchUpdate();

		// Drawing mode lasts 0.5 s after the last refresh. The pen's shrink-out in DrawUpdate
		// already ends at 0.44 s.
		if ((isDrawing = Time.time - drawTime < 0.5f))
		{
			DrawUpdate();
		}
		else
		{
			float bounceAnimDuration = Jellies.GuiManager.BounceCurve[Jellies.GuiManager.BounceCurve.length - 1].time;
			// The bounce time is clamped to the curve's last key time, so the bounce holds its
			// final offset once played.
			float bounceAnimTime = Mathf.Clamp01((Time.time - lastChangeTime) / bounceAnimDuration) * bounceAnimDuration;
			Vector3 bouncePosOffset = orgPos;
			bouncePosOffset.y += Jellies.GuiManager.BounceCurve.Evaluate(bounceAnimTime);

			// The toolbar pen pops back in over 0.22 s, starting when the 0.5 s drawing window
			// ends.
			float popupAnimTime = Mathf.Clamp01((Time.time - (drawTime + 0.5f)) / ANIMATION_DURATION);
			PenTransform.gameObject.SetActive(true);

			if (Selected)
			{
				// While selected, the pen swings ±45° about y and pulses its scale ±5%, both at 5
				// rad/s.
				targetRotation = Quaternion.Euler(0, Mathf.Sin(Time.time * 5f) * 45, 0) * originalRotation;
				targetScale = (1.0f + DrawUpdateDelay * Mathf.Cos(Time.time * 5f)) * originalScale;
			}
			else
			{
				targetRotation = originalRotation;
				targetScale = originalScale;
			}

			// Both rotation and scale ease toward their targets at 5 × deltaTime per frame.
			PenTransformRotation = Quaternion.Slerp(PenTransformRotation, targetRotation, Time.deltaTime * 5f);
			PenTransform.rotation = PenTransformRotation;

			PenTransformLocalScale = Vector3.Lerp(PenTransformLocalScale, targetScale, Time.deltaTime * 5f);
			float popupAmount = Jellies.GuiManager.PopupCurve.Evaluate(popupAnimTime);
			PenTransform.localScale = PenTransformLocalScale * popupAmount;
			PenTransform.localPosition = bouncePosOffset;

            if (magicEffect != null)
            {
                magicEffect.Stop();
                magicEffect = null;
            }
		}
	}

	public void ReleaseTouch()
	{
		pan.Release();
	}

	void SetDrawPos(Vector3 drawPosition)
	{
		drawTime = Time.time;
		drawPositionTarget = drawPosition;
		// Depth 10 is carried into drawPosition and ends up as the pen's world z in DrawUpdate.
		drawPositionTarget.z = 10;
		
		// Only a new stroke restarts the pop-in and snaps the position. Mid-stroke moves glide
		// toward the target.
		if (!isDrawing)
		{
			drawStartTime = Time.time;
			this.drawPosition = drawPositionTarget;
		}
        
		// Painting or moving to a matching cell cancels a pending colour pick.
		colorPickingStartPos = false;
	}

    bool colorPickingStartPos;
    CompoundType jellyTypeAtStartDraw;

	void RestartDrawAtPos(Vector3 drawPosition, Jelly jellyAtPos = null)
	{
		drawTime = Time.time;
		drawPositionTarget = drawPosition;
		drawPositionTarget.z = 10;

		drawStartTime = Time.time;
		this.drawPosition = drawPositionTarget;

        // Arms colour picking only when the pressed jelly's type differs from the current pen
        // type.
        if (jellyAtPos != null && jellyAtPos.CompoundType != DrawCompoundType)
        {
            colorPickingStartPos = true;
            jellyTypeAtStartDraw = jellyAtPos.CompoundType;
        }
        else
            colorPickingStartPos = false;
	}

	void KeepDrawing()
	{
		// Refreshes drawTime only inside the active 0.5 s window, so it extends a stroke but
		// cannot revive an expired one.
		if (!isDrawing)
			return;
		drawTime = Time.time;
	}
}
