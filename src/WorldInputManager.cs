/*
 * Turns raw touches into world actions by running two pan gestures side by side: one that takes
 * every touch and one camera gesture whose receiver only accepts touches over empty world space.
 * Tick runs the camera gesture every frame, then NormalTick only in Normal mode, where a held or
 * dragged touch is handed to a moving platform, an active object or a jelly group, and a short
 * touch becomes a tap or double tap. The Mode setter hands touches over or releases them and
 * enables the camera receiver to match the new mode. Setup must run before Tick, Mode changes or
 * object registration.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class WorldInputManager : SubComponent
{
	/// <summary>
	/// Gestures held longer than this many seconds count as drags even without moving; a camera
	/// touch must end sooner than this to count as a tap.
	/// </summary>
	const float singlePressTime = 1.0f; 
	const float doublePressTime = 0.52f;
	/// <summary>
	/// Thresholds are squared so they compare directly with sqrMagnitude: a move of (15,20) gives
	/// 625, which is still a tap, while (20,20) gives 800 and counts as a pan.
	/// </summary>
	const float panSquareThreshold = 25.0f * 25.0f;
	const float doubleTapPanSquareThreshold = 40.0f * 40.0f;
	
	public TouchReceiver cameraReceiver;
	public TouchReceiver receiver;
	PanGesture cameraPan = null;
	PanGesture pan = null;
	/// <summary>
	/// Time and raw screen position of the last single tap, used by IsDoubleTap; DoubleTap converts
	/// the position to world space itself.
	/// </summary>
	float lastPanUpTime = 0.0f;
	Vector2 lastPanUpPosition = Vector2.zero;
	
	GameCamera gameCamera;
	GUIManager guiManager;
    List<JObjectInput> activeObjects;
    /// <summary>
    /// Moving platform found under the touch when pan was pressed; it gets first claim on the drag
    /// and on the tap.
    /// </summary>
    MovingPlatform pendingPanMovingPlatform;

    WorldInputMode mode = WorldInputMode.Normal;
    public WorldInputMode Mode
    {
        get { return mode; }
        set
        {
            // Leaving CharacterControl for Normal keeps the current finger alive: if it lies over
            // open world, the touch moves from pan to cameraPan, otherwise only cameraPan is
            // released and the ScrollBall flag is left as is.
            if (mode == WorldInputMode.CharacterControl && value == WorldInputMode.Normal)
            {
                if (ShouldReceiveCameraPanTouch(pan.PullRawPanPositions()))
                    cameraPan.TakeTouch(pan.ReleaseTouch(true));
                else
                    cameraPan.Release();
            }
            else if (mode != value)
            {
                //Old mode
                if (mode == WorldInputMode.Draw)
                    guiManager.DrawItem.ReleaseTouch();
                if (mode == WorldInputMode.Delete)
                    guiManager.DeleteItem.ReleaseTouch();
                
                // Any other real mode change drops both gestures so no drag carries over into the
                // new mode.
                pan.Release();
                cameraPan.Release();

                Jellies.GuiManager.Toolbar.ScrollBall.WorldInputSteered = false;
            }
            mode = value;

            switch (value)
            {
                case WorldInputMode.OnlyPan:
                case WorldInputMode.Normal:
                    cameraReceiver.Enable();
                    break;
                case WorldInputMode.Draw:
                    // Draw and Delete stop the camera and shut off its receiver, so world touches
                    // reach only the general receiver.
                    gameCamera.StopPan();
                    cameraReceiver.Disable();
                    break;
                case WorldInputMode.Delete:
                    gameCamera.StopPan();
                    cameraReceiver.Disable();
                    break;
                case WorldInputMode.CharacterControl:
                    cameraReceiver.Disable();
                    break;
            }
        }
    }

    public PanGesture GetPan()
    {
        return pan;
    }

    private bool ShouldReceiveCameraPanTouch(Vector2 touchPosition)
    {
        Vector2 touchPositionInWorld = gameCamera.ScreenToWorld(touchPosition);
        // The frustum check always applies; in OnlyPan mode it is enough, otherwise the touch must
        // also miss every jelly, active object and moving platform so those can take it instead.
        return gameCamera.GetFrustum().Contains(touchPositionInWorld)
			&& (mode == WorldInputMode.OnlyPan
            || (  // Filter susceptible objects in TouchDispatcher.
                    Jellies.JellyManager.JellyAtPosition(touchPositionInWorld) == null
                    && !this.HitTestAllActiveObjectsAt(touchPositionInWorld)
                    && Jellies.CollisionSystem.SphereMovingPlatformsAtPosition(touchPositionInWorld) == null
                )
        );
    }

	public override void Setup()
	{
		gameCamera = SingleMasterBehaviour<GameCamera>.Instance;
		guiManager = Jellies.GuiManager;
		// The general receiver accepts every touch at priority ZERO, while the camera receiver
		// filters through ShouldReceiveCameraPanTouch.
		receiver = new TouchReceiver(TouchPriority.ZERO, delegate(TiTouch touch) { return	true;}, true);
		cameraReceiver = new TouchReceiver(TouchPriority.WORLD, delegate(TiTouch touch) { return this.ShouldReceiveCameraPanTouch(touch.Position); }, true);
		CreateNewPan();
		// The camera gesture maps the negated screen position through ScreenCordAsWorld, unlike
		// pan, which uses ScreenToWorld.
		cameraPan = new PanGesture(cameraReceiver,
			delegate(TiTouch touch) { return gameCamera.ScreenCordAsWorld(-touch.Position); }, null);
        activeObjects = new List<JObjectInput>();
	}

    bool HitTestAllActiveObjectsAt(Vector2 position)
    {
		foreach (JObjectInput obj in this.activeObjects) {
			if (obj.GridHitTest(position)) {
				return true;
			}
		}
		return false;
    }

	/// <summary>
	/// Release callback for grabbed jelly groups: drops the group where it was let go and
	/// unregisters it from the group manager, the reverse of the AddJellyGroup step in NormalTick.
	/// </summary>
	void OnJellyGroupRelease(JellyGroupController jellyGroupController, Vector3 gamePosition)
	{
		Jellies.JellyManager.DropJellyGroupControllerAtPosition(jellyGroupController, (Vector2)gamePosition,
			JellyAnimationFlag.APPEAR_AS_MOVED, true, true);
		Jellies.JellyGroupManager.RemoveJellyGroup(jellyGroupController);
	}
	
	/// <summary>
	/// Called after each hand-off so the manager listens with a fresh gesture while the recipient
	/// keeps the old one.
	/// </summary>
	void CreateNewPan()
	{
		pan = new PanGesture(receiver,
			delegate(TiTouch touch) { return gameCamera.ScreenToWorld(touch.Position); }, null);
	}
	
	void NormalTick()
	{
		if (cameraPan.PullPressed())
		{
			gameCamera.StopFollowing();
		}
		
		if (pan.PullPressed())
		{
			gameCamera.StopFollowing();
			gameCamera.StopPan();
			// The platform is looked up at the world position of the press and kept for this whole
			// touch.
			pendingPanMovingPlatform = Jellies.CollisionSystem.SphereMovingPlatformsAtPosition(pan.PullPanPositions());
		}
		
		if (pan.PullIsPanning())
		{
            // A drag is claimed after a one second hold or a move past the pan threshold, in
            // priority order: a willing pending platform, then the first active object accepting
            // the start position, then a jelly group inside the camera frustum.
            if (Time.time - pan.TouchTime() > singlePressTime ||
                (pan.PullRawPanPositions() - pan.PullRawPanStartPositions()).sqrMagnitude > panSquareThreshold)
            {
                if (pendingPanMovingPlatform != null && pendingPanMovingPlatform.GetMovingObject().CanAcceptPlatformPan())
                {
                    pendingPanMovingPlatform.GetMovingObject().TakePlatformPan(pan);
                    CreateNewPan();
                }
                else
                {
                    bool objectTookPan = false;
                    foreach (JObjectInput obj in this.activeObjects)
                    {
                        if (obj.CanAcceptPanAt(pan.PullPanStartPositions()))
                        {
                            objectTookPan = true;
                            obj.TakePan(pan);
                            CreateNewPan();
                            break;
                        }
                    }

                    if (!objectTookPan && SingleMasterBehaviour<GameCamera>.Instance.GetFrustum().Contains(pan.PullPanStartPositions()))
                    {
                        JellyGroupController jellyGroupController = Jellies.JellyManager.SingleJellyGroupControllerAtPosition(pan.PullPanStartPositions(), OnJellyGroupRelease, false);
                        if (jellyGroupController != null)
                        {
                            Jellies.Audio.PlayEffect(SingleMasterBehaviour<JelliesAudioHubGame>.Instance.JellyGrab);       
                            guiManager.DrawItem.DrawCompoundType = jellyGroupController.JellyGroup.Type;
                            // A group marked too heavy is dropped back and fetched again with the
                            // last argument set to true before it takes the pan.
                            if (jellyGroupController.IsTooHeavy)
                            {
                                Jellies.JellyManager.DropJellyGroupControllerAtPosition(jellyGroupController,
                                    jellyGroupController.Position, JellyAnimationFlag.APPEAR_AS_MOVED, false, false);
                                jellyGroupController = Jellies.JellyManager.SingleJellyGroupControllerAtPosition(pan.PullPanStartPositions(), OnJellyGroupRelease, true);
                            }
                            
                            jellyGroupController.Pan = pan;
                            CreateNewPan();
                            
                            Jellies.JellyGroupManager.AddJellyGroup(jellyGroupController);
                        }
                    }
                }
			}
		}
		

		// A release only counts as a tap if the raw finger movement stayed within the pan
		// threshold, whatever the hold time.
		if (pan.PullReleased())
		{
			if ((pan.PullRawPanPositions() -
			     pan.PullRawPanStartPositions()).sqrMagnitude <= panSquareThreshold)
			{
				NormalTap(pan);
			}
		}
	}
	
	bool IsDoubleTap(PanGesture pan)
	{
		if (pan == null) return false;
		// Both tests must pass: a start within 40 pixels of the last tap and a press less than
		// 0.52 seconds after it, so a tap at time 10.0 followed by a press at 10.4 counts, one at
		// 10.6 does not.
		bool positionOK = (lastPanUpPosition - pan.PullRawPanStartPositions()).sqrMagnitude <
									doubleTapPanSquareThreshold;
		bool timeOK = pan.TouchTime() - lastPanUpTime < doublePressTime;
		return positionOK && timeOK;
	}
	
	void DoubleTap()
	{
		//Gah, I sure hope no jellies go away inbetween pan and release..
		Vector2 releasePosition = gameCamera.ScreenToWorld(lastPanUpPosition);
		
		bool doubleTapped = false;
		
		// An active object under the point wins over a jelly; lastPanUpTime is refreshed only when
		// something was actually removed.
		JObjectInput obj = this.FindActiveObjectAt(releasePosition);
        if (obj != null)
        {
            doubleTapped = true;
            obj.DeleteObject();
        }
        else if (Jellies.JellyManager.CanRemoveAtPosition(releasePosition))
		{
			doubleTapped = true;
			Jellies.JellyManager.RemoveJellyAtPosition(releasePosition, JellyAnimationFlag.NONE, true);
		}
		
		if (doubleTapped)
			lastPanUpTime = Time.time;
	}

	void NormalTap(PanGesture pan)
	{
		// The first tap records its time and position; a matching second tap deletes instead and
		// does not record again.
		if (IsDoubleTap(pan))
		{
			DoubleTap();
		}
		else
		{
			Vector2 pos = pan.PullPanPositions();
            // Tap targets are tried in order: active object, then the pending platform, then any
            // jelly under the point, which also becomes the drawing compound type.
            JObjectInput obj = this.FindActiveObjectAt(pos);
            if (obj != null)
            {
                obj.OnPrepareDelete();
            }
            else if (pendingPanMovingPlatform != null)
            {
                pendingPanMovingPlatform.Delay();
            }
            else if (Jellies.CollisionSystem.HitTest(pos, CollisionLayerMask.AllJelliesMask))
            {
                Jellies.Audio.PlayEffect(SingleMasterBehaviour<JelliesAudioHubGame>.Instance.JellyWakeUp);
                Jellies.JellyManager.PrepareRemoveJellyAtPosition(pos);
                Jellies.JellyManager.TapJellyAtPosition(pos);
                
                Jelly jelly = Jellies.JellyManager.JellyAtPosition(pos);
                if (jelly != null)
                {
                    guiManager.DrawItem.DrawCompoundType = jelly.CompoundType;
                }
            }

            lastPanUpTime = Time.time;
            lastPanUpPosition = pan.PullRawPanPositions();
		}
	}

    /// <summary>
    /// Returns the first registered object whose grid hit test matches, so registration order
    /// decides overlaps.
    /// </summary>
    JObjectInput FindActiveObjectAt(Vector2 position)
    {
        foreach (JObjectInput obj in this.activeObjects)
        {
            if (obj.GridHitTest(position))
            {
                return obj;
            }
        }
        return null;
    }

    void CameraTap(PanGesture cameraPan)
	{
		if (IsDoubleTap(cameraPan))
		{
			DoubleTap();
		}
		else
		{
			// Outside a double tap, a tap on open world places the selected compound as a new
			// jelly and, independently, the selected object type, so both can be placed by one
			// tap.
			CompoundType drawCompoundType = guiManager.Toolbar.GetSelectedCompoundType();
			if (drawCompoundType != CompoundType.None)
			{
				Vector2 pos = gameCamera.ScreenToWorld(cameraPan.PullRawPanPositions());
				Jellies.JellyManager.DropJellyAtPosition(new Jelly(drawCompoundType, 0), pos, JellyAnimationFlag.APPEAR_AS_POPUP, true);
				Jellies.Audio.PlayEffect(SingleMasterBehaviour<JelliesAudioHubGame>.Instance.JellyPlace);       
			}

            JObjectType drawObjectType = this.guiManager.Toolbar.GetSelectedObjectType();
            if (drawObjectType != JObjectType.None)
            {
                Vector2 pos = gameCamera.ScreenToWorld(cameraPan.PullRawPanPositions());

                JObject obj = new JObject(Jellies.JObjects.BlueprintForType(drawObjectType), false);
                // The world point is snapped to the grid, and the cast to int truncates each
                // coordinate before conversion to a view position.
                Vector2 gridPos = GridUtils.PositionToGridPosition(pos);
                Vector2 viewPos = JObject.GridPositionToViewPosition(obj, new Vector2i((int) gridPos.x, (int) gridPos.y));
                obj.Collider.Position = viewPos;
                Jellies.CurrentWorld.CurrentRealm.AddObject(obj, false, true, true, false);
            }
		}
	}

    /// <summary>
    /// Set on press when the camera was still moving, so the touch that stops a moving camera is
    /// not also treated as a tap; CharacterControl presses set it too.
    /// </summary>
    bool stopedCameraPan = false;
	void CameraPan()
	{
		if (cameraPan == null) return;
		
		if (cameraPan.PullPressed())
		{
			//We can only ever get one touch, so don't track.
			stopedCameraPan = gameCamera.IsMovingSignificantly();
			Jellies.GuiManager.Toolbar.ScrollBall.WorldInputSteered = true;
		}
		else if (cameraPan.PullReleased())
		{
            Vector2 endPos = cameraPan.PullRawPanPositions();
			
			Vector2 tapVector = endPos - cameraPan.PullRawPanStartPositions();
			bool cameraPanDidMove = tapVector.sqrMagnitude > panSquareThreshold;
			
			// A camera tap needs a mode other than OnlyPan, a camera that was not moving at press,
			// movement within the threshold and a touch shorter than one second.
			if (Mode != WorldInputMode.OnlyPan && !stopedCameraPan &&
				!cameraPanDidMove && Time.time - cameraPan.TouchTime() < singlePressTime)
			{
				CameraTap(cameraPan);
			}
			Jellies.GuiManager.Toolbar.ScrollBall.WorldInputSteered = false;
		}
		else if (cameraPan.PullCancel())
		{
			Jellies.GuiManager.Toolbar.ScrollBall.WorldInputSteered = false;
		}
		
		if (cameraPan.PullIsPanning())
		{
			Jellies.TutorialManager.SetInteractedWithScroll();
			
			// The camera only follows once the finger has moved past the threshold, and not at all
			// while the camera disallows panning.
			if ((cameraPan.PullRawPanPositions() - cameraPan.PullRawPanStartPositions()).sqrMagnitude >
								panSquareThreshold)
			{
                if (!SingleMasterBehaviour<GameCamera>.Instance.AllowsPan())
                {
                    return;
                }

				gameCamera.PanByAmount(cameraPan.PullTranslation());
				Jellies.GuiManager.Toolbar.ScrollBall.UpdateRotationSpeedWithWorldDiff(cameraPan.PullTranslation());
			}
		}
	}

    public bool IsPlayerPanning()
    {
        return cameraPan.PullIsPanning();
    }

	public override void Tick()
	{
		// The camera gesture is processed in every mode before the mode-specific handling below.
		CameraPan();
		
		switch (Mode)
		{
			case WorldInputMode.Normal:
				NormalTick();
				break;
			case WorldInputMode.CharacterControl:
				// In CharacterControl any press counts as stopping the camera and notifies the
				// GUI.
				if (pan.PullPressed() || cameraPan.PullPressed())
                {
                    stopedCameraPan = true;
                    Jellies.GuiManager.OnCameraPanStopped();
				}
				break;
		}
	}

    public void AddObject(JObjectInput obj)
    {
        // Null and already registered objects are ignored, so each object appears at most once.
        if (obj != null && !this.activeObjects.Contains(obj))
        {
            this.activeObjects.Add(obj);
        }
    }

    public void RemoveObject(JObjectInput obj)
    {
        if (this.activeObjects.Contains(obj))
        {
            this.activeObjects.Remove(obj);
        }
    }
}
