/*
 * Moves a platform collider back and forth on a straight path through a pivot, placing it by
 * shared play time plus a per-object timeslot shift rather than by accumulated motion. The path
 * end is one byte on MovingObjectState, a grid cell whose offset from the pivot cell gives the
 * path; UpdateCycleMovement turns it into endpoints and cycle length. Each frame CalculateVelocity
 * turns progress into a displacement from currentPosition, Move applies it and GetVelocity reports
 * it per second. Delay and UpdateNewExtremePoint change the timeslot and set syncProgress, which
 * SyncProgress eases toward the new real progress.
 */
using UnityEngine;

public class MovingPlatform : IColliderOwner
{
    public const byte MOVEMENT_GRID_SIZE = 4;
    public const byte DEFAULT_TIMING_SLOT = 0;
    public const float PER_BLOCK_MOVEMENT_DURATION = 2f;

    /// <summary>
    /// Sentinel for no easing; -2 lies below the span that syncProgress reaches through the one-lap
    /// wraparound shift.
    /// </summary>
    private const float NO_PROGRESS_SYNC = -2f;

    //movement data
    private Vector2 originalPlatformPosition;
    /// <summary>
    /// Offset from the root object's collider position; the collider sits at that position plus
    /// this offset.
    /// </summary>
    private Vector2 currentPosition;
    /// <summary>
    /// Path ends as offsets from the root collider: the pivot offset plus and minus the stored grid
    /// offset.
    /// </summary>
    private Vector2 maxPlatformPosition;
    private Vector2 minPlatformPosition;
    private float cycleDuration; //Time for one full cycle from start to start
    /// <summary>
    /// Pivot cell at column 0, row 4, so stored rows 1 to 7 lie three rows below to three rows
    /// above it.
    /// </summary>
    private Vector2i pivotGridCoordinates = new Vector2i(0, MOVEMENT_GRID_SIZE);

    //timing data
    private FrameCached<Vector3> FrameLocalVelocity;
    private JObject rootObject;
    private bool isFirstFrame = true;

    //sync method
    private float previousProgress;
    /// <summary>
    /// While this is not the sentinel, the platform follows this eased value instead of the real
    /// progress.
    /// </summary>
    private float syncProgress = NO_PROGRESS_SYNC;

    public MovingPlatform(JObject rootObject)
    {
        this.rootObject = rootObject;

        currentPosition = originalPlatformPosition = new Vector2(0.5f, 0);
        
        BoxCollider2D prefabCollider = GetMovingObjectPrefab().OriginalCollider;
        // The box is as wide and tall as the prefab's collider, with its top edge at local y = 1.
        Bounds prefabColliderLocalBounds = new Bounds(
            new Vector3(0, 1 - (prefabCollider.size.y/2), 0),
            new Vector3(prefabCollider.size.x, prefabCollider.size.y, 0));
        
        const CollisionLayer layer = CollisionLayer.MovingPlatforms;
        Collider = new PrimitiveCollider(
            this, 
            rootObject.Collider.Position + originalPlatformPosition,
            RectExtensions.RectFromBounds(prefabColliderLocalBounds), 
            layer, 
            (CollisionLayer) 0, 
            CollisionDirection.Down);
        
        FrameLocalVelocity = new FrameCached<Vector3>(CalculateVelocity);
        // Must run before CurrentProgress, which divides by cycleDuration.
        UpdateCycleMovement();

        float progress = CurrentProgress();
        // Placing the platform now keeps the first displacement to one frame's worth instead of
        // the whole gap from the pivot.
        HardSetPositionToProgress(progress);
    }

    public ICollider Collider { get; set; }

    public void HardSetPositionToProgress(float progress)
    {
        // Both must be set together, or the next displacement is measured from a stale offset.
        currentPosition = (Vector2)PlatformPositionAtProgress(progress);
        Collider.Position = (Vector2)PositionAtProgress(progress);
    }
    
    public Vector2i GetRootObjectPosition()
    {
        return rootObject.GridPosition;
    }
    public MovingObject GetMovingObject()
    {
        if (rootObject != null && rootObject.CurrentView != null)
        {
            return rootObject.CurrentView as MovingObject;
        }
        return null;
    }
    
    private MovingObject GetMovingObjectPrefab()
    {
        return rootObject == null ? null : rootObject.Blueprint.Prefab as MovingObject;
    }

    public void AddCollider(Realm realm = null)
    {
        if (realm == null)
        {
            realm = Jellies.CurrentWorld.CurrentRealm;
        }

        realm.CollisionSystem.AddMovingPlatformCollider(Collider);
        realm.MovingPlatformManager.AddMovingPlatform(this);
    }
    
    public void RemoveCollider(Realm realm = null)
    {
        if (realm == null)
        {
            realm = Jellies.CurrentWorld.CurrentRealm;
        }

        // Removal is split: this drops only the collider, while PrepareDestroy drops the manager
        // entry.
        realm.CollisionSystem.RemoveMovingPlatformCollider(Collider);
    }
    
    public void PrepareDestroy(Realm realm)
    {
        realm.MovingPlatformManager.RemoveMovingPlatform(this);
    }
    
    public void Delay()
    {
        Jellies.Audio.PlayEffect(SingleMasterBehaviour<JelliesAudioHubGame>.Instance.BrakeMovingPlatform);
        
        byte timeSlot = GetTimeslot();
        // Steps back one timeslot with wraparound; with 4 slots, slot 0 becomes (4 + 0 - 1) % 4 =
        // 3. That takes 2 s off the effective time, so on an 8 s cycle real progress drops back by
        // 0.25.
        int newTimeslot = (GetMaxTimeSlots() + (timeSlot - 1)) % GetMaxTimeSlots();
        // An easing already running is kept; otherwise the current progress is frozen. Real
        // progress is now behind it, so SyncProgress holds the platform still until time catches
        // up.
        syncProgress = syncProgress == NO_PROGRESS_SYNC ? CurrentProgress() : syncProgress;
        Jellies.CurrentWorld.CurrentRealm.SetObjectTimeslot(rootObject, (byte) newTimeslot);
        previousProgress = CurrentProgress();
    }
    
    public void UpdateNewExtremePoint(Vector2 newPosition)
    {
        // The drag offset from the root collider's center is truncated toward zero, clamped to 3
        // blocks either way per axis, then shifted to grid coordinates around the pivot.
        Vector2 platformOffset = newPosition - rootObject.Collider.Bounds.center;
        int MAX_MOVE_DISTANCE_FROM_PIVOT = MOVEMENT_GRID_SIZE - 1;
        int MIN_MOVE_DISTANCE_FROM_PIVOT = -MAX_MOVE_DISTANCE_FROM_PIVOT;
        
        Vector2i gridDistanceFromPivot = new Vector2i(
            Mathf.Clamp((int)platformOffset.x, MIN_MOVE_DISTANCE_FROM_PIVOT, MAX_MOVE_DISTANCE_FROM_PIVOT),
            Mathf.Clamp((int)platformOffset.y, MIN_MOVE_DISTANCE_FROM_PIVOT, MAX_MOVE_DISTANCE_FROM_PIVOT));
        Vector2i newExtremeGridCoordinates = gridDistanceFromPivot + pivotGridCoordinates;
        
        float newProgress = 0;
        
        // A zero offset would give no path, so it becomes one block right.
        if (newExtremeGridCoordinates == pivotGridCoordinates)
        {
            newExtremeGridCoordinates = pivotGridCoordinates + new Vector2i(1, 0);
        }
        else if (newExtremeGridCoordinates.X < 0) //the extreme is to the left
        {
            // mirror to the other side
            newExtremeGridCoordinates.X = newExtremeGridCoordinates.X * -1;
            //Flip the Y axis
            newExtremeGridCoordinates.Y = MOVEMENT_GRID_SIZE*2 - newExtremeGridCoordinates.Y;
            //Platform will have completed it half way, progress will be 0.5
            newProgress = 0.5f;
        }
        else if (newExtremeGridCoordinates.X == 0 && newExtremeGridCoordinates.Y > pivotGridCoordinates.Y) //the extreme is above median line
        {
            newProgress = 0.5f;
            newExtremeGridCoordinates.Y = MOVEMENT_GRID_SIZE*2 - newExtremeGridCoordinates.Y;
        }
        
        // Left-side or above-pivot ends are mirrored through the pivot into the stored half, and
        // the platform starts at progress 0.5 of that path. Example: offset (-2.7, 1.2) becomes
        // (-2, 1), then cell (-2, 5), mirrored to (2, 3), giving byte 3*4+2 = 14.
        byte movementGridPosition = GridCoordinatesToGridPosition(newExtremeGridCoordinates);
        
        Jellies.CurrentWorld.CurrentRealm.SetObjectMovementGridPosition(rootObject, movementGridPosition);
        UpdateCycleMovement();
        UpdateTimeslotForProgress(newProgress);
    }

    public Vector2 MovementGridPositionToPivotOffset(byte movementGridPosition)
    {
        // Inverse of GridCoordinatesToGridPosition: byte 14 gives x = 2 and y = 3, which is offset
        // (2, -1).
        int y = movementGridPosition / MOVEMENT_GRID_SIZE;
        int x = movementGridPosition % MOVEMENT_GRID_SIZE;
        return new Vector2(x, y) - pivotGridCoordinates.ToVector2();
    }
    
    public byte GridCoordinatesToGridPosition(Vector2i gridCoordinates)
    {
        return (byte) (gridCoordinates.Y * MOVEMENT_GRID_SIZE + gridCoordinates.X);
    }

    public void UpdateCycleMovement()
    {
        Vector2 distanceFromPivot = MovementGridPositionToPivotOffset(GetMovementGridPosition());

        // x needs no Abs, since it comes from a remainder and is 0 to 3. cycleDuration ends up as
        // 4 × max(x, |y|), so offset (2, -1) gives 8 s, and byte 16, offset (0, 0), gives zero and
        // is logged.
        float maxDistanceFromPivot = Mathf.Max(distanceFromPivot.x, Mathf.Abs(distanceFromPivot.y));
        float percentage = maxDistanceFromPivot * 2;

        Vector2 offsetFromPivotPercentage = distanceFromPivot;
        // The ends are symmetric about the pivot offset, so the path passes through it.
        maxPlatformPosition = originalPlatformPosition + offsetFromPivotPercentage;
        minPlatformPosition = originalPlatformPosition - offsetFromPivotPercentage;
        
        cycleDuration = percentage * 2; //*2 because we go back and forth
        if (cycleDuration == 0)
        {
            Debug.LogError("cycleDuration is zero!");
        }
    }

    public Vector3 PlatformPositionAtProgress(float progress)
    {
        // MovementCurve reshapes progress before the lerp from the max end to the min end.
        float time = GetMovingObjectPrefab().MovementCurve.Evaluate(progress);
        Vector3 platformPosition = Vector3.Lerp(maxPlatformPosition, minPlatformPosition, time);

        return platformPosition;
    }
    public Vector3 PositionAtProgress(float progress)
    {
        return Vec3.New(rootObject.Collider.Position) + PlatformPositionAtProgress(progress);
    }

    public Vector3 PositionAtSyncProgress()
    {
        return PositionAtProgress(syncProgress);
    }
    
    public Vector3 PositionAtCurrentProgress()
    {
        float time = CurrentProgress();
        return PositionAtProgress(time);
    }

    public void StopSyncing()
    {
        syncProgress = NO_PROGRESS_SYNC;
    }

    //functions to get the networked values of the platform
    private byte GetTimeslot()
    {
        return rootObject == null ? DEFAULT_TIMING_SLOT : rootObject.MovingObjectState.Timeslot;
    }

    private byte GetMovementGridPosition()
    {
        // Without a root object, both getters return 0.
        return rootObject == null ? DEFAULT_TIMING_SLOT : rootObject.MovingObjectState.MovementGridPosition;
    }

    private float GetPlatformTime()
    {
        return Jellies.CurrentWorld.PlayTime.Value;
    }

    public void DebugPrint()
    {
        Debug.Log("progress " + CurrentProgress() + " time " + GetPlatformTime() + " pos at current prog " + PositionAtCurrentProgress() + " current pos " + Collider.Position + " frame " + Time.frameCount);
    }
    
    private byte GetMaxTimeSlots()
    {
        // One timeslot per 2 s of cycle, rounded down, so an 8 s cycle has 4.
        return (byte)Mathf.Floor(cycleDuration / 2f);
    }

    public void UpdateTimeslotForProgress(float progress)
    {
        // Picks the slot that brings (time + slot × 2) mod cycle to progress × cycle, rounded up
        // to whole slots. Example: time 13, cycle 8, progress 0.5 gives elapsed 9, time left 7 and
        // slot ceil(3.5) = 4, so real progress is 21 % 8 / 8 = 0.625, eased toward from 0.5.
        float elapsedTime = GetPlatformTime() - (progress * cycleDuration);
        float timeLeftOfCurrentCycle = cycleDuration - (elapsedTime % cycleDuration);
        Jellies.CurrentWorld.CurrentRealm.SetObjectTimeslot(rootObject, (byte)Mathf.CeilToInt(timeLeftOfCurrentCycle / 2));
    
        syncProgress = progress;
        previousProgress = CurrentProgress();
    }
    
    private float SyncProgress(float progress)
    {
        // When the other way round the 0–1 loop is shorter, the larger value is lowered by one
        // lap. Sync 0.9 with real 0.1 becomes sync -0.1 and chases forward 0.2; sync 0.1 with real
        // 0.9 becomes real -0.1, which is behind and leads to the hold below.
        float abs = Mathf.Abs(progress - syncProgress);

        if (abs > (1f - abs))
        {
            // A wraparound will help us sync faster
            if (syncProgress > progress)
            {
                syncProgress--;
            }
            else
            {
                progress--;
            }
        }

        // Whenever real progress is behind, the eased value is folded into 0–1 and returned
        // unchanged, so the platform stands still until real progress passes it.
        if (progress < syncProgress)
        {
            // We wrapped. Skip past the barrier.
            previousProgress = progress;
            syncProgress = Mathf.Repeat(syncProgress, 1);

            return syncProgress;
        }

        float progressDelta = progress - syncProgress;
        // Real progress made since the last frame, corrected by one lap if it wrapped.
        float syncProgressSpeed = progress - previousProgress;

        if (syncProgressSpeed < 0)
        {
            // We wrapped
            syncProgressSpeed++;
        }

        // Each step is at least 1.3 times the real speed, so the gap closes, and never more than
        // the gap, so it never overshoots.
        float scrollSpeed = Mathf.Min(Mathf.Max(progressDelta * Time.deltaTime * 1f, syncProgressSpeed * 1.3f),
            progressDelta);

        float newSyncProgress = syncProgress + scrollSpeed;
        syncProgress = newSyncProgress;

        // Only the returned value is folded into 0–1; the field may stay negative until it catches
        // up.
        if (newSyncProgress < 0)
        {
            newSyncProgress++;
        }

        if (Mathf.Abs(progress - syncProgress) < 0.001f)
        {
            syncProgress = NO_PROGRESS_SYNC;
        }

        previousProgress = progress;

        return newSyncProgress;
    }
    
    private float CurrentProgress()
    {
        // Example: time 13 s, slot 1, cycle 8 gives (13 + 2) % 8 = 7, which is progress 0.875.
        return ((GetPlatformTime() + GetTimeslot() * PER_BLOCK_MOVEMENT_DURATION) % cycleDuration) / cycleDuration;
    }

    private Vector3 CalculateVelocity()
    {
        if (isFirstFrame)
        {
            // Wait until the second frame for moving platforms.
            // If the platform were to start moving in its first frame, it would cause
            // character positions to look wonky because their positions are only
            // updated in post-update (i.e., after the first physics update)
            isFirstFrame = false;
            return Vector3.zero;
        }

        if (!ShouldMove())
        {
            return Vector3.zero;
        }

        float progress = CurrentProgress();
        if (syncProgress != NO_PROGRESS_SYNC)
        {
            progress = SyncProgress(progress);
        }

        Vector3 newOffset = PlatformPositionAtProgress(progress);
        // This is a per-frame displacement of the offset, not a rate; GetVelocity divides it by
        // deltaTime.
        Vector3 velocity = newOffset - Vec3.New(currentPosition);
        return velocity;
    }

    public void ColliderMovedToPosition(Vector2 position)
    {
        var obj = GetMovingObject();

        if (obj != null)
        {
            obj.SetPosition(position);
        }
    }
    
    public void OnCollide(IColliderOwner owner, Vector2 direction)
    {
    }

    public Vector3 GetVelocity()
    {
        Vector3 count = FrameLocalVelocity.Value;

        return count / Time.deltaTime;
    }

    private bool ShouldMove()
    {
        MovingObject mov = GetMovingObject();
        // Dragging from the GUI always stops movement; with no view, that is the only check.
        return !rootObject.DraggedFromGui && (mov == null || mov.ShouldMove());
    }

    public void Move()
    {
        if (!ShouldMove())
        {
            return;
        }

        currentPosition = currentPosition + Vec2.New(FrameLocalVelocity.Value);
        // The collider is re-placed from the root collider's position, so it also follows the root
        // object.
        Collider.Position = rootObject.Collider.Position + currentPosition;
    }
}
