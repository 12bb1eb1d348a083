/*
 * Shows a moving platform and lets the player drag its platform with a pan gesture. While the pan
 * is active the platform eases toward the pointer, with a damped overshoot past three units. On
 * release the platform lerps to the position its synced progress gives, and its collider comes
 * back when the lerp ends. Setup strips the original collider, and on weaker devices it also
 * strips the endpoint and touch-circle visuals. Methods that reach the platform or its collider
 * expect SetRootObject to have supplied a root object first.
 */
using UnityEngine;

#pragma warning disable IDE1006 // Naming Styles

public class MovingObject : JObjectView
{

    /// <summary>
    /// Remembered visibility of the two touch circles, re-applied whenever the object is placed in
    /// the world, because activating the in-world components turns every circle on.
    /// </summary>
    private bool platformTouchActive, objectTouchActive;

    /// <summary>
    /// Yields 0 when no root object is set.
    /// </summary>
    private byte GetTimeslot()
    {
        return rootObject == null ? (byte)0 : rootObject.MovingObjectState.Timeslot;
    }

    private byte GetMovementGridPosition()
    {
        return rootObject == null ? (byte)0 : rootObject.MovingObjectState.MovementGridPosition;
    }

    /// <summary>
    /// Yields null without a root object; the callers in this class use the result directly.
    /// </summary>
    public MovingPlatform GetMovingPlatform()
    {
        return rootObject != null ? rootObject.GetMovingPlatform() : null;
    }

    public AnimationCurve MovementCurve;

    public BoxCollider2D OriginalCollider;

    public GameObject MovingPlatformGameObject;

    public Transform NodeTransform;

    public GameObject EndPoint1, EndPoint2, EndPointLine;

    public GameObject PlatformTouchCircleActive;
    public GameObject ObjectTouchCircleActive;

    public Transform GetPlatformTransform()
    {
        return MovingPlatformGameObject.transform;
    }

    /// <summary>
    /// The platform's z ends up at minus the offset, e.g. a layer offset of 2 gives z = -3.
    /// </summary>
    public void SetPosition(Vector2 position)
    {
        Vector3 offset = Vector3.forward * CalculateZOffset();
        MovingPlatformGameObject.transform.position = Vec3.New(position, 0f) - offset;
    }

    public override void Setup()
    {
        base.Setup();

        RemoveFluff();
    }

    private float CalculateZOffset()
    {
        return 1 + RenderLayerManager.MovingPlatformLayer.GetZOffset();
    }

    /// <summary>
    /// The original collider is removed on every device; the visual extras go only on devices rated
    /// at most semi-low-end. Nulling the fields lets the null checks elsewhere skip them.
    /// </summary>
    private void RemoveFluff()
    {
        Object.Destroy(OriginalCollider);
        OriginalCollider = null;

        if (!DevicePerformanceExtensions.CurrentDevicePerformance().IsAtMostSemiLowEnd( )){
            return;
        }

        Object.Destroy(EndPoint1);
        EndPoint1 = null;
        Object.Destroy(EndPoint2);
        EndPoint2 = null;
        Object.Destroy(EndPointLine);
        EndPointLine = null;

        Object.Destroy(ObjectTouchCircleActive);
        ObjectTouchCircleActive = null;
        Object.Destroy(PlatformTouchCircleActive);
        PlatformTouchCircleActive = null;
    }

    /// <summary>
    /// Endpoints start at progress 0. While the object is still being dragged from the GUI its
    /// in-world visuals stay hidden; otherwise the circles are reset from the flags after
    /// activation switched them all on.
    /// </summary>
    public override void SetRootObject(JObject newRootObject)
    {
        base.SetRootObject(newRootObject);

        UpdateEndPointPositions(GetMovingPlatform().PositionAtProgress(0));

        ActivateInWorldComponents(!newRootObject.DraggedFromGui);

        if (!newRootObject.DraggedFromGui)
        {
            UpdatePlatformTouchCircles(platformTouchActive);
            UpdateObjectTouchCircles(objectTouchActive);
        }
    }

    /// <summary>
    /// Non-null while a pan owns the platform; it blocks new pans and, through ShouldMove, suspends
    /// normal movement.
    /// </summary>
    private PanGesture platformPan;

    public bool CanAcceptPlatformPan()
    {
        return platformPan == null && !Locked;
    }

    /// <summary>
    /// The collider is removed so the dragged platform takes no part in physics; it returns only
    /// when the placing lerp finishes.
    /// </summary>
    public void TakePlatformPan(PanGesture pan)
    {
        Jellies.Audio.PlayEffect(SingleMasterBehaviour<JelliesAudioHubGame>.Instance.PickUpMovingPlatform);
        platformTouchActive = true;
        UpdatePlatformTouchCircles(platformTouchActive);

        platformPan = pan;

        GetMovingPlatform().RemoveCollider();
    }

    private bool lerpingIntoPlace;

    private float lerpIntoPlaceStartTime, lerpIntoPlaceDuration;

    private Vector3 lerpStartPosition, lerpTargetPosition;

    /// <summary>
    /// Also reused in Overshoot as the factor that damps distance past the limit.
    /// </summary>
    const float LERP_INTO_PLACE_MIN_DURATION = 0.1f;

    public bool ShouldMove()
    {
        return platformPan == null && !lerpingIntoPlace;
    }

    /// <summary>
    /// Locked keeps CanAcceptPlatformPan false for the whole lerp. Duration is distance divided by
    /// 5, with a floor of 0.1 s: 2 units take 0.4 s, and 0.3 units take 0.1 s instead of 0.06 s.
    /// </summary>
    private void StartLerpIntoPlace(Vector3 targetPosition)
    {
        Locked = true;
        lerpingIntoPlace = true;
        lerpIntoPlaceStartTime = Time.time;
        lerpStartPosition = GetPlatformTransform().localPosition;
        lerpTargetPosition = targetPosition;
        lerpIntoPlaceDuration = Mathf.Max((lerpTargetPosition - lerpStartPosition).magnitude * (1f / 5f), LERP_INTO_PLACE_MIN_DURATION);
    }

    /// <summary>
    /// Progress runs through the snap curve; the first tick after the duration restores the
    /// collider and unlocks the object.
    /// </summary>
    private void LerpIntoPlace()
    {
        float time = Time.time - lerpIntoPlaceStartTime;
        if (time < lerpIntoPlaceDuration)
        {
            float t = Mathf.Clamp01(time / lerpIntoPlaceDuration);
            t = Jellies.Meshes.JellySnapCurve.Evaluate(t);
            MovingPlatformGameObject.transform.localPosition = Vector3.Lerp(lerpStartPosition, lerpTargetPosition, t);
        }
        else
        {
            GetMovingPlatform().AddCollider();
            lerpingIntoPlace = false;
            Locked = false;
        }
    }

    /// <summary>
    /// Values within ±3 pass through; beyond that, only a tenth of the excess counts. For example 5
    /// gives 3 + 0.1·2 = 3.2, and -4 gives -3 - 0.1·1 = -3.1.
    /// </summary>
    private float Overshoot(float axisDistanceFromPivot)
    {
        const int max = 3, min = -max;
        if (axisDistanceFromPivot > max)
        {
            return max + LERP_INTO_PLACE_MIN_DURATION * (axisDistanceFromPivot - max);
        }
        if (axisDistanceFromPivot < min)
        {
            return min - LERP_INTO_PLACE_MIN_DURATION * (min - axisDistanceFromPivot);
        }
        return axisDistanceFromPivot;
    }

    /// <summary>
    /// An active lerp advances first, then pan following, then release handling, so a release
    /// starts its lerp on the next tick.
    /// </summary>
    public override void Tick()
    {
        base.Tick();

        if (lerpingIntoPlace)
        {
            LerpIntoPlace();
        }

        if (platformPan != null && platformPan.PullIsPanning())
        {
            // The pan point is snapped into grid coordinates and shifted half a cell right before
            // being moved into the parent's local space.
            Vector2 gridSpacePosition = GridUtils.PositionToGridPosition(platformPan.PullPanPositions());
            Vector2 target = gridSpacePosition + Vector2.right * 0.5f;

            Vector3 localPos = MovingPlatformGameObject.transform.parent.InverseTransformPoint(target);
            localPos.x = Overshoot(localPos.x);
            localPos.y = Overshoot(localPos.y);

            // The platform takes the layer z, while the endpoint markers keep the surface z, which
            // is swapped back afterwards.
            float surfaceZ = localPos.z;
            localPos.z = CalculateZOffset();
            // Exponential smoothing: each frame covers deltaTime·5 of the remaining gap, about 8%
            // at 60 fps.
            MovingPlatformGameObject.transform.localPosition = Vector3.Lerp(MovingPlatformGameObject.transform.localPosition, localPos, Time.deltaTime * 5);
            localPos.z = surfaceZ;
            UpdateEndPointPositions(MovingPlatformGameObject.transform.parent.TransformPoint(localPos));
        }

        if (platformPan != null)
        {
            if (platformPan.PullCancel() || platformPan.PullReleased())
            {
                // The release point, offset half a cell on both axes, becomes the platform's new
                // extreme point before the synced position is read.
                Vector2 gridSpacePosition = GridUtils.PositionToGridPosition(platformPan.PullPanPositions()) + Vector2.one * 0.5f;
                GetMovingPlatform().UpdateNewExtremePoint(gridSpacePosition);

                // kind of hacky, but also kind of smart?
                // basically, for a single frame, when starting to place down (lerp) a platform,
                // the software thinks that the platform exists without collider in a false position.
                // to solve this, we "reset" the platform based on timeslot, that is, the true authority.
                // the authority dictates that the platform should have a collider, so it reattatches a collider,
                // and will be pushed back into place without regaining physics control.

                Vector3 newPosition = GetMovingPlatform().PositionAtSyncProgress();
                // The target is converted into this view's local space with the platform layer's
                // z.
                Vector3 inViewPosition = base.transform.InverseTransformPoint(newPosition);
                inViewPosition.z = CalculateZOffset();
                StartLerpIntoPlace(inViewPosition);

                // Clearing the pan after starting the lerp keeps ShouldMove false, because
                // lerpingIntoPlace is now true.
                platformPan = null;
                platformTouchActive = false;
                UpdatePlatformTouchCircles(platformTouchActive);

                UpdateEndPointPositions(GetMovingPlatform().PositionAtProgress(0));

                Jellies.Audio.PlayEffect(SingleMasterBehaviour<JelliesAudioHubGame>.Instance.PlaceMovingPlatform);
            }
        }

    }

    /// <summary>
    /// Only EndPointLine is checked because all three endpoint objects are destroyed together.
    /// </summary>
    private void UpdateEndPointPositions(Vector3 leftPos)
    {
        if (EndPointLine == null)
        {
            return;
        }

        // The right end mirrors the left end through the collider position, plus one unit: a
        // center x of 4 and a left x of 1 give a right x of 8.
        Vector3 rightPos = Vec3.New(2 * rootObject.Collider.Position, 0) - leftPos + Vector3.right;
        Vector3 yOffset = new Vector3(0, rootObject.Collider.LocalBounds.center.y, 0);
        leftPos += yOffset; rightPos += yOffset;

        // Both markers keep EndPoint1's existing depth.
        leftPos.z = rightPos.z = EndPoint1.transform.position.z;
        EndPoint1.transform.position = leftPos;
        EndPoint2.transform.position = rightPos;

        Vector3 lineDist = leftPos - rightPos;
        // The tilt comes from the arcsine of the direction's y, with its sign flipped by the x
        // direction; the 180° yaw faces the line the other way.
        float angle = Mathf.Asin(lineDist.normalized.y) * Mathf.Rad2Deg * (lineDist.x > 0 ? 1 : -1);
        EndPointLine.transform.localRotation = Quaternion.Euler(0, 180, angle);

        Vector3 lineLocalPos = EndPointLine.transform.localPosition;
        lineLocalPos.y = rootObject.Collider.LocalBounds.center.y;
        EndPointLine.transform.localPosition = lineLocalPos;

        // The length is the endpoint distance minus 0.25. The texture repeats by the
        // length-to-height ratio so it tiles instead of stretching, and reading .material gives
        // this renderer its own material instance.
        Vector3 scale = EndPointLine.transform.localScale;
        scale.x = lineDist.magnitude;
        scale.x = scale.x - 0.25f;
        EndPointLine.transform.localScale = scale;
        var ratio = scale.x / scale.y;
        EndPointLine.GetComponent<Renderer>().material.SetTextureScale("_MainTex", new Vector2(ratio, 1));
    }

    public void UpdateObjectTouchCircles(bool active)
    {
        if (ObjectTouchCircleActive != null)
        {
            ObjectTouchCircleActive.SetActive(active);
        }
    }

    public void UpdatePlatformTouchCircles(bool active)
    {
        if (PlatformTouchCircleActive != null)
        {
            PlatformTouchCircleActive.SetActive(active);
        }
    }

    /// <summary>
    /// Each optional visual is toggled only if RemoveFluff left it in place.
    /// </summary>
    private void ActivateInWorldComponents(bool active)
    {
        if (EndPoint1 != null)
        {
            EndPoint1.SetActive(active);
        }
        if (EndPoint2 != null)
        {
            EndPoint2.SetActive(active);
        }
        if (PlatformTouchCircleActive != null)
        {
            PlatformTouchCircleActive.SetActive(active);
        }
        if (ObjectTouchCircleActive != null)
        {
            ObjectTouchCircleActive.SetActive(active);
        }
        if (EndPointLine != null)
        {
            EndPointLine.SetActive(active);
        }
    }

    /// <summary>
    /// An object dropped from the GUI starts at progress 0.25. The timeslot and the position are
    /// set together so they agree, and then the visuals are shown and reconciled with the flags.
    /// </summary>
    public override void OnReleasedInWorld()
    {
        objectTouchActive = false;
        if (rootObject.DraggedFromGui)
        {
            GetMovingPlatform().UpdateTimeslotForProgress(0.25f);
            GetMovingPlatform().HardSetPositionToProgress(0.25f);
            ActivateInWorldComponents(true);
            UpdatePlatformTouchCircles(platformTouchActive);
            UpdateEndPointPositions(GetMovingPlatform().PositionAtProgress(0));
        }
        UpdateObjectTouchCircles(objectTouchActive);
    }

    /// <summary>
    /// Syncing stops after the base deletion runs.
    /// </summary>
    public override void OnDeleteObject()
    {
        base.OnDeleteObject();
        GetMovingPlatform().StopSyncing();
    }

    /// <summary>
    /// The flag is stored as well as applied, so later placements restore the circle.
    /// </summary>
    public override void OnRemovedFromWorld()
    {
        objectTouchActive = true;
        UpdateObjectTouchCircles(objectTouchActive);
    }
}


#pragma warning restore IDE1006 // Naming Styles
