using UnityEngine;

/// <summary>
/// The world camera of the game scene: pans, zooms and follows a character or a point; converts
/// between screen, world and GUI-camera positions for the input, tool and object code. The view
/// stays inside the world.
/// </summary>
public class GameCamera : SingleMasterBehaviour<GameCamera>
{
	/// <summary>
	/// How fast the zoom level moves toward TargetZoomLevel (Jellies changes it for a realm switch).
	/// </summary>
	public float zoomSpeed = 4f;

	/// <summary>
	/// The zoom levels of the two zoom level types, in world units per GUI unit.
	/// </summary>
	public float CloseZoomLevel = 1f;
	public float MediumZoomLevel = 2f;

	/// <summary>
	/// How fast the camera closes on what it follows, and how long it takes to come up to that
	/// speed after StartFollowAnimation.
	/// </summary>
	public float FollowSpeed = 5f;
	public float FollowAnimationDuration = 1f;

	/// <summary>
	/// The width, in GUI units, of the border of the view where a dragged object pushes the camera.
	/// </summary>
	public float AutoPanMargin = 1f;

	public Renderer SkyQuad;
	public Material OutdoorSky;
	public Material InsideSky;

	Camera unityCamera;
	float zoomLevel;

	MasterBehaviour followedObject;
	bool followingPosition;
	Vector3 followPosition;
	Vector2 followOffset;
	float followAnimationStart = float.MinValue;

	bool smoothPanning;
	Vector2 panTarget;
	float panSmoothTime;

	bool animating;
	Vector2 animationStart;
	Vector2 animationTarget;
	float animationStartTime;
	float animationDuration;

	Vector2 lastPosition;
	Vector2 lastMovement;

	public float TargetZoomLevel { get; set; }

	public Camera UnityCamera
	{
		get { return unityCamera; }
	}

	/// <summary>
	/// The current zoom: world units per GUI unit.
	/// </summary>
	public float ZoomLevel
	{
		get { return zoomLevel; }
	}

	public override void Init()
	{
		InitComponent(ref unityCamera);
	}

	/// <summary>
	/// Runs after the world has put the camera at its saved place; the zoom comes from the world
	/// too.
	/// </summary>
	public override void Setup()
	{
		TargetZoomLevel = zoomLevel = Jellies.CurrentWorld.SavedZoomLevelType == ZoomLevelType.Medium ? MediumZoomLevel : CloseZoomLevel;
		ApplyZoom();
		lastPosition = GetCurrentPosition();
		ChangeSkyQuadToRealm(Jellies.CurrentWorld.CurrentRealm);
	}

	public override void Tick()
	{
		zoomLevel = Mathf.Lerp(zoomLevel, TargetZoomLevel, Time.deltaTime * zoomSpeed);
		ApplyZoom();

		Vector2 position = GetCurrentPosition();
		if (animating)
		{
			float progress = Mathf.Clamp01((Time.time - animationStartTime) / animationDuration);
			position = Vector2.Lerp(animationStart, animationTarget, progress);
			animating = progress < 1f;
		}
		else if (smoothPanning)
		{
			position = Vector2.Lerp(position, panTarget, Mathf.Clamp01(Time.deltaTime / panSmoothTime));
			smoothPanning = (panTarget - position).sqrMagnitude > 0.0001f;
		}
		else if (followedObject != null || followingPosition)
		{
			Vector2 target = (followedObject != null ? (Vector2)followedObject.transform.position : (Vector2)followPosition) + followOffset;
			float rampUp = Mathf.Clamp01((Time.time - followAnimationStart) / FollowAnimationDuration);
			position = Vector2.Lerp(position, target, Mathf.Clamp01(Time.deltaTime * FollowSpeed * rampUp));
		}
		MoveTo(position);

		lastMovement = GetCurrentPosition() - lastPosition;
		lastPosition = GetCurrentPosition();
	}

	void ApplyZoom()
	{
		unityCamera.orthographicSize = GUICamera.Instance.Camera.orthographicSize * zoomLevel;
	}

	/// <summary>
	/// Keeps the whole view inside the world's bounds.
	/// </summary>
	void MoveTo(Vector2 position)
	{
		Rect world = Jellies.CurrentWorld.Bounds;
		Vector2 half = GetFrustum().size / 2f;
		position.x = Mathf.Clamp(position.x, world.xMin + half.x, world.xMax - half.x);
		position.y = Mathf.Clamp(position.y, world.yMin + half.y, world.yMax - half.y);
		transform.position = new Vector3(position.x, position.y, transform.position.z);
	}

	public Vector2 ScreenToWorld(Vector2 screenPosition)
	{
		return unityCamera.ScreenToWorldPoint(screenPosition);
	}

	/// <summary>
	/// A screen distance in world units (used for pans).
	/// </summary>
	public Vector2 ScreenCordAsWorld(Vector2 screenPosition)
	{
		return screenPosition * (GetFrustum().height / Screen.height);
	}

	public Vector2 PositionToGuiCamera(Vector3 worldPosition)
	{
		return GUICamera.Instance.Camera.ScreenToWorldPoint(unityCamera.WorldToScreenPoint(worldPosition));
	}

	public Vector2 PositionFromGuiCamera(Vector3 guiPosition)
	{
		return unityCamera.ScreenToWorldPoint(GUICamera.Instance.Camera.WorldToScreenPoint(guiPosition));
	}

	/// <summary>
	/// The world rectangle the camera sees.
	/// </summary>
	public Rect GetFrustum()
	{
		Vector2 bottomLeft = ScreenAlign.FrustumBottomLeft(unityCamera);
		return new Rect(bottomLeft, ScreenAlign.FrustumTopRight(unityCamera) - bottomLeft);
	}

	public Vector2 GetCurrentPosition()
	{
		return transform.position;
	}

	public ZoomLevelType GetCurrentZoomLevelType()
	{
		return TargetZoomLevel >= MediumZoomLevel ? ZoomLevelType.Medium : ZoomLevelType.Close;
	}

	public MasterBehaviour GetFollowedObject()
	{
		return followedObject;
	}

	public void SetFollowedObject(MasterBehaviour followedObject, Vector2 offset)
	{
		this.followedObject = followedObject;
		followingPosition = false;
		followOffset = offset;
	}

	public void SetFollowPosition(Vector3 position, Vector2 offset)
	{
		followedObject = null;
		followingPosition = true;
		followPosition = position;
		followOffset = offset;
	}

	/// <summary>
	/// Eases onto the followed object again after it jumped (a teleport, a realm switch).
	/// </summary>
	public void StartFollowAnimation()
	{
		followAnimationStart = Time.time;
	}

	public void StopFollowing()
	{
		followedObject = null;
		followingPosition = false;
	}

	public void StopPan()
	{
		smoothPanning = false;
		animating = false;
	}

	/// <summary>
	/// Moves the camera by a world distance; GuiScrollBall passes a smoothing time, over which the
	/// camera glides there, the world pan none.
	/// </summary>
	public void PanByAmount(Vector2 amount, float smoothTime = 0f)
	{
		if (smoothTime > 0f)
		{
			panTarget = (smoothPanning ? panTarget : GetCurrentPosition()) + amount;
			panSmoothTime = smoothTime;
			smoothPanning = true;
		}
		else
		{
			StopPan();
			MoveTo(GetCurrentPosition() + amount);
		}
	}

	/// <summary>
	/// Moves the camera to a place over the time; a call with the place it is moving to goes on
	/// with that move.
	/// </summary>
	public void PanCameraTo(Vector2 position, float time)
	{
		if (animating && animationTarget == position)
		{
			return;
		}
		animating = true;
		animationStart = GetCurrentPosition();
		animationTarget = position;
		animationStartTime = Time.time;
		animationDuration = time;
	}

	/// <summary>
	/// The player may not pan while the camera is moved to a place (PanCameraTo).
	/// </summary>
	public bool AllowsPan()
	{
		return !animating;
	}

	/// <summary>
	/// Whether it moved more than a hundredth of a world unit in the last frame.
	/// </summary>
	public bool IsMovingSignificantly()
	{
		return lastMovement.sqrMagnitude > 0.0001f;
	}

	/// <summary>
	/// Whether a world point lies in the inner screen area where a dragged object does not push
	/// the camera.
	/// </summary>
	public bool IsWithinAutoPanAreaWithMargin(Vector2 worldPosition)
	{
		return GetFrustum().Expand(-AutoPanMargin * zoomLevel).HitTest(worldPosition);
	}

	/// <summary>
	/// Pushes the camera toward a world point dragged near the screen edge, by a share
	/// (SettingsHub.PushCameraLength) of the way to it.
	/// </summary>
	public void PushFor(Vector2 worldPosition)
	{
		Vector2 position = GetCurrentPosition();
		MoveTo(position + (worldPosition - position) * Jellies.Settings.PushCameraLength);
	}

	public void ChangeSkyQuadToRealm(Realm realm)
	{
		SkyQuad.sharedMaterial = realm.outdoors ? OutdoorSky : InsideSky;
	}
}
