/*
 * Drives the on-screen view of a JObject: dragging it between the GUI toolbar and the game world,
 * easing its scale, animating placement, and playing tap or magic triggers. StartMoveing removes
 * the object from the realm when it is in the world. While the pan lasts, each Tick makes it
 * follow the finger, snapped to the grid in the world and free over the toolbar. EndMove on a
 * world drop starts MoveToTargetAnimation, which adds the object back to the realm. Setup must run
 * before the InGameCamera setter, since that setter uses gameCamera.
 */
using System;
using System.Collections;
using UnityEngine;

public class JObjectView : MasterBehaviour {
	
	public const float GuiScaleFactor = 0.6f;
	public const float MovingZ = -4.0f;

	private const float TOGGLE_DELAY = 0.05f;

	[HideInInspector]
	public JObject rootObject;
	public Vector3 offset = new Vector3(0.5f, 0f);
	
	public JObjectInput Input;


	public SAEffect TriggerSound;
	public ParticleSystem TriggerParticles;
	public Animator TriggerAnimator;
	public string TriggerCondition;
	public bool TriggerOnTap;
	public bool TriggerOnMagic;
	public bool Toggle;

	public SAEffect[] SoundEffects;
	public ParticleSystem[] ParticleEffects;
	
	[HideInInspector]
	private bool isMovingIntoPosition = false;
	private bool isMovedByUser = false;

	private Vector3 moveTarget;
	private Vector3 moveToGridPos;
	
	[HideInInspector]
	public bool Locked;

	private GameCamera gameCamera;
	private float targetScale;
	[HideInInspector]
	public float Scale = 1f;
	private bool isAnimatingScale = false;
	private Vector3 orgPos;
	
	float lastToggleTime = -TOGGLE_DELAY;

	float guiScale;

	[HideInInspector]
	public bool CanPushCamera = true;
	
	[HideInInspector]
	public Action<JObjectView> OnRelease;

	#region Camera Input

	/// <summary>
	/// The setter converts the current position between GUI and game camera space and picks a Scale
	/// that keeps the on-screen size, so the Tick easing starts from there. UpdateViewLayer and
	/// UpdateTargetScale read the flag through rootObject, which must already hold the new value.
	/// </summary>
	public bool InGameCamera {
		get { return rootObject.InGameCamera;}
		set {
			if (value) {
				var vec = (Vector3)gameCamera.PositionFromGuiCamera (transform.position);
				rootObject.Collider.Position = Vec2.New(vec);
				moveTarget = vec;
				Scale = guiScale * gameCamera.ZoomLevel;
			} else {
				var vec = (Vector3)gameCamera.PositionToGuiCamera (transform.position);
				rootObject.Collider.Position = Vec2.New(vec);
				moveTarget = vec;
				Scale = 1f / gameCamera.ZoomLevel;
			}
			UpdateViewLayer ();
			UpdateTargetScale ();

		}
	}

	private void UpdateViewLayer() {
		// Default is used in the world and UI elsewhere, so the matching camera renders the object
		// and its children.
		RecursiveGameObjectDelegate objLayerBasedOnCamera = (obj) => {
			obj.layer = InGameCamera ? LayerMask.NameToLayer ("Default") : LayerMask.NameToLayer ("UI");
		};
		base.gameObject.PerformActionRecursively (objLayerBasedOnCamera, true);
	}

	#endregion


	#region Scale Input

	protected void UpdateTargetScale() {
		// guiScale is the size-based shrink worked out in SetRootObject.
		targetScale = InGameCamera ? 1f : guiScale;
	}

	public void SetScale(float scale) {
		// Setting Scale and targetScale together stops the Tick easing. For example, SetScale(1)
		// in the GUI with a guiScale of 0.375 gives 0.375.
		Scale = targetScale = scale * (InGameCamera ? 1f : guiScale);
		transform.localScale = Vector3.one * Scale;
	}
	#endregion

	// call this with the actual position, it will set the position adjusted for the scale
	public void UpdateToPositionBasedOnScale(Vector2 newPosition) {
		Vector2 basePosition = rootObject.Collider.Bounds.center;
		// Scales the distance from the bounds centre. With centre (2,2), newPosition (4,2) and
		// Scale 0.5, the result is (3,2).
		Vector2 adjustedPosition = basePosition + (newPosition - basePosition) * Scale;
		
		Vector3 position = Vec3.New(adjustedPosition, 0);
		if(IsMoving()) {
			position.z = MovingZ;
		} else {
			// Moving objects come forward to MovingZ. GUI objects use their own GuiZPos. World
			// objects use -0.4, or 2 for background objects, which puts those behind.
			position.z = !InGameCamera ? rootObject.GuiZPos : (!rootObject.Blueprint.BackgroundObject ? -0.4f : 2f);
		}

		transform.position = position + offset * Scale;
	}


	#region Implementation
	public bool IsMoving() {
		return isMovedByUser || isMovingIntoPosition;
	}

	public void StartMoveing(){
		if(Locked)
			return;

		CanPushCamera = false;
		isMovedByUser = true;
		
		// This cancels any scale animation, which restores its saved position, and then jumps
		// straight to the target scale.
		StopAllCoroutines();
		transform.localScale = targetScale * Vector3.one;

		Jellies.Audio.PlayEffect (SingleMasterBehaviour<JelliesAudioHubGame>.Instance.PickUpItemFromInventory);

		if(InGameCamera) {
			Jellies.CurrentWorld.CurrentRealm.DeleteObject (rootObject, false, false, false);
		}

		// OnRemovedFromWorld runs only for objects picked up from the world, not those dragged out
		// of the GUI.
		if (!rootObject.DraggedFromGui) {
			OnRemovedFromWorld ();
		}
	}

	protected Vector3 ConstrainPositionToWorld(Vector3 pos) {
		Vector2 size = this.rootObject.Blueprint.Size;
		Rect box = new Rect (Vec2.New (pos), size);
		// The box spans Blueprint.Size from pos. Subtracting how far it sticks out pulls it back
		// inside the world.
		Vector3 diff = Jellies.CollisionSystem.DistanceOutsideWorldBounds (box);

		return pos - diff;
	}

	public override void Init() {
		this.InitSubComponent (ref Input);
	}

	public override void Setup() {
		gameCamera = SingleMasterBehaviour<GameCamera>.Instance;
	}

	public override void LateSetup() {
	}

	public bool PanOverToolbar(PanGesture pan) {
		var worldPos = Jellies.GuiManager.Camera.ScreenToWorldPoint ((Vector3)pan.PullRawPanPositions ());
		return Jellies.GuiManager.IsPositionInGui (worldPos);
	}

	public override void Tick() {
		if(isMovedByUser) {
			// A lost pan ends the drag just as a release or a cancel does.
			if(Input.Pan != null) {
				if(Input.Pan.PullReleased() || Input.Pan.PullCancel())
					EndMove();
				else {
					rootObject.InGameCamera = !PanOverToolbar (Input.Pan);

					// After pickup, camera pushing stays off until the finger has once left the
					// auto-pan area and its margin.
					if( !CanPushCamera && InGameCamera && 
						!SingleMasterBehaviour<GameCamera>.Instance.IsWithinAutoPanAreaWithMargin(Input.Pan.PullPanPositions())) {
						
						CanPushCamera = true;
					}

					if(!InGameCamera) {
						// Over the toolbar the object follows the raw finger position in GUI
						// camera space, less its local bounds centre and the grab offset, with no
						// snapping.
						moveToGridPos = moveTarget = Vec2.New(Jellies.GuiManager.Camera.ScreenToWorldPoint ((Vector3)Input.Pan.PullRawPanPositions ()))
							- Vec2.New ((Vector3)rootObject.Collider.LocalBounds.center) 
							- Input.PanOffset;

					} else {
							Vector2 mPanPos = Input.Pan.PullPanPositions ();
							moveToGridPos = ConstrainPositionToWorld ( (Vector3) GridUtils.PositionToGridPosition (mPanPos) );
							moveTarget = moveToGridPos;
					}
					if(InGameCamera && CanPushCamera) {
						SingleMasterBehaviour<GameCamera>.Instance.PushFor(Input.Pan.PullPanPositions ());
					}

				
					moveTarget.z = MovingZ;
					var vec = rootObject.Collider.Position;
					// Eases toward the target at 10 times deltaTime. At 0.016 s per frame, it
					// closes 16% of the gap each frame.
					vec = Vector3.Lerp (vec, moveTarget, Time.deltaTime * 10f);
					rootObject.Collider.Position = vec;
				
				}
			} else {
				EndMove ();
			}
		}
		
		float diffScale = Mathf.Abs (Scale - targetScale);
		float threshold = .001f;
		// Scale eases toward its target at 5 times deltaTime and stops within 0.001. This is
		// skipped while AnimateScale owns the transform.
		if(!isAnimatingScale && diffScale > threshold) {
			Scale = Mathf.Lerp (Scale, targetScale, Time.deltaTime * 5f);
			transform.localScale = Vector3.one * Scale;
			if(!IsMoving() && rootObject != null)
				UpdateToPositionBasedOnScale (rootObject.Collider.Position);
		}
	}

	void EndMove() {
		// OnRelease fires on every release, even over the GUI. Only a world drop clears it.
		if(OnRelease != null) {
			OnRelease(this);
		}
		isMovedByUser = false;

		Input.ReleasePan ();
		if(InGameCamera) {
			OnRelease = null;
			OnReleasedInWorld ();
			StartCoroutine (MoveToTargetAnimation ());
			
			Jellies.Audio.PlayEffect (SingleMasterBehaviour<JelliesAudioHubGame>.Instance.PlaceObject);

		}
	}

	protected IEnumerator MoveToTargetAnimation() {
		isMovingIntoPosition = true;
		Scale = 1f;
		transform.localScale = Vector3.one;
		Vector2 start = rootObject.Collider.Position;
		// The move takes 0.05 s per unit of distance, so 4 units take 0.2 s. A zero distance skips
		// the loop and snaps at once.
		float length = (start - Vec2.New(moveTarget)).magnitude;
		if(length != 0f) {
			float duration = length * 0.05f;
			
			for (float time = 0f; time < duration; time+=Time.deltaTime) {
				rootObject.Collider.Position 
					= Vector3.Lerp (start, moveTarget, time/duration);
				yield return new WaitForEndOfFrame ();
			}
		}
		
		isMovingIntoPosition = false;
		rootObject.Collider.Position = moveTarget;
		// The flag is cleared before AddObject, but its earlier value is still passed on.
		bool cameFromGui = rootObject.DraggedFromGui;
		rootObject.DraggedFromGui = false;
		
		Jellies.CurrentWorld.CurrentRealm.AddObject (rootObject, false, false, cameFromGui);
	}	

	public virtual void SetRootObject(JObject newRootObject) {
		rootObject = newRootObject;
		// For a 2×1 object: 0.6/2 = 0.3, plus 0.6·1/8 = 0.075, giving 0.375. A 1×1 object gets
		// 0.6.
		guiScale = GuiScaleFactor / (rootObject.Size.y > rootObject.Size.x ? rootObject.Size.y : rootObject.Size.x);
		guiScale += GuiScaleFactor * Mathf.Abs (rootObject.Size.y - rootObject.Size.x) / 8f;
		UpdateViewLayer ();
		UpdateTargetScale ();
		SetScale (1f);

		transform.localScale = Vector3.one * Scale;
		
		Vector2 pos = JObject.GridPositionToViewPosition(rootObject, rootObject.GridPosition);
		rootObject.Collider.Position = pos;

		// An object that arrives toggled on resumes its animator, and its looping particles on
		// capable devices.
		if(newRootObject.State.ToggleOn) { 
			// start particles, start animations

			if (TriggerParticles != null && TriggerParticles.loop && Jellies.DevicePerformance.IsAtleastSemiHighEnd()) {
				TriggerParticles.Play (true);
			}
			if(TriggerAnimator != null) {
				TriggerAnimator.SetTrigger (TriggerCondition);
			}
		}

	}

	public void DeleteObject() {
		StopAllCoroutines ();
		Jellies.CurrentWorld.CurrentRealm.DeleteObject (rootObject, true, true, true);
		OnDeleteObject ();
	}

	#region Events

	public virtual void OnTap() {
		StopAllCoroutines ();
		// Shrinks the object toward 0.8 and back as a press cue, then triggers it if TriggerOnTap
		// is set.
		StartCoroutine (PrepareDeleteAnimation (Jellies.JObjects.PrepareDeleteLenght));
		
		if(TriggerOnTap) {
			Trigger ();
		}
	}

	public virtual void OnDeleteObject() {
		
	}
	public virtual void OnUserCreated() {

	}
	public virtual void OnReleasedInWorld() {

	}

	public virtual void OnRemovedFromWorld() {

	}

	public virtual void OnLoadInWorld() {
		
	}

	public virtual void OnCreateInWorld() {
		
	}
	#endregion

	#region Animation
	/// <summary>
	/// Hides the MonoBehaviour method so an interrupted AnimateScale leaves the object at its saved
	/// position.
	/// </summary>
	public void StopAllCoroutines() {
		if(isAnimatingScale) {
			transform.position = orgPos;
			isAnimatingScale = false;
		}
		
		base.StopAllCoroutines ();
	}
	
	public void AnimateTapCreate() {
		StopAllCoroutines ();
		StartCoroutine (AnimateScale (Jellies.JObjects.TapCreateCurve, Jellies.JObjects.TapCreateLength, 0.2f, 1f));
	}

	protected IEnumerator AnimateScale(AnimationCurve curve, float duration, float startScale, float targetScale) {
		isAnimatingScale = true;

		float time = 0f;
		orgPos = transform.position;
		// Moving toward rootObject.Center by (1 - scale) makes the scaling happen around the
		// object's centre. With a start scale of 0.2, it begins 80% of the way there.
		Vector3 startPos = orgPos - (orgPos - rootObject.Center) * (1f - startScale);
		Vector3 offsetPos= orgPos - (orgPos - rootObject.Center) * (1f - targetScale);

		while(time < duration) {
			float p = curve.Evaluate (time/duration);

			transform.localScale = Vector3.LerpUnclamped (Vector3.one * startScale, new Vector3(targetScale,targetScale,1f), p);
			transform.position = Vector3.LerpUnclamped (startPos, offsetPos, p);
			time += Time.deltaTime;
			yield return new WaitForEndOfFrame ();
		}

		// However the curve ends, the object returns to full size and its original position.
		transform.localScale = Vector3.one;
		transform.position = orgPos;
		isAnimatingScale = false;
	}

	protected IEnumerator PrepareDeleteAnimation(float duration) {
		// Scales from 1 toward 0.8 along PrepareDeleteCurve.
		return AnimateScale (Jellies.JObjects.PrepareDeleteCurve, duration, 1f, 0.8f);
	}

	#endregion

	public virtual void HandleExplosion() {
		StopAllCoroutines ();
		Jellies.CurrentWorld.CurrentRealm.DeleteObject (rootObject, false, false, true);
		OnDeleteObject ();
	}

	#region Triggers
	public virtual void BounceTrigger() {}
	public virtual void MagicTrigger() {
		if (TriggerOnMagic) {
			StopAllCoroutines ();
			StartCoroutine (PrepareDeleteAnimation (Jellies.JObjects.PrepareDeleteLenght));

			Trigger ();
		}
	}

	public void FireMagicEffect () {
		Jellies.Particles.FireEffect (ref Jellies.Particles.MagicJelly, rootObject.Center);
	}

	public void TriggerSoundEffect (int effectIndex) {
		// Indices out of range are ignored.
		if (effectIndex >= 0 && effectIndex < SoundEffects.Length ) {
			Jellies.Audio.PlayEffect (SoundEffects[effectIndex]);
		}
	}

	public void TriggerParticleEffect (int effectIndex) {
		if (effectIndex >= 0 && effectIndex < ParticleEffects.Length ) {
			ParticleEffects [effectIndex].Play (true);
		}
	}




	private void Trigger() {
		Jellies.Audio.PlayEffect (TriggerSound);
		// The sound and animator play on every trigger. A second toggle within TOGGLE_DELAY (0.05
		// s) is dropped.
		if (Toggle && Time.time - lastToggleTime > TOGGLE_DELAY)
		{
			lastToggleTime = Time.time;
			Jellies.CurrentWorld.CurrentRealm.ToggleObject(rootObject);
		}
		if(TriggerAnimator != null) {
			TriggerAnimator.SetTrigger (TriggerCondition);
		}
		if(TriggerParticles != null) {
			// Looping particles follow ToggleOn, read after the toggle request above: they play
			// when on (only on capable devices) and stop when off. One-shot particles play on
			// every trigger.
			if(TriggerParticles.loop) {
				if( rootObject.State.ToggleOn ) {
					if(Jellies.DevicePerformance.IsAtleastSemiHighEnd())
						TriggerParticles.Play(true);
				} else {
					TriggerParticles.Stop(true);
				}
			} else {
				TriggerParticles.Play (true);
			}
		}
	}
	#endregion

	#endregion
}
