/*
 * A toolbar item that drives an eraser head: while it is selected, touch drags move the head over
 * the game world, and it removes jellies and realm objects under its world position. Each Tick
 * first reads input in TouchUpdate, which sends a drag started on the item itself to
 * LocalTouchUpdate and other drags to WorldTouchUpdate; both set targets through PrepareNewMove,
 * WarpMove and Move. The state field then picks UpdateNormal, UpdateMove or UpdateWarp, and Tick
 * ends by easing rotation and, outside a warp, scale. A warp shrinks the head over
 * warpOutDuration, pops it in at warpLocalPosition over WARP_IN_DURATION, then switches to
 * postWarpState.
 */
using System;
using UnityEngine;

public class DeleteItem : GuiItem
{
    /// <summary>
    /// In MoveDelete, UpdateMove returns before moving for this long after each bite, so the head
    /// pauses on the cell it just bit.
    /// </summary>
    private const float DeleteDelay = 0.06f;
    /// <summary>
    /// Within this window after a bite, UpdateMove skips Fly so the bite animation is not replaced.
    /// </summary>
    private const float DeleteAnimationDelay = 0.5f;
    private const float targetDepth = 10.0f;

    /// <summary>
    /// Set only in UpdateMove when a removable spot is reached; both delay checks read it.
    /// </summary>
    private float lastDeleteTime;

    private Vector3 originalLocalPosition;
    /// <summary>
    /// Head position in world coordinates; every delete and visibility check uses this, not
    /// HeadTransform.
    /// </summary>
    private Vector2 worldPosition;
    /// <summary>
    /// Set by Move from the latest touch, already snapped to a cell center.
    /// </summary>
    private Vector2 targetWorldPosition;

    private Quaternion targetRotation;
    private Quaternion originalRotation;

    public Transform HeadTransform;
    public GameObject Frame;

    public DeleteMonsterAnimationPlayer DeleteMonster;

    /// <summary>
    /// 1 inside the GUI area and 1 / ZoomLevel outside it; for example ZoomLevel 2 gives 0.5.
    /// </summary>
    private float targetScale = 1f;

    private GameCamera gameCamera;

    private PanTapGesture pan;

    /// <summary>
    /// Also caps deltaTime in the movement and rotation lerps: with factor 10, Min(dt, 0.1) * 10
    /// never exceeds 1, so a long frame cannot overshoot the target.
    /// </summary>
    private const float MOVE_THRESHOLD = 0.1f;

    private const float WARP_OUT_DURATION = 0.15f;
    private const float WARP_IN_DURATION = 0.15f;
    /// <summary>
    /// StopMoving does not warp home until this long after the last warp started.
    /// </summary>
    private const float WARP_COOLDOWN = 1.25f;

    // state of the delete item
    // normal means no action
    // move means that it is moving freely towards the target
    // move_delete means that it is moving directly towards target and deleting on the way
    // warp means that it is warping with specific animation
    private DeleteItemState state;

    // global time of last motion
    private float lastMoveTime;

    // whether we have left the gui area
    private bool hasLeftGui;

    // used for warp animation, relative local position for warping
    private Vector3 warpLocalPosition;

    // gobal time of start of warp
    private float warpTime;

    // scale used when we are warping
    private float warpStartScale;

    // indicates if warp is active
    private bool warping;

    // sound Source in charge of Move Sound
    private SASource moveSoundSource;

    public override Bounds Bounds
    {
        get
        {
            return RecursiveAdditions.TotalBounds(this.Frame, true);
        }
    }

    public Color FrameColor;

    public override bool Selected
    {
        set
        {
            // Without this return, setting the same value would reset state and request the GUI
            // mode switch again.
            if (value == this.Selected) return;

            base.Selected = value;

            Jellies.InputManager.Mode = value ? WorldInputMode.Delete : WorldInputMode.Normal;

            // Any change abandons a move or warp; the deselect branch below may set Warp again at
            // once.
            this.state = DeleteItemState.Normal;

            if (this.Selected)
            {
                this.DeleteMonster.GuiActive();
                Jellies.GuiManager.ToolFrame.SetDeleteMaterial(this.FrameColor);
                Jellies.GuiManager.RequestGUIModeSwitch<JellyGUI.ToolFrameMode>();
            }
            else
            {
                // Warps home only when the squared distance exceeds 10 (about 3.16 units); a
                // closer head is eased back by UpdateNormal.
                if ((this.HeadTransform.localPosition - this.originalLocalPosition).sqrMagnitude > 10f)
                {
                    this.WarpToLocalPosition(this.originalLocalPosition, WARP_OUT_DURATION);
                    this.postWarpState = DeleteItemState.Normal;
                }

                Jellies.GuiManager.RequestGUIModeSwitch<JellyGUI.NormalMode>();
                this.DeleteMonster.GuiIdle();
            }
        }
    }

    public override void Setup()
    {
        base.Setup();

        // Home pose is captured once; UpdateNormal, StopMoving and deselection all return the head
        // to it.
        this.originalLocalPosition = this.HeadTransform.localPosition;
        this.originalRotation = this.HeadTransform.rotation;

        this.gameCamera = SingleMasterBehaviour<GameCamera>.Instance;
        // The gesture maps screen positions to world points through the main camera, so
        // PullPanPositions on it yields world coordinates.
        this.pan = new PanTapGesture(this.touchReceiver, 0.4f, (touch) => (Vector2)Camera.main.ScreenToWorldPoint(touch.Position), null);
    }

    public override void Init()
    {
        base.Init();
        this.InitSubComponent(ref DeleteMonster);
    }

    public void ReleaseTouch()
    {
        this.pan.Release();
    }

    private bool IsVisibleFromGameCamera()
    {
        return gameCamera.GetFrustum().Contains(worldPosition);
    }
    
    private void StopMoving()
    {
        // If a bite is playing or the cooldown has not passed, nothing changes and UpdateMove
        // calls this again next frame until both conditions hold.
        if (!DeleteMonster.IsBite() && Time.time - warpTime > WARP_COOLDOWN)
        {
            hasLeftGui = false;
            DeleteMonster.GuiActive();
            WarpToLocalPosition(originalLocalPosition, WARP_OUT_DURATION);
            postWarpState = DeleteItemState.Normal;
        }
    }

    private bool IsWarpingOut()
    {
        // The warp-out phase is the first warpOutDuration seconds after warpTime; the warp-in
        // phase follows for WARP_IN_DURATION, and IsWarping covers both.
        return state == DeleteItemState.Warp && Time.time - warpTime < warpOutDuration;
    }

    private bool IsWarping()
    {
        return state == DeleteItemState.Warp && Time.time - warpTime < warpOutDuration + WARP_IN_DURATION;
    }

    private float WarpOutProgress()
    {
        return ProgressFromTimeDuration(warpTime, warpOutDuration);
    }

    private float WarpInProgress()
    {
        return ProgressFromTimeDuration(warpTime + warpOutDuration, WARP_IN_DURATION);
    }

    private float ProgressFromTimeDuration(float time, float duration)
    {
        // A zero duration counts as finished, which avoids dividing by zero; WarpMove passes 0 to
        // skip the shrink phase.
        if (duration == 0.0f)
        {
            return 1.0f;
        }
        return Mathf.Clamp01((Time.time - time) / duration);
    }

    private void UpdateTargetScaleOnInGui(bool inGui)
    {
        targetScale = inGui ? 1.0f : 1.0f / gameCamera.ZoomLevel;
    }

    private void WarpToLocalPosition(Vector3 position, float warpOutDuration)
    {
        this.warpOutDuration = warpOutDuration;

        // The destination's scale is what the head grows back to when it pops in.
        UpdateTargetScaleOnInGui(Jellies.GuiManager.IsPositionInGui(position));

        // if we are not currently warping, we save the current progress
        if (!IsWarpingOut())
        {
            // If a warp-out is already running, warpTime and the start scale are kept, so a new
            // target only changes where the head pops in.
            warpTime = Time.time;
            warpStartScale = HeadTransform.localScale.x;
        }

        state = DeleteItemState.Warp;
        warpLocalPosition = position;
    }

    private float warpOutDuration;
    /// <summary>
    /// Callers assign this right after WarpToLocalPosition; UpdateWarp switches to it when the warp
    /// ends.
    /// </summary>
    private DeleteItemState postWarpState;

    private void UpdateNormal()
    {
        // Each frame covers 5 * deltaTime of the remaining distance, about 8% at 60 fps.
        HeadTransform.localPosition = Vector3.Lerp(HeadTransform.localPosition, originalLocalPosition, Time.deltaTime * 5.0f);
        targetRotation = originalRotation;
        targetScale = 1.0f;

        if (!Selected)
        {
            DeleteMonster.GuiIdle();
        }

        // While a bite plays and the head has not left the GUI, this undoes the GuiIdle just
        // above.
        if (!hasLeftGui && DeleteMonster.IsBite())
        {
            DeleteMonster.GuiActive();
        }
    }

    private void UpdateWarp()
    {
        if (!IsWarping())
        {
            // worldPosition is resynced from where the head actually ended, so a following move
            // starts from there.
            state = postWarpState;
            var pos = HeadTransform.position;
            worldPosition = gameCamera.PositionFromGuiCamera(pos);
        }
        else
        {
            // get progres based on time (warping out or warping in)
            float targetScale = 0.0f;
            Vector3 targetPosition = HeadTransform.localPosition;

            if (IsWarpingOut())
            {
                float progress = Jellies.GuiManager.PopupCurve.Evaluate(WarpOutProgress());
                // Shrinks from the start scale toward 0.4; LerpUnclamped lets PopupCurve values
                // beyond 0..1 overshoot.
                targetScale = Mathf.LerpUnclamped(warpStartScale, 0.4f, progress);
                // move at real position during warp out
                targetPosition = HeadTransform.localPosition;
            }
            else
            {
                // warp in progress
                float progress = Jellies.GuiManager.PopupCurve.Evaluate(WarpInProgress());
                // this.targetScale is the field set by UpdateTargetScaleOnInGui, not the local
                // shadowing it.
                targetScale = Mathf.LerpUnclamped(0.4f, this.targetScale, progress);
                targetPosition = warpLocalPosition;
                HeadTransform.rotation = targetRotation = this.originalRotation;
            }

            HeadTransform.localScale = Vector3.one * targetScale;
            HeadTransform.localPosition = targetPosition;

            // worldPosition still holds the pre-warp position until the warp ends, so deletes
            // happen there.
            if (TryDeleteStuff())
            {
                DeleteMonster.Bite();
            }
        }
    }

    private void UpdateMove()
    {
        // Touch input calls Move every frame of a drag; no call for 0.1 s ends the move.
        if (Time.time - lastMoveTime > MOVE_THRESHOLD)
        {
            StopMoving();
        }

        // The returned source is stored and passed back on every call.
        moveSoundSource = Jellies.Audio.PlayLoop(SingleMasterBehaviour<JelliesAudioHubGame>.Instance.EraserMoves, moveSoundSource);

        // if we have just changed from delete to move, we should play a bite animation
        if (state == DeleteItemState.MoveDelete && Time.time - lastDeleteTime < DeleteAnimationDelay)
        {
            // do nothing
        }
        else
        {
            DeleteMonster.Fly();
        }

        // MoveDelete deletes at the current position every frame, then freezes motion for
        // DeleteDelay after a bite.
        if (state == DeleteItemState.MoveDelete)
        {
            TryDeleteStuff();
            if (Time.time - lastDeleteTime < DeleteDelay)
            {
                return;
            }
        }

        // slowly move to target
        worldPosition = Vector2.Lerp(worldPosition, targetWorldPosition, Mathf.Min(Time.deltaTime, MOVE_THRESHOLD) * (state == DeleteItemState.Move ? 10.0f : 5.0f));
        // World position is converted to GUI camera space, and z is forced to targetDepth.
        Vector3 diff = this.gameCamera.PositionToGuiCamera(worldPosition);
        HeadTransform.position = new Vector3(diff.x, diff.y, targetDepth);


        // keep track of if we have left GUI
        bool wasInGui = !this.hasLeftGui && Jellies.GuiManager.IsPositionInGui(diff);
        this.hasLeftGui = !wasInGui;
        UpdateTargetScaleOnInGui(wasInGui);

        // check if we are near the target, that way we trigger delete while moving
        Vector2 deltaPosition = targetWorldPosition - worldPosition;
        // Within sqrt(0.3), about 0.55 world units, of the target, Move becomes MoveDelete and
        // deletes along the rest of the path.
        if (state == DeleteItemState.Move && deltaPosition.sqrMagnitude < 0.3f)
        {
            state = DeleteItemState.MoveDelete;
        }
        else if (state == DeleteItemState.MoveDelete && CanRemoveAtPosition(worldPosition))
        {
            // A bite already playing is restarted rather than left to finish.
            if (DeleteMonster.IsBite())
            {
                DeleteMonster.ForceRestart();
            }
            else
            {
                DeleteMonster.Bite();
            }

            lastDeleteTime = Time.time;
        }

        // Facing uses the remaining distance to the target, not the frame's velocity.
        AngleBasedOnMovement(deltaPosition);
    }

    private bool CanRemoveAtPosition(Vector2 position)
    {
        return IsVisibleFromGameCamera() && Jellies.JellyManager.CanRemoveAtPosition(position);
    }

    private bool TryDeleteStuff()
    {
        // Nothing is deleted while worldPosition is outside the game camera frustum.
        if (!IsVisibleFromGameCamera())
        {
            return false;
        }

        bool hasdeleted = false;

        if (Jellies.JellyManager.RemoveJellyAtPosition(worldPosition, JellyAnimationFlag.NONE, false))
        {
            Jellies.Audio.PlayEffect(SingleMasterBehaviour<JelliesAudioHubGame>.Instance.EraserEatsJelly);
            hasdeleted = true;
        }

        // Both removals are tried; the result is true if either succeeded, but only a jelly
        // removal plays the eat sound.
        if (Jellies.CurrentWorld.CurrentRealm.DeleteObjectsAtPosition(worldPosition))
        {
            hasdeleted = true;
        }

        return hasdeleted;
    }

    public override void Tick()
    {
        base.Tick();

        // Input is read first so a Move or warp from this frame's touch takes effect in the same
        // Tick.
        TouchUpdate();

        switch (state)
        {
            case DeleteItemState.Normal:
                UpdateNormal();
                break;

            case DeleteItemState.Move:
            case DeleteItemState.MoveDelete:
                UpdateMove();
                break;

            case DeleteItemState.Warp:
                UpdateWarp();
                break;
        }

        HeadTransform.rotation = Quaternion.Slerp(HeadTransform.rotation, targetRotation, Mathf.Min(Time.deltaTime, MOVE_THRESHOLD) * 2.75f);
        // During a warp UpdateWarp sets the scale directly, so this ease is skipped to avoid
        // fighting it.
        if (!IsWarping())
        {
            HeadTransform.localScale = Vector3.one * Mathf.Lerp(HeadTransform.localScale.x, targetScale, Time.deltaTime * 5.0f);
        }
    }

    private void TouchUpdate()
    {
        PanGesture panGesture = Jellies.InputManager.GetPan();

        // The item's own drag wins when the world pan is inactive or its TouchTime is smaller; the
        // world pan is handled only while Selected.
        if (this.pan.IsActive() && (!panGesture.IsActive() || this.pan.TouchTime() < panGesture.TouchTime()))
        {
            LocalTouchUpdate();
        }
        else if (Selected)
        {
            WorldTouchUpdate(panGesture);
        }
    }
    
    private void WorldTouchUpdate(PanGesture pan)
    {
        // The release sound plays whether or not the pan is still reported as panning.
        if (pan.PullReleased())
        {
            Jellies.Audio.PlayEffect(SingleMasterBehaviour<JelliesAudioHubGame>.Instance.ReleaseEraseTool);
        }

        if (pan.PullIsPanning())
        {
            // The first panning frame of a world drag starts a new move; later frames only
            // retarget.
            if (pan.PullPressed())
            {
                ProcessWorldPress(pan);
            }
            else
            {
                ProcessWorldPan(pan);
            }
        }
    }

    /// <summary>
    /// TouchTime of the tap that selected the item; the release of that same touch must not
    /// deselect it.
    /// </summary>
    private float selectedTouchTime = 0f;
    /// <summary>
    /// True once the current drag from the item has left the GUI area; each new tap press clears
    /// it.
    /// </summary>
    private bool hasEnteredWorld=false;

    private void LocalTouchUpdate()
    {
        hasEnteredWorld &= !this.pan.PullTapPressed();

        if (!Selected)
        {
            if (this.pan.PullTapPressed())
            {
                this.selectedTouchTime = pan.TouchTime();
                Jellies.Audio.PlayEffect(SingleMasterBehaviour<JelliesAudioHubGame>.Instance.EraseToolButton, 1f);
                Toolbar.SelectItem(this);
            }
        }
        else
        {
            if (this.selectedTouchTime != this.pan.TouchTime() && this.pan.PullTapReleased())
            {
                Jellies.Audio.PlayEffect(SingleMasterBehaviour<JelliesAudioHubGame>.Instance.EraseToolButton, 1f);
                Toolbar.DeselectItem(this);
            }

            if (this.pan.PullIsPanning())
            {
                if (hasEnteredWorld)
                {
                    ProcessPan(pan);
                }
                else if (!Jellies.GuiManager.IsPositionInGui(SingleMasterBehaviour<GameCamera>.Instance.PositionToGuiCamera(this.pan.PullPanPositions())))
                {
                    hasEnteredWorld = true;
                    ProcessPress(pan);
                }
            }
        }
    }

    private void ProcessWorldPress(PanGesture pan)
    {
        Vector2 position = GridPositionFromPosition(pan.PullPanPositions());

        PrepareNewMove(position);
        // A world press may warp to the cell; a drag from the item skips WarpMove, so the head
        // flies out from the button.
        WarpMove(position);
        Move(position);
    }

    private void ProcessPress(PanGesture pan)
    {
        Vector2 position = GridPositionFromPosition(pan.PullPanPositions());

        PrepareNewMove(position);
        Move(position);
    }

    private void ProcessPan(PanGesture pan)
    {
        Vector2 position = GridPositionFromPosition(pan.PullPanPositions());

        Move(position);
    }

    private void ProcessWorldPan(PanGesture pan)
    {
        Vector2 position = GridPositionFromPosition(pan.PullPanPositions());

        WarpMove(position);
        Move(position);
    }

    private void PrepareNewMove(Vector2 gridPos)
    {
        // Only Normal becomes Move; a running move or warp keeps its state.
        if (state == DeleteItemState.Normal)
        {
            state = DeleteItemState.Move;
        }

        // worldPosition jumps to the pressed cell so the immediate delete happens there, before
        // the head arrives.
        worldPosition = gridPos;

        if (TryDeleteStuff())
        {
            DeleteMonster.Bite();
        }
    }

    private void WarpMove(Vector2 gridPos)
    {
        // if it has been too long since last move then do a warp movement (this is checked explicitly, update is not always called)
        bool shouldWarp = (Time.time - lastMoveTime) > Mathf.Max(MOVE_THRESHOLD, Time.deltaTime * 3f);

        // do the warping if need be
        if (shouldWarp)
        {
            // The target goes from world to GUI camera space, then into the head parent's local
            // space; a 0 shrink duration, used when no warp is running, goes straight to pop-in.
            WarpToLocalPosition(
                this.HeadTransform.parent.InverseTransformPoint(gameCamera.PositionToGuiCamera(gridPos)),
                IsWarping() ? WARP_OUT_DURATION : 0.0f
            );

            postWarpState = DeleteItemState.MoveDelete;
        }
    }

    private void Move(Vector2 gridPos)
    {
        lastMoveTime = Time.time;
        // Only records the target and time; UpdateMove does the motion.
        targetWorldPosition = gridPos;
    }

    private Vector2 GridPositionFromPosition(Vector2 position)
    {
        // Half a cell is added on both axes; with GridSize 1, a grid result of (3, 2) becomes
        // (3.5, 2.5).
        return GridUtils.PositionToGridPosition(position) + Vector2.one * Jellies.Settings.GridSize / 2.0f;
    }

    private void AngleBasedOnMovement(Vector3 diff)
    {
        // Below 0.001 squared, about 0.03 units, the head faces yaw 180.
        if (diff.sqrMagnitude < 0.001f)
        {
            targetRotation = Quaternion.Euler(0, 180, 0);
        }
        else
        {
            Vector3 up = -Vector3.Cross(diff, Vector3.forward);
            // The sign flip keeps up.y non-negative; Mathf.Sign(0) is 1, so a zero y is left as
            // is.
            up *= Mathf.Sign(up.y);

            Vector3 eulerAngle = Quaternion.LookRotation(diff, up).eulerAngles;
            float minAngle = 120.0f;
            float maxAngle = 250.0f;
            // Yaw is clamped to 120..250 degrees, at most 60 and 70 degrees either side of the
            // resting 180.
            if (eulerAngle.y < minAngle)
            {
                eulerAngle.y = minAngle;
            }
            else if (eulerAngle.y > maxAngle)
            {
                eulerAngle.y = maxAngle;
            }

            targetRotation = Quaternion.Euler(eulerAngle);
        }
    }
}
