/*
 * Represents one placed world object: its grid position, its persisted toggle and movement state,
 * its collider and its optional view. Assigning the blueprint derives local bounds and builds a
 * PrimitiveCollider at the current grid position, so the position should be set first, as Clone
 * and JObjectIO.Read do. AddCollider and RemoveCollider register that collider, and a moving
 * platform's if present, with a realm. LoadView and UnloadView create and tear down the view and
 * its input registration, and collider moves flow back through ColliderMovedToPosition.
 */
using UnityEngine;
using System;

public class JObject : IColliderOwner {

	public struct PersistentState {
		public bool ToggleOn;
	}

	public struct MovingObjectPersistentState {
		public byte Timeslot;
		public byte MovementGridPosition;
	}

	private Vector2i gridPosition;

	public Vector2i GridPosition { get { return gridPosition; } }

	public void SetGridPosition(Vector2i newPosition) {
		gridPosition = newPosition;
	}

	private JObjectBlueprint orgBlueprint;
	public JObject.PersistentState State;
	public JObject.MovingObjectPersistentState MovingObjectState;
	public bool LoadedFromDisk;

	public JObjectBlueprint Blueprint {
		get{ return orgBlueprint; } 
		set {

			orgBlueprint = value;

			if(orgBlueprint.Prefab == null) {
				Debug.LogWarning("Oooops! Object blueprint (" + orgBlueprint.Name + ") has no Prefab assigned.");
			}

			var boxCollider = orgBlueprint.Prefab.GetComponent<BoxCollider2D>();

			// Local bounds are centred horizontally on half the blueprint width and vertically on
			// the prefab BoxCollider2D offset, and sized by that collider. For example, a
			// blueprint width of 3 puts the centre x at 1.5.
			localBounds = new Bounds(
						new Vector3(orgBlueprint.Size.x / 2f, boxCollider.offset.y, 0),
						new Vector3(boxCollider.size.x, boxCollider.size.y, 0 )
					);

			// Add the collision primitive
			var colliderType = CollisionLayer.Objects;
					
			// The layer is chosen in order: an explicit Blocking, Collectible or Climbable
			// behaviour wins. Otherwise any non-Passable side puts the object on the jelly
			// behaviour layer, and if neither applies it stays on Objects.
			if(orgBlueprint.ColliderBehaviour == JObjectBlueprint.CollisionBehaviour.Blocking)
				colliderType = CollisionLayer.BlockingObjects;
			else if(orgBlueprint.ColliderBehaviour == JObjectBlueprint.CollisionBehaviour.Collectible)
				colliderType = CollisionLayer.CollectibleObjects;
			else if(orgBlueprint.ColliderBehaviour == JObjectBlueprint.CollisionBehaviour.Climbable)
				colliderType = CollisionLayer.ClimbableObjects;
			else if (orgBlueprint.TopBehaviour != JObjectBlueprint.JellyBehaviour.Passable 
					|| orgBlueprint.BottomBehaviour != JObjectBlueprint.JellyBehaviour.Passable 
					|| orgBlueprint.LeftBehaviour != JObjectBlueprint.JellyBehaviour.Passable 
					|| orgBlueprint.RightBehaviour != JObjectBlueprint.JellyBehaviour.Passable)
				colliderType = CollisionLayer.JellyBehaviourObjects;

			if(colliderType == CollisionLayer.JellyBehaviourObjects) {
				CollisionDirection direction = CollisionDirection.None;
				// Each non-Passable side sets the opposite direction flag: top sets Down, bottom
				// Up, left Right, right Left. A blueprint with only a solid top therefore yields
				// Down alone.
				if(orgBlueprint.TopBehaviour != JObjectBlueprint.JellyBehaviour.Passable) direction |= CollisionDirection.Down;
				if(orgBlueprint.BottomBehaviour != JObjectBlueprint.JellyBehaviour.Passable) direction |= CollisionDirection.Up;
				if(orgBlueprint.LeftBehaviour != JObjectBlueprint.JellyBehaviour.Passable) direction |= CollisionDirection.Right;
				if(orgBlueprint.RightBehaviour != JObjectBlueprint.JellyBehaviour.Passable) direction |= CollisionDirection.Left;
				// The collider is placed at whatever grid position the object holds when the
				// blueprint is assigned; later moves arrive through ColliderMovedToPosition.
				primitiveCollider = new PrimitiveCollider(
					this, 
					new Vector2((float)gridPosition.X, (float)gridPosition.Y),
					localBounds.RectFromBounds(), 
					colliderType,
					default(CollisionLayer),
					direction
				);
			} else {
				primitiveCollider = new PrimitiveCollider(
					this, 
					new Vector2((float)gridPosition.X, (float)gridPosition.Y),
					localBounds.RectFromBounds(), 
					colliderType,
					default(CollisionLayer),
					CollisionDirection.All
				);
			}

			// create moving platform
			if(orgBlueprint.Type == JObjectType.MovingObject) {
				// Only MovingObject blueprints get a platform. On a new object of any other type
				// movingPlatform stays null, which AddCollider, RemoveCollider and PrepareDestory
				// all check.
				movingPlatform = new MovingPlatform(this);
			}
		}
	}

	private MovingPlatform movingPlatform;

	public MovingPlatform GetMovingPlatform() {
		return this.movingPlatform;
	}
	
	/// <summary>
	/// Registers the object's own collider first, then the platform's, with the realm's collision
	/// system; RemoveCollider undoes both in the same order.
	/// </summary>
	public void AddCollider(Realm realm) {
		realm.CollisionSystem.AddObjectCollider(Collider); 
	
		if(movingPlatform != null) {
			movingPlatform.AddCollider(realm);
		}
	}
	
	public void RemoveCollider(Realm realm) {
		realm.CollisionSystem.RemoveObjectCollider(Collider);
	
		if(movingPlatform != null) {
			movingPlatform.RemoveCollider(realm);
		}
	}
	
	public void PrepareDestory(Realm realm) {
		if(movingPlatform != null) {
			movingPlatform.PrepareDestroy(realm);
		}
	}

	public JObjectView CurrentView;
	public bool pendingCreateEffect;
	public bool pendingTapCreateAnimation;
	public float GuiZPos;

	private bool inGameCamera = true;

	public bool InGameCamera {
		get  {
			return inGameCamera;
		}
		set {
			// The setter acts only on objects dragged in from the GUI, and only on a real change.
			// For every other object the field keeps its default true whatever is assigned. A
			// changed value is pushed to the view when one exists.
			if (DraggedFromGui && value != inGameCamera) {
				inGameCamera = value;
				if (CurrentView != null) {
					CurrentView.InGameCamera = value;
				}
			}
		}
	}

	public bool DraggedFromGui;

	public JObject () {
		MovingObjectState.MovementGridPosition = DefaultMovementGridPosition();
	}

	public JObject(JObjectBlueprint blueprint, bool draggedFromGui = false) {
		DraggedFromGui = draggedFromGui;
		// DraggedFromGui must be set before this line. With it true, the setter turns inGameCamera
		// false; with it false, the setter ignores the assignment and the default true remains.
		InGameCamera = !draggedFromGui;
		MovingObjectState.MovementGridPosition = DefaultMovementGridPosition();
		// The blueprint is assigned last, so the collider starts at the default grid position.
		Blueprint = blueprint;
	}

	private byte DefaultMovementGridPosition() {
		// Evaluates to 18: Ceil(2f) is 2, which is added to 16.
		var movedInCameraUp = Mathf.Ceil(2f);
		return (byte)(16f + movedInCameraUp);
	}
 
	/// <summary>
	/// Copies the position before the blueprint so that the new collider is built at the copied
	/// position; the state structs are copied by value. The copy has no view and is not marked as
	/// dragged from the GUI or loaded from disk. It gets its own collider and, for moving objects,
	/// its own platform.
	/// </summary>
	public JObject Clone() {
		JObject copy = new JObject();
		copy.gridPosition = gridPosition;
		copy.Blueprint = orgBlueprint;
		copy.State = State;
		copy.MovingObjectState = MovingObjectState;
		return copy;
	}

	public void LoadView() {
		
		// Does nothing until a blueprint is set. The view is created only once; later calls just
		// consume the pending animation flags.
		if (orgBlueprint == null) return;

		if(CurrentView == null) {
			// The view is instantiated rotated 180 degrees about Y.
			CurrentView = Root.Instantiate<JObjectView>(orgBlueprint.Prefab, Vector3.zero, objectViewRotation);
			var boxCollider = CurrentView.GetComponent<BoxCollider2D>();
			if(boxCollider != null) {
				// The instance's BoxCollider2D is destroyed immediately; the object's collisions
				// go through the PrimitiveCollider built from that prefab component's size and
				// offset.
				MonoBehaviour.DestroyImmediate(boxCollider);
			}
			CurrentView.SetRootObject(this);
			RootBehaviour<Jellies>.Instance.inputManager.AddObject(CurrentView.Input);
			// Objects dragged from the GUI get neither callback here. Others get the load callback
			// when read from disk and the create callback otherwise.
			if (!DraggedFromGui) {
				if (LoadedFromDisk) {
					CurrentView.OnLoadInWorld();
				} else {
					CurrentView.OnCreateInWorld();
				}
			}
		}

		// Each pending flag fires at most once, tap animation before create effect. Each is
		// cleared so that a later LoadView does not repeat it.
		if(pendingTapCreateAnimation) {
			AnimateTapCreate();
			pendingTapCreateAnimation = false;
		}

		if(pendingCreateEffect) {
			FireCreateEffect();
			pendingCreateEffect = false;
		}
	}
	
	static Quaternion objectViewRotation = Quaternion.Euler(0, 180, 0);

	public void UnloadView() {
		// OnDeleteObject runs before the input is unregistered and the GameObject is destroyed.
		// CurrentView is then nulled so that LoadView can create a fresh view.
		if(CurrentView != null) {
			CurrentView.OnDeleteObject();
			RootBehaviour<Jellies>.Instance.inputManager.RemoveObject(CurrentView.Input);
			UnityEngine.Object.DestroyObject(CurrentView.gameObject);
			CurrentView = null;
		}
	}

	private void FireCreateEffect() {
		if(CurrentView == null) return;
		Vector3 position = this.Center;
		// The effect spawns at the object's world centre, with z fixed at -2 instead of the
		// bounds' z.
		position.z = -2f;
		RootBehaviour<Jellies>.Instance.particles.FireEffect(
		                                   ref RootBehaviour<Jellies>.Instance.particles.CreateObject, position);
	}

	public virtual void Explode() {
		// Without a view, the object is deleted from the current realm straight away; with a view,
		// the view handles the explosion.
		if(CurrentView == null) {
			Jellies.CurrentWorld.CurrentRealm.DeleteObject(this, false, false, true, true);
			return;
		}

		CurrentView.HandleExplosion();
	}

	public void MagicTrigger() {
		if(CurrentView != null) {
			CurrentView.MagicTrigger();
		}
	}

	public void BounceTrigger() {
		if(CurrentView != null) {
			CurrentView.BounceTrigger();
		}
	}

	public Vector3 Size { get { return localBounds.size; } }
	public Vector3 Center { 
		get {
			// The grid position offsets the local bounds centre. For example, grid (4, 2) with
			// local centre (1.5, 0.5, 0) gives (5.5, 2.5, 0).
			Vector3 bc = localBounds.center;
			return new Vector3(
				bc.x + this.gridPosition.X,
				localBounds.center.y + this.gridPosition.Y,
				localBounds.center.z
			);
		}
	}

	public Rect GetGridBounds() {
		// Uses the collider's current position rather than gridPosition, with the blueprint Size
		// as the width and height.
		Vector2 gridPos = GridUtils.PositionToGridPosition(Collider.Position);
		return new Rect(gridPos, orgBlueprint.Size);
	}
	
	public bool GridHitTest(Rect rect) {
		return GetGridBounds().HitTest(rect);
	}

	public bool GridHitTest(Vector2 position) {
		return GetGridBounds().HitTest(position);
	}

	/// <summary>
	/// The jobject argument is ignored; grid coordinates map one to one onto view coordinates.
	/// </summary>
	public static Vector2 GridPositionToViewPosition(JObject jobject, Vector2i gridPosition) {
		return new Vector2(gridPosition.X, gridPosition.Y);
	}

	/// <summary>
	/// The int casts truncate toward zero, so a converted component of 2.9 becomes 2 and -0.5
	/// becomes 0.
	/// </summary>
	public static Vector2i ViewPositionToGridPosition(JObject jobject, Vector2 viewPosition) {
		var gridPosition = GridUtils.PositionToGridPosition(new Vector2(viewPosition.x, viewPosition.y));
		return new Vector2i((int)gridPosition.x, (int)gridPosition.y);
	}
	
	public void AnimateTapCreate() {
		// The placement sound plays even when there is no view to animate.
		Jellies.Audio.PlayEffect(SingleMasterBehaviour<JelliesAudioHubGame>.Instance.PlaceObject, 1.0f, -1f);
		if(CurrentView != null) {
			CurrentView.AnimateTapCreate();
		}
	}
	
	/// <summary>
	/// Called when the collider moves: the view follows first, then gridPosition is recomputed from
	/// the new position.
	/// </summary>
	public void ColliderMovedToPosition(Vector2 newPosition) {
		if(CurrentView != null) {
			CurrentView.UpdateToPositionBasedOnScale(newPosition);
		}
		gridPosition = ViewPositionToGridPosition(this, newPosition);
	}
	
	public void OnCollide(IColliderOwner owner, Vector2 direction) {}

	private Bounds localBounds;

	PrimitiveCollider primitiveCollider;
	public ICollider Collider {
		get { return primitiveCollider; }
	}
}
