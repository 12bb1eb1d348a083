using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A group of jellies lifted off the grid (JellyManager) or shown on a toolbar or inventory button
/// (JellyItem, InventoryJellyItem): it follows the finger given as its Pan, renders itself, and
/// calls back with its position in the game world when released.
/// Its Position is its lower-left corner, in the GUI camera's space while it is in the GUI and in
/// the game world otherwise; a dragged group moves into the space of the camera under the finger,
/// snapping to the grid cells in the game world, and keeps the point where it was taken under the
/// finger. Each jelly keeps its offset in cells from the corner and is moved with the group by
/// SetPositionImmediate, so a dropped group lands jelly by jelly at the cells it covers.
/// JellyGroupManager updates the groups it holds every frame.
/// </summary>
public class JellyGroupController
{
	const float FollowSpeed = 20f;
	const float WorldZ = -1f;
	const float EyeZ = -0.3f;

	readonly JellyGroup jellyGroup;
	readonly JellyGroupView view;
	readonly ICollider collider;
	readonly Action<JellyGroupController, Vector3> onRelease;
	readonly Dictionary<JellyController, Vector2> offsets = new Dictionary<JellyController, Vector2>();
	readonly Dictionary<JellyEye, Vector2> eyes = new Dictionary<JellyEye, Vector2>();

	bool inGui;
	float guiZ;
	bool active = true;
	float scale = 1f;
	Vector2 position;
	Vector2 targetPosition;
	PanGesture pan;
	/// <summary>
	/// Where the finger holds the group, as a fraction of its drawn size.
	/// </summary>
	Vector2 grabPoint;

	/// <summary>
	/// A group of jellies picked up from the grid.
	/// </summary>
	public JellyGroupController(HashSet<JellyController> jellyControllers, Action<JellyGroupController, Vector3> onRelease)
		: this(jellyControllers, onRelease, false, 0f)
	{
	}

	/// <summary>
	/// A single jelly shown in the GUI camera at depth guiZ; the flag is passed as true by both
	/// callers (JellyItem, InventoryJellyItem).
	/// </summary>
	public JellyGroupController(JellyController jellyController, Action<JellyGroupController, Vector3> onRelease, bool inGui, float guiZ)
		: this(new HashSet<JellyController> { jellyController }, onRelease, inGui, guiZ)
	{
	}

	JellyGroupController(HashSet<JellyController> jellyControllers, Action<JellyGroupController, Vector3> onRelease, bool inGui, float guiZ)
	{
		this.onRelease = onRelease;
		this.inGui = inGui;
		this.guiZ = guiZ;
		jellyGroup = new JellyGroup(jellyControllers);
		Vector2 min = new Vector2(float.MaxValue, float.MaxValue);
		Vector2 max = new Vector2(float.MinValue, float.MinValue);
		foreach (JellyController jellyController in jellyControllers)
		{
			min = new Vector2(Mathf.Min(min.x, jellyController.Position.x), Mathf.Min(min.y, jellyController.Position.y));
			max = new Vector2(Mathf.Max(max.x, jellyController.Position.x), Mathf.Max(max.y, jellyController.Position.y));
		}
		foreach (JellyController jellyController in jellyControllers)
		{
			offsets[jellyController] = jellyController.Position - min;
		}
		position = targetPosition = min;
		Vector2 size = max - min + Vector2.one * Jellies.Settings.GridSize;
		collider = new PrimitiveCollider(null, min, new Rect(Vector2.zero, size), CollisionLayer.JellyGroups, 0, CollisionDirection.None);
		view = new JellyGroupView(jellyGroup);
	}

	public JellyGroup JellyGroup
	{
		get { return jellyGroup; }
	}

	public JellyGroupView View
	{
		get { return view; }
	}

	/// <summary>
	/// The group's collider; it is in no collision system, and its local bounds give the group's
	/// size.
	/// </summary>
	public ICollider Collider
	{
		get { return collider; }
	}

	/// <summary>
	/// The finger that drags the group; null lets it go. The group is held where the finger went
	/// down on it.
	/// </summary>
	public PanGesture Pan
	{
		set
		{
			pan = value;
			if (pan != null)
			{
				Vector2 start = inGui ? (Vector2)Jellies.GuiManager.Camera.ScreenToWorldPoint(pan.PullRawPanStartPositions()) : pan.PullPanStartPositions();
				grabPoint = Divide(start - position, DrawnSize());
			}
		}
	}

	public Vector2 Position
	{
		get { return position; }
	}

	/// <summary>
	/// Where the group moves to on its own.
	/// </summary>
	public Vector2 TargetPosition
	{
		set { targetPosition = value; }
	}

	public float Scale
	{
		get { return scale; }
		set { scale = value; }
	}

	/// <summary>
	/// Whether the group is over the game world rather than the GUI.
	/// </summary>
	public bool InGameCamera
	{
		get { return !inGui; }
	}

	/// <summary>
	/// Whether the group has as many jellies as may be carried: a group taken from the grid stops
	/// growing there, so more may have been joined to it.
	/// </summary>
	public bool IsTooHeavy
	{
		get { return jellyGroup.Count >= Jellies.Settings.MaxMovableJellyCount; }
	}

	/// <summary>
	/// Whether the group is dragged or still on its way to its target position.
	/// </summary>
	public bool IsMoving()
	{
		return pan != null || position != targetPosition;
	}

	public void SetPositionImmediate(Vector2 position)
	{
		this.position = targetPosition = position;
		foreach (KeyValuePair<JellyController, Vector2> offset in offsets)
		{
			offset.Key.SetData(offset.Key.Jelly.DataAsInt64(), position + offset.Value);
		}
	}

	/// <summary>
	/// Where the finger holds the group, given as the group's corner less the finger's position,
	/// in the space the group is in.
	/// </summary>
	public void SetPanOffset(Vector3 panOffset)
	{
		grabPoint = Divide(-(Vector2)panOffset, DrawnSize());
	}

	public void SetGuiZ(float guiZ)
	{
		this.guiZ = guiZ;
	}

	/// <summary>
	/// A group that is not active is not drawn, nor are its eyes.
	/// </summary>
	public void SetActive(bool active)
	{
		this.active = active;
		foreach (JellyEye eye in eyes.Keys)
		{
			eye.Active = active;
		}
	}

	/// <summary>
	/// Puts an eye on the group's first jelly.
	/// </summary>
	public void AddSingleEye()
	{
		JellyEye eye = Jellies.ObjectPool.AcquireJellyEye();
		eye.LocalPosition = Vector2.one * Jellies.Settings.GridSize / 2f;
		eyes[eye] = Vector2.zero;
		PlaceEyes();
	}

	/// <summary>
	/// Takes over an eye that sat on one of the group's cells; the eye may be null.
	/// </summary>
	public void MoveJellyEyeFromGrid(JellyEye eye)
	{
		if (eye == null)
		{
			return;
		}
		eyes[eye] = (Vector2)eye.ParentPosition - position;
		PlaceEyes();
	}

	/// <summary>
	/// Readies the group to be dropped back into the grid (JellyManager's drop animation): it lets
	/// go of the finger and comes into the game world where it is.
	/// </summary>
	public void PrepareDrop()
	{
		pan = null;
		if (inGui)
		{
			SetSpace(false);
		}
		targetPosition = position;
	}

	/// <summary>
	/// Follows the finger or moves on to the target position, reports a release, and draws the
	/// group (JellyGroupManager, every frame).
	/// </summary>
	public void Update()
	{
		if (pan != null)
		{
			if (pan.PullReleased() || pan.PullCancel())
			{
				Release();
			}
			else if (pan.PullIsPanning())
			{
				Follow();
			}
		}
		if (pan == null && position != targetPosition)
		{
			position = Vector2.Lerp(position, targetPosition, Time.deltaTime * FollowSpeed);
			if ((targetPosition - position).sqrMagnitude < 0.0001f)
			{
				position = targetPosition;
			}
		}
		Render();
	}

	public void Render()
	{
		PlaceEyes();
		if (!active)
		{
			return;
		}
		view.Render(position, offsets, inGui ? guiZ : WorldZ, scale, Layer());
	}

	/// <summary>
	/// Ends the group: its controllers and eyes go back to their pools.
	/// </summary>
	public void Deinit()
	{
		view.Deinit();
		Jellies.ObjectPool.ReleaseJellyControllers(jellyGroup.JellyControllers);
		foreach (JellyEye eye in eyes.Keys)
		{
			Jellies.ObjectPool.ReleaseJellyEye(eye);
		}
		eyes.Clear();
	}

	void Follow()
	{
		Vector2 guiFinger = Jellies.GuiManager.Camera.ScreenToWorldPoint(pan.PullRawPanPositions());
		bool overGui = Jellies.GuiManager.IsPositionInGui(guiFinger);
		if (overGui != inGui)
		{
			SetSpace(overGui);
		}
		Vector2 drawnSize = DrawnSize();
		Vector2 target = FingerPosition() - new Vector2(grabPoint.x * drawnSize.x, grabPoint.y * drawnSize.y);
		if (!inGui)
		{
			target = GridUtils.PositionToGridPosition(target + Vector2.one * Jellies.Settings.GridSize / 2f);
		}
		targetPosition = target;
		position = Vector2.Lerp(position, targetPosition, Time.deltaTime * FollowSpeed);
	}

	void Release()
	{
		pan = null;
		Vector2 gamePosition = inGui ? SingleMasterBehaviour<GameCamera>.Instance.PositionFromGuiCamera(position) : targetPosition;
		onRelease(this, gamePosition);
	}

	/// <summary>
	/// Moves the group into the GUI camera's space or the game world's, where it is on screen.
	/// </summary>
	void SetSpace(bool gui)
	{
		GameCamera gameCamera = SingleMasterBehaviour<GameCamera>.Instance;
		position = gui ? gameCamera.PositionToGuiCamera(position) : gameCamera.PositionFromGuiCamera(position);
		targetPosition = gui ? gameCamera.PositionToGuiCamera(targetPosition) : gameCamera.PositionFromGuiCamera(targetPosition);
		inGui = gui;
	}

	Vector2 FingerPosition()
	{
		return inGui ? (Vector2)Jellies.GuiManager.Camera.ScreenToWorldPoint(pan.PullRawPanPositions()) : pan.PullPanPositions();
	}

	Vector2 DrawnSize()
	{
		return collider.LocalBounds.size * scale;
	}

	int Layer()
	{
		return LayerMask.NameToLayer(inGui ? "UI" : "Default");
	}

	void PlaceEyes()
	{
		foreach (KeyValuePair<JellyEye, Vector2> eye in eyes)
		{
			Vector2 eyePosition = position + eye.Value * scale;
			eye.Key.Layer = Layer();
			eye.Key.DeformScale = Vector3.one * scale;
			eye.Key.ParentPosition = new Vector3(eyePosition.x, eyePosition.y, (inGui ? guiZ : WorldZ) + EyeZ);
		}
	}

	static Vector2 Divide(Vector2 a, Vector2 b)
	{
		return new Vector2(a.x / b.x, a.y / b.y);
	}
}
