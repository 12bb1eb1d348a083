/*
 * Shows a draggable ball in the GUI that pans the game camera and spins while dragged, then coasts
 * to a stop with inertia. Setup builds a touch receiver that only accepts touches on the ball's
 * bounding sphere, plus a pending pan gesture bound to it. Each Tick moves a pressed pending pan
 * into the active list, turns its screen movement into a world-space difference, scales it, and
 * feeds it both to camera panning and to rotationSpeed. While WorldInputSteered is set, dragging
 * and inertia are skipped and outside code drives rotationSpeed through
 * UpdateRotationSpeedWithWorldDiff. Move and brake sounds loop while the ball turns.
 */
using System.Collections.Generic;
using UnityEngine;

public class GuiScrollBall : MasterBehaviour
{
	[HideInInspector]
	public HideLerp HideLerp;

	public Transform ballTransform;
	public GameObject inactiveOutline;
	public GameObject activeOutline;

	[HideInInspector]
	public Rect bounds;

	Sphere sphere;

	TouchReceiver receiver;
	List<PanGesture> pans = new List<PanGesture>();
	PanGesture pendingPan;
	public float scrollMultiplier = 3;
	public float downScrollMultiplier = 1;

	GameCamera gameCamera;

	Vector2 targetRotationSpeed;
	Vector2 rotationSpeed;

	public float MaxScale = 2;

	SASource moveSoundSource;
	SASource brakeSoundSource;

	bool lastMoveWasManual;

	/// <summary>
	/// Computed once and cached: while bounds has zero size, a fixed 1.2 by 1.2 rect is built and
	/// then re-centred on the ball's total bounds centre, so only its position follows the mesh.
	/// </summary>
	public Rect GetHitBounds()
	{
		if (bounds.size == Vector2.zero)
		{
			Bounds localBounds = ballTransform.gameObject.TotalBounds();
			bounds = new Rect(localBounds.min, new Vector2(1.2f, 1.2f));
			bounds.center = localBounds.center;
		}
		return bounds;
	}

	public override void Init()
	{
		this.InitSubComponent(ref HideLerp);
	}

	public override void Setup()
	{
		gameCamera = SingleMasterBehaviour<GameCamera>.Instance;

		sphere = Sphere.BoundingSphereForGameObject(gameObject);
		// A touch counts only while the object is active in the hierarchy and the touch hits the
		// sphere passed through TS with the current position and x scale.
		receiver = new TouchReceiver(TouchPriority.GUI, (TiTouch touch) =>
		{
			return gameObject.activeInHierarchy
				&& touch.HitTest(sphere.TS(transform.position, transform.localScale.x), Jellies.GuiManager.Camera);
		});

		// One pending gesture always waits for the next press; Tick promotes it into pans and
		// creates a fresh one, so several touches can be tracked at once.
		pendingPan = CreatePanGesture();
	}

	PanGesture CreatePanGesture()
	{
		return new PanGesture(receiver, (TiTouch touch) =>
		{
			return gameCamera.ScreenCordAsWorld(touch.Position);
		});
	}

	public Vector3 LocalPosition
	{
		get { return transform.localPosition; }
		set { transform.localPosition = value; }
	}

	public float Scale
	{
		set
		{
			// Clamped to 0..MaxScale, e.g. a requested 3 with MaxScale 2 gives a uniform scale of
			// 2.
			transform.localScale = Vector3.one * Mathf.Clamp(value, 0, MaxScale);
		}
	}

	public void UpdateRotationSpeedWithWorldDiff(Vector2 diff)
	{
		// The blend weight sets how closely speed follows the new difference: from (0,0) with diff
		// (1,0), world steering gives (0.9,0) and dragging gives (0.5,0).
		rotationSpeed = Vector2.Lerp(rotationSpeed, diff, WorldInputSteered ? 0.9f : 0.5f);
	}

	public bool WorldInputSteered { get; set; }

	public void ReleaseAllTouches()
	{
		// Decrementing i after RemoveAt keeps the index at 0, so every pan is released and the
		// list ends empty.
		for (int i = 0; i < pans.Count; i++)
		{
			pans[i].Release();
			pans.RemoveAt(i--);
		}
	}

	public bool Active
	{
		set
		{
			// Only true has an effect; setting false leaves current touches alone.
			if (value)
				ReleaseAllTouches();
		}
	}

	public bool Highlighted
	{
		set
		{
			inactiveOutline.SetActive(!value);
			activeOutline.SetActive(value);
		}
	}

	bool HasActivePan()
	{
		return pans.Count > 0;
	}
	/// <summary>
	/// The most recent touch is the active one; callers must check HasActivePan first, as an empty
	/// list throws.
	/// </summary>
	PanGesture GetActivePan()
	{
		return pans[pans.Count - 1];
	}
	public bool IsInUse()
	{
		return !WorldInputSteered && HasActivePan();
	}

	public override void Tick()
	{
		// Drag
		if (!WorldInputSteered)
		{
			// Create new tocuhes when appopriate
			if (pendingPan.PullPressed())
			{
				pans.Add(pendingPan);
				pendingPan = CreatePanGesture();
				// Don't follow anymore when active
				SingleMasterBehaviour<GameCamera>.Instance.StopFollowing();
			}

			if (HasActivePan() && GetActivePan().PullIsPanning())
			{
				PanGesture pan = GetActivePan();
				lastMoveWasManual = true;
				Vector2 rawPan = pan.PullRawPanPositions();
				Vector2 world = gameCamera.ScreenCordAsWorld(rawPan);
				Vector2 oldRaw = pan.PullRawPreviousPanPosition();
				Vector2 oldWorld = gameCamera.ScreenCordAsWorld(oldRaw);
				Vector2 diff = world - oldWorld;

				// The down multiplier applies only once the ball already spins, so the first frame
				// of a drag is never scaled by it.
				if (rotationSpeed.sqrMagnitude > 0.0001f)
				{
					moveSoundSource = Jellies.Audio.PlayLoop(SingleMasterBehaviour<JelliesAudioHubGame>.Instance.MoveScrollBall, moveSoundSource);

					if (diff.y < 0)
						diff *= downScrollMultiplier;
				}

				// update both the camera and ball
				diff *= scrollMultiplier;
				// Scaling order example: diff.y -0.1 with downScrollMultiplier 1 and
				// scrollMultiplier 3 becomes -0.3 before it reaches the camera and the ball.
				gameCamera.PanByAmount(diff, 0.2f);
				UpdateRotationSpeedWithWorldDiff(diff);
			}
		}


		// Inertia
		if (!WorldInputSteered)
		{
			if (!HasActivePan() || !GetActivePan().PullIsPanning())
			{
				targetRotationSpeed = Vector2.zero;
				
				// With the target fixed at zero this decays speed each frame by a fraction of
				// deltaTime times 2.
				rotationSpeed = Vector2.Lerp(rotationSpeed, targetRotationSpeed, Time.deltaTime * 2);

				// The brake sound plays only after a manual drag; once speed falls below the
				// threshold the flag clears, so inertia alone never triggers it again.
				if (lastMoveWasManual && rotationSpeed.sqrMagnitude > 0.0001f)
				{
					brakeSoundSource = Jellies.Audio.PlayLoop(SingleMasterBehaviour<JelliesAudioHubGame>.Instance.BrakeScrollBall, brakeSoundSource);
				}
				else
				{
					lastMoveWasManual = false;
				}
			}
		}

		// Cleanup
		for (int i = 0; i < pans.Count; i++)
		{
			// Cleanup runs even while world-steered, so released or cancelled touches never stay
			// in the list.
			if (pans[i].PullReleased() || pans[i].PullCancel())
			{
				pans.RemoveAt(i--);
			}
		}

		Highlighted = !WorldInputSteered && HasActivePan();

		// Rotation
		if (rotationSpeed.sqrMagnitude > 0.00005f)
		{
			ballTransform.Rotate(Vector3.right, rotationSpeed.y * Time.smoothDeltaTime * 57.29578f * 20 / gameCamera.ZoomLevel);
			ballTransform.Rotate(Vector3.down, rotationSpeed.x * Time.smoothDeltaTime * 57.29578f * 20 / gameCamera.ZoomLevel);
		}
	}
}
