/*
 * Moves character colliders through the world each frame and answers point and rectangle queries
 * over registered colliders. Update runs NaiveUpdate, SolveUpdate and FinalUpdate twice: first
 * with external velocity and no messages, then with the character's own velocity and collision
 * messages. These three steps share each character's TmpVelocity and TmpPosition, so they must run
 * in that order. Sweeps and queries pass each overlapping collider to a reusable IColliderVisitor.
 * Jelly controllers come from realm.JellyManager and are handed back to Jellies.ObjectPool by the
 * visitors that inspect them.
 */
using UnityEngine;
using System.Collections.Generic;

public class CollisionSystem
{
	/// <summary>
	/// Callback that receives each collider a query or sweep finds.
	/// </summary>
	public interface IColliderVisitor 
	{
		void Visit (ICollider collider);
	}
	
	/// <summary>
	/// Callback that receives the JObject owners found by the grid queries.
	/// </summary>
	public interface IObjectVisitor
	{
		void Visit (JObject jobject);
	}

    // This number should be kept above actual frame rate and below example intervals between direction window changes.
    public const float VELOCITY_STEP_SIZE = 0.02f;

    public const float VELOCITY_MAX_ITERATIONS = 6f;

    /// <summary>
    /// Caps the time factor in NaiveUpdate. With deltaTime 0.5 the step uses 0.12, so a long frame
    /// moves a character at most 0.12 × velocity.
    /// </summary>
    private const float MAX_POSITION_UPDATE = 0.12f;
    /// <summary>
    /// Probe for one axis step. Reset takes the collider, the step length, the position after the
    /// step and a unit direction. Visit then records the deepest overlap among the blockers found,
    /// and ApplyDisplacement pulls the stepped position back by that overlap.
    /// </summary>
    private class CollisionInDirectionProcessor : IColliderVisitor
    {
        private float probeLength;
        private Vector2 probePosition;
        private Vector2 probeDirection;
        private ICollider probeCollider;

        private bool probeHit;
        private float maxDisplacement;
        public CollisionInDirectionProcessor()
        {

        }

        /// <summary>
        /// Must be called before each sweep, because probeHit and maxDisplacement build up across
        /// Visit calls.
        /// </summary>
        public void Reset(ICollider probeCollider, float probeLength, Vector2 probePosition,  Vector2 probeDirection)
        {
            this.probeCollider = probeCollider;
            this.probeLength = probeLength;
            this.probePosition = probePosition;
            this.probeDirection = probeDirection;

            probeHit = false;
            maxDisplacement = 0;
        }


        // Changes position by a vector that is completely responsible for the probing of collision in given direction
        public void ApplyDisplacement(ref Vector2 newPos, ref Vector2 change)
        {
            // Nothing changes when no blocker was visited. A hit whose displacement was ignored
            // leaves maxDisplacement at 0, which is also a no-op. Example: length 0.4 and displ
            // 0.1 give maxDisplacement 0.1001, so change drops to 0.2999 and newPos moves back
            // 0.1001. If maxDisplacement is 0.5, change is clamped to 0 while newPos moves back
            // the full 0.5.
            if (probeHit)
            {
                change -= Mathf.Min(maxDisplacement, probeLength) * probeDirection;
                newPos -= maxDisplacement * probeDirection;
            }
        }

        public void Visit(ICollider objectCollider)
        {
            // A collider blocks only when all four hold: its layer is in the probe's mask, it
            // blocks this direction, it passes IsValidBetweenBounds against the probe's bounds at
            // its current Position (not the stepped one), and the probe does not ignore it.
            if ((probeCollider.LayerMask & objectCollider.Layer) != 0 &&
				objectCollider.CollisionDirection.IsValidForDirection(probeDirection) &&
                objectCollider.IsValidBetweenBounds(probeCollider.LocalBounds.Translate(probeCollider.Position), -0.01f) &&
                !probeCollider.IsColliderIgnored(objectCollider))
            {
                probeHit = true;
                // Penetration is measured against the bounds at the stepped position.
                var displ = objectCollider.CollisionDisplacement(probeCollider.LocalBounds.Translate(probePosition), probeDirection);
                if (displ <= probeLength + 0.3f) // Ignore if moving toward away from moving platform.
                {
                    var sufix = 0.0001f; // Ignore if collision within this little distance.
                    // Only the deepest overlap is kept across all visited blockers.
                    maxDisplacement = Mathf.Max(maxDisplacement, displ + sufix);
                }
            }

            // Jelly controllers are released whether or not they blocked.
            if (objectCollider.Owner is JellyController)
            {
                Jellies.ObjectPool.ReleaseJellyController((JellyController)objectCollider.Owner);
            }
		}
    }

	/// <summary>
	/// Delivers OnCollide to the moving collider's owner for each collider found after a move,
	/// testing with the collider's bounds at its position before the move.
	/// </summary>
	private class CollisionMessenger : IColliderVisitor {
        public ICollider collider;
        public Vector2 signedDirection;
        public Vector2 oldPosition;
        
        public CollisionMessenger() {
            
        }

        public void Reset(ICollider collider, Vector2 signedDirection, Vector2 oldPosition) {
            this.collider = collider;
            this.signedDirection = signedDirection;
            this.oldPosition = oldPosition;
        }

		public void Visit (ICollider objectCollider)
		{
			// A jelly controller that is passed over still goes back to the pool.
			if (!objectCollider.CollisionDirection.IsValidForDirection(signedDirection) ||
                !objectCollider.IsValidBetweenBounds(collider.LocalBounds.Translate(oldPosition), -0.01f) ||
                collider.IsColliderIgnored(objectCollider)) {
				if (objectCollider.Owner is JellyController)
					Jellies.ObjectPool.ReleaseJellyController((JellyController)objectCollider.Owner);
                return;
			}

			// Jellies arrive straight from JellyManager without layer filtering, so the layer mask
			// is checked here. Other objects come through VisitCollidersWithinRect, which has
			// already filtered them by layer.
			if (objectCollider.Owner is JellyController) { 
                if ((collider.LayerMask & objectCollider.Layer) != 0)
    				collider.Owner.OnCollide(objectCollider.Owner, signedDirection);

				Jellies.ObjectPool.ReleaseJellyController((JellyController)objectCollider.Owner);
			} else {
				collider.Owner.OnCollide(objectCollider.Owner, signedDirection);
			}
		}
	}

	/// <summary>
	/// Marks that anything was visited and releases any jelly controller. Only the existence of a
	/// hit matters to the rect HitTest.
	/// </summary>
	private class JellyReleaseHitTest : IColliderVisitor 
	{
		public bool Hit;
		
		public JellyReleaseHitTest () 
		{
			
		}

		public void Reset ()
		{
			Hit = false;
		}

		public void Visit (ICollider collider)
		{
			Hit = true;
			if (collider.Owner is JellyController) {
				Jellies.ObjectPool.ReleaseJellyController((JellyController)collider.Owner);
			}
		}
	}

	/// <summary>
	/// Wraps another visitor for JellyManager visits. A jelly whose layer is in the mask and whose
	/// bounds don't collide with the world collider is forwarded, and releasing it is left to the
	/// inner visitor. Any other jelly is released here, and colliders not owned by a
	/// JellyController are ignored.
	/// </summary>
	private class JellyVisitationVisitor : IColliderVisitor 
	{
		private IColliderVisitor visitor;
		private CollisionLayer layerMask;
		
		public JellyVisitationVisitor () 
		{
			
		}

		public void Reset (IColliderVisitor visitor, CollisionLayer layerMask)
		{
			this.visitor = visitor;
			this.layerMask = layerMask;
		}
		
		public void Visit (ICollider collider)
		{
			if (collider.Owner is JellyController) {
				JellyController jc = (JellyController)collider.Owner;
                if ((layerMask & jc.Collider.Layer) != 0 && IsBoundsWithinWorldBounds(jc.Collider.Bounds)) {
					visitor.Visit(jc.Collider);
				} else {
					Jellies.ObjectPool.ReleaseJellyController(jc);
				}
			}
		}
	}

    /// <summary>
    /// Maximum length of one axis step in SolveUpdate. A TmpVelocity.x of 1.0 is consumed as 0.4,
    /// 0.4 and then 0.2 over three passes.
    /// </summary>
    private const float stepSize = 0.4f;
	
	private List<ICollider> Characters = new List<ICollider>();

	private List<ICollider> Objects = new List<ICollider>();
	private List<ICollider> ClimbableObjects = new List<ICollider>();
	private List<ICollider> BlockingObjects = new List<ICollider>();
	private List<ICollider> CollectibleObjects = new List<ICollider>();
	private List<ICollider> JellyBehaviourObjects = new List<ICollider>();
	
	private List<ICollider> MovingPlatforms = new List<ICollider>();

	/// <summary>
	/// Parallel arrays built in the constructor: the list at index j holds colliders of the layer
	/// at index j.
	/// </summary>
	private List<ICollider>[] ObjectLists;
	private CollisionLayer[] ObjectListsLayers;

    private CollisionInDirectionProcessor collisionInDirectionProcessor = new CollisionInDirectionProcessor();

	private CollisionMessenger collisionWithJellyMessager = new CollisionMessenger();
	private CollisionMessenger collisionWithObjectMessager = new CollisionMessenger();
	private JellyReleaseHitTest jellyReleaseHitTest = new JellyReleaseHitTest();
	private JellyVisitationVisitor jellyVisitationVisitor = new JellyVisitationVisitor();

	private Realm realm;

	public CollisionSystem (Realm realm)
	{
		this.realm = realm;
		// Both arrays must keep the same order. Query loops walk them in this order, which decides
		// which layer ColliderAtPosition returns first.
		ObjectLists = new List<ICollider>[] { Objects, BlockingObjects, CollectibleObjects, JellyBehaviourObjects, ClimbableObjects };
		ObjectListsLayers = new CollisionLayer[] { CollisionLayer.Objects, CollisionLayer.BlockingObjects, CollisionLayer.CollectibleObjects, CollisionLayer.JellyBehaviourObjects, CollisionLayer.ClimbableObjects };
	}

	/// <summary>
	/// Maps a collider's single Layer to its list. Any other value, such as Characters,
	/// MovingPlatforms or combined flags, logs an error and returns null.
	/// </summary>
	private List<ICollider> GetObjectListFromCollider (ICollider collider)
	{
		List<ICollider> list = null;
		switch (collider.Layer) {
		case CollisionLayer.BlockingObjects:
			list = BlockingObjects;
			break;
		case CollisionLayer.JellyBehaviourObjects:
			list = JellyBehaviourObjects;
			break;
		case CollisionLayer.CollectibleObjects:
			list = CollectibleObjects;
			break;
		case CollisionLayer.Objects:
			list = Objects;
			break;
		case CollisionLayer.ClimbableObjects:
			list = ClimbableObjects;
			break;
		default:
			Debug.LogError("Unexpected CollisionLayer when calling GetObjectListFromCollider");
			break;
		}
		return list;
	}

    /// <summary>
    /// Adding a collider already in its list does nothing. The collider's Layer must be one of the
    /// five object layers.
    /// </summary>
    public void AddObjectCollider(ICollider collider)
    {
        List<ICollider> objects = GetObjectListFromCollider(collider);

        if (!objects.Contains(collider))
        {
            objects.Add(collider);
        }
    }

	/// <summary>
	/// Duplicates are not checked here. A platform added twice is visited twice, and each Remove
	/// takes out one copy.
	/// </summary>
	public void AddMovingPlatformCollider (ICollider collider)
	{
		MovingPlatforms.Add(collider);
	}

	public void RemoveMovingPlatformCollider (ICollider collider)
	{
		MovingPlatforms.Remove(collider);
	}

	public bool ContainsObjectCollider (ICollider collider)
	{
		List<ICollider> objects = GetObjectListFromCollider(collider);
        return objects.Contains(collider);
	}

    public void RemoveObjectCollider(ICollider collider)
    {
        List<ICollider> objects = GetObjectListFromCollider(collider);
        objects.Remove(collider);
    }

	private void DebugDrawObjectCollider(ICollider collider)
	{
	}

	/// <summary>
	/// For blocking objects, draws the bounds in red and small markers at the owner's center
	/// (green), grid position (blue) and view position (yellow). Their owners must be JObject.
	/// </summary>
	public void DebugDrawObjects ()
	{
		foreach (var col in BlockingObjects) {
			DebugDraw.Rect(col.LocalBounds.Translate(col.Position), Color.red);
			var size = new Vector2(0.1f, 0.1f);
			var sizeHalf = size/2;
			var center = (Vector2)((JObject)col.Owner).Center;
			var gridPos = ((JObject)col.Owner).GridPosition;
			var gridV = new Vector2(gridPos.X, gridPos.Y);
			DebugDraw.Rect(new Rect(center-sizeHalf, size), Color.green);
			DebugDraw.Rect(new Rect(gridV-sizeHalf, size), Color.blue);
			if (((JObject)col.Owner).CurrentView != null)
			{
				var viewPos = (Vector2)((JObject)col.Owner).CurrentView.transform.position;
				DebugDraw.Rect(new Rect(viewPos-sizeHalf, size), Color.yellow);
			}
		}
		foreach (var col in MovingPlatforms) {
			
			DebugDraw.Rect(col.LocalBounds.Translate(col.Position), Color.red);
		}
        foreach (var col in Characters)
        {
            DebugDraw.Rect(col.LocalBounds.Translate(col.Position), Color.red);
        }
		foreach (var col in JellyBehaviourObjects) {
			DebugDraw.Rect(col.LocalBounds.Translate(col.Position), Color.red);
		}
	}

    public void AddCharacterCollider(ICollider collider)
    {
        if (!Characters.Contains(collider))
        {
            Characters.Add(collider);
        }
    }

    public void RemoveCharacterCollider(ICollider collider)
    {
        if (Characters.Contains(collider))
        {
            Characters.Remove(collider);
        }
    }

    /// <summary>
    /// Moves TmpPosition up to length along direction, stopping at blockers, and takes the distance
    /// actually moved off TmpVelocity. It returns true when that distance exceeds 0.001. A length
    /// below 0.001 returns false without changing anything.
    /// </summary>
    private bool CollideInDirection(ICollider collider, Vector2 direction, float length)
    {
        float eps = 0.001f;
        bool anyHit = false;

        if (length < eps)
            return anyHit;

        var vec = direction * length;
        var newPos = collider.TmpPosition + vec;
        collisionInDirectionProcessor.Reset(collider, length, newPos, direction);
		// Jellies and layered colliders feed the same processor, so the pullback is the deepest
		// overlap across both.
		realm.JellyManager.VisitJellyControllersWithinRect(collider.LocalBounds.Translate(newPos), collisionInDirectionProcessor);
        VisitCollidersWithinRect(collider.LocalBounds.Translate(newPos), 
                                 CollisionLayer.BlockingObjects | CollisionLayer.JellyBehaviourObjects | CollisionLayer.MovingPlatforms, 
                                 collisionInDirectionProcessor, direction
        );

        collisionInDirectionProcessor.ApplyDisplacement(ref newPos, ref vec);

        // SolveUpdate keeps looping while any step returns true.
        anyHit = vec.sqrMagnitude > eps*eps;

        collider.TmpVelocity -= vec;
        collider.TmpPosition = newPos;

        return anyHit;
    }

    /// <summary>
    /// If the bounds at TmpPosition stick out of the world rect, pulls TmpPosition back. It then
    /// resets TmpVelocity to the whole offset from Position, so SolveUpdate sweeps only the part
    /// inside the world.
    /// </summary>
    private void ConstrainToWorld(ICollider collider)
    {
        var invalidDistances = DistanceOutsideWorldBounds(collider.LocalBounds.Translate(collider.TmpPosition));
        if (invalidDistances.sqrMagnitude > 0)
        {
            collider.TmpPosition -= invalidDistances.New();
            collider.TmpVelocity = collider.TmpPosition - collider.Position;
        }
    }

    /// <summary>
    /// Turns a velocity into this frame's displacement in TmpVelocity. The external flag selects
    /// ExternalVelocity or Velocity. Zero velocity clears TmpVelocity so SolveUpdate skips the
    /// character.
    /// </summary>
    private void NaiveUpdate(bool external)
    {
		for (int j = 0; j < Characters.Count; j++)
		{
			var character = Characters[j];
			if (!character.Active)
				continue;

			var velocity = external ? character.ExternalVelocity : character.Velocity;

			if (velocity == Vector2.zero)
			{
				character.TmpVelocity = Vector2.zero;
				continue;
			}

			// Example: velocity (5,0) at deltaTime 0.016 gives TmpVelocity (0.08,0). At deltaTime
			// 0.2 the factor is capped to 0.12, giving (0.6,0).
			character.TmpVelocity = velocity * Mathf.Min(Time.deltaTime, MAX_POSITION_UPDATE);
			character.TmpPosition = character.Position + character.TmpVelocity;

			ConstrainToWorld(character);
		}
    }

    /// <summary>
    /// Restarts TmpPosition from Position, dropping NaiveUpdate's tentative position. It then
    /// consumes TmpVelocity in passes that each try an x step and then a y step of at most
    /// stepSize.
    /// </summary>
    private void SolveUpdate()
    {
        for (int j = 0; j < Characters.Count; j++)
        {
            var character = Characters[j];

            character.TmpPosition = character.Position;
            if (!character.Active || character.TmpVelocity.sqrMagnitude < 0.000001f)
                continue;
            // Caps the loop at 10 passes, so at most 4 units (10 × 0.4) are swept per axis in one
            // frame.
            int iter = 10;
            do
            {
                bool hitObstacle = false;

                var stepHor = Mathf.Min(stepSize, Mathf.Abs(character.TmpVelocity.x));
                // With no x motion the step is 0, and CollideInDirection returns false without
                // moving.
                hitObstacle = CollideInDirection(character, Vector2.right * Mathf.Sign(character.TmpVelocity.x), stepHor) || hitObstacle;

                var stepVer = Mathf.Min(stepSize, Mathf.Abs(character.TmpVelocity.y));
                hitObstacle = CollideInDirection(character, Vector2.up * Mathf.Sign(character.TmpVelocity.y), stepVer) || hitObstacle;

                // Stops when a pass moved nothing, when the velocity left is tiny, or after the
                // last pass. Example (0.9,0): passes move 0.4, 0.4 and 0.1, then the remaining
                // velocity is 0 and the loop ends.
                if (!hitObstacle || character.TmpVelocity.sqrMagnitude < 0.000001f || ((--iter) == 0))
                    break;
            } while (true);
        }
    }

	/// <summary>
	/// Reports the jelly controllers under translatedBounds to the collider's owner.
	/// </summary>
	private void SendCollisionWithJellyControllers(ICollider collider, Rect translatedBounds, Vector2 signedDirection, Vector2 oldPosition) {
		collisionWithJellyMessager.Reset(collider, signedDirection, oldPosition);
        realm.JellyManager.VisitJellyControllersWithinRect(translatedBounds, collisionWithJellyMessager);
	}

	/// <summary>
	/// Reports the objects and platforms on the feedback layers under translatedBounds, filtered by
	/// the signed direction.
	/// </summary>
	private void SendCollisionsWithObjects(ICollider collider, Rect translatedBounds, Vector2 signedDirection, Vector2 oldPosition) {
		collisionWithObjectMessager.Reset(collider, signedDirection, oldPosition);
        VisitCollidersWithinRect(translatedBounds, CollisionLayerMask.ObjectCollisionFeedback, collisionWithObjectMessager, signedDirection);
	}

    /// <summary>
    /// Takes the sign of motion along one axis from the velocity, with ExternalVelocity added when
    /// asked, and probes the bounds shifted 0.001 that way. A world hit is reported and jellies are
    /// skipped; objects are always checked. Example: direction up with velocity (3,-2) gives dot
    /// -2, signedDirection (0,-1), and bounds moved down 0.001.
    /// </summary>
    private void SendCollisionsInDirection(ICollider collider, Vector2 direction, Vector2 oldPosition, bool applyExternalVelocity)
    {
        var eps = 0.0001f;
        var dot = Vector2.Dot(direction, applyExternalVelocity ? collider.Velocity + collider.ExternalVelocity : collider.Velocity);
        // An axis with no velocity sends no messages.
        if (Mathf.Abs(dot) < eps)
            return;

		var newDirEps = 0.001f;
        var signedDirection = Mathf.Sign(dot)*direction;
        var newDir = newDirEps * signedDirection;
        var translatedBounds = collider.Bounds.Translate(newDir);

        if (Jellies.CurrentWorld.Collider.Collides(translatedBounds))
        {
            collider.Owner.OnCollide(Jellies.CurrentWorld, signedDirection);
		} else {
            SendCollisionWithJellyControllers(collider, translatedBounds, signedDirection, oldPosition);
        }

		SendCollisionsWithObjects(collider, translatedBounds, signedDirection, oldPosition);
    }

    /// <summary>
    /// Commits TmpPosition to Position for each active character. The position before the move is
    /// passed on, so the messengers test overlap against the pre-move bounds.
    /// </summary>
    private void FinalUpdate(bool sendMessages)
    {
        for (int j = 0; j < Characters.Count; j++) 
        {
            var character = Characters[j];
            if (!character.Active)
                continue;

            var oldPosition = character.Position;
            character.Position = character.TmpPosition;

            // True when the owner reports it is not on a moving platform. Only in that case is
            // external velocity counted in the direction test. The owner must be a
            // JCharacterController.
            bool isOnPlatform = !((JCharacterController)character.Owner).IsOnMovingPlatform();

            if (sendMessages)
            {
                SendCollisionsInDirection(character, Vector2.right, oldPosition, isOnPlatform);
                SendCollisionsInDirection(character, Vector2.up, oldPosition, isOnPlatform);
            }
        }
    }

    /// <summary>
    /// The external pass commits without messages, so the own-velocity pass starts from the pushed
    /// positions. Only that second pass reports collisions.
    /// </summary>
    public void Update()
    {
        NaiveUpdate(true);
        SolveUpdate();
        FinalUpdate(false);

        NaiveUpdate(false);
        SolveUpdate();
        FinalUpdate(true);
    }

    /// <summary>
    /// Finds the first matching collider. A jelly controller found is released, since only the yes
    /// or no answer is returned.
    /// </summary>
    public bool HitTest(Vector2 point, CollisionLayer layerMask)
    {
        if (!IsPositionWithinWorldBounds((Vector3)point))
            return false;
        
        var col = ColliderAtPosition(point, layerMask);
        if (col == null)
            return false;
        
        var jc = col.Owner as JellyController;
        if (jc != null)
        {
			Jellies.ObjectPool.ReleaseJellyController(jc);
        }
        return true;
    }
	
	/// <summary>
	/// True when any collider on the given layers overlaps rect.
	/// </summary>
	public bool HitTest (Rect rect, CollisionLayer layerMask)
	{
		jellyReleaseHitTest.Reset();
		VisitCollidersWithinRect(rect, layerMask, jellyReleaseHitTest, new Vector2());
		return jellyReleaseHitTest.Hit;
	}
	
	/// <summary>
	/// Visits characters, then the object lists in constructor order, then moving platforms, then
	/// jellies. Colliders whose bounds collide with the world collider are skipped. The direction
	/// filters only moving platforms and defaults to the zero vector.
	/// </summary>
	public void VisitCollidersWithinRect (Rect rect, CollisionLayer layerMask, IColliderVisitor visitor, Vector2 direction=new Vector2())
	{
        if ((layerMask & CollisionLayer.Characters) != 0)
        {
            for (int i = 0; i < Characters.Count; i++)
            {
                var col = Characters[i];
                if (col.Bounds.HitTest(rect) && IsBoundsWithinWorldBounds(col.Bounds))
                {
                    visitor.Visit(col);
                }
            }
        }
		for (int j = 0; j < ObjectLists.Length; j++) {
			if ((layerMask & ObjectListsLayers[j]) != 0) {
				for (int i = 0; i < ObjectLists[j].Count; i++) {
					var col = ObjectLists[j][i];
					if ((layerMask & col.Layer) != 0 && col.Bounds.HitTest(rect) && IsBoundsWithinWorldBounds(col.Bounds)) {
		                visitor.Visit(col);
					}
				}
			}
		}
	    for (int i = 0; i < MovingPlatforms.Count; i++) {
			var col = MovingPlatforms[i];
			if ((layerMask & col.Layer) != 0 && col.CollisionDirection.IsValidForDirection(direction) && col.Bounds.HitTest(rect) && IsBoundsWithinWorldBounds(col.Bounds)) {
	            visitor.Visit(col);
			}
		}
        jellyVisitationVisitor.Reset(visitor, layerMask);
        realm.JellyManager.VisitJellyControllersWithinRect(rect, jellyVisitationVisitor);
	}

    /// <summary>
    /// Unlike the rect query, this skips the world-collider test and moving platforms, and checks
    /// only the single jelly at the point. Nothing is visited when the point is outside the world
    /// rect.
    /// </summary>
    public void CollidersAtPosition(Vector2 position, CollisionLayer layerMask, IColliderVisitor visitor)
    {
        if (!IsPositionWithinWorldBounds((Vector3)position))
            return;

        if ((layerMask & CollisionLayer.Characters) != 0)
        {
            for (int i = 0; i < Characters.Count; i++)
            {
                var col = Characters[i];
                if (col.Bounds.HitTest(position))
                {
                    visitor.Visit(col);
                }
            }
        }
		for (int j = 0; j < ObjectLists.Length; j++) {
			if ((layerMask & ObjectListsLayers[j]) != 0) {
				for (int i = 0; i < ObjectLists[j].Count; i++) {
					var col = ObjectLists[j][i];
					if ((layerMask & col.Layer) != 0 && col.Bounds.HitTest(position)) {
		                visitor.Visit(col);
					}
				}
			}
		}

        var jc = realm.JellyManager.JellyControllerAtPosition(position);
        if (jc != null)
        {
            if ((layerMask & jc.Collider.Layer) != 0)
            {
                visitor.Visit(jc.Collider);
            }
            else
            {
				Jellies.ObjectPool.ReleaseJellyController(jc);
            }
        }
    }

    /// <summary>
    /// Tests each owner's grid footprint rather than its collider bounds, and stops at the first
    /// match. Only the object lists are searched, and every owner there must be a JObject.
    /// </summary>
    public bool GridObjectHitTestWithinRect (Rect rect, CollisionLayer layerMask) 
    {
		for (int j = 0; j < ObjectLists.Length; j++) {
			if ((layerMask & ObjectListsLayers[j]) != 0) {
				for (int i = 0; i < ObjectLists[j].Count; i++) {
                    var col = ObjectLists[j][i];
                    var jobject = col.Owner as JObject;
                    if (jobject.GridHitTest(rect))
                    {
						return true;
                    }
				}
			}
		}
	    return false;
    }

	/// <summary>
	/// Treats each platform as a circle whose radius runs from its center to its min corner. Bounds
	/// of 2×1 give a squared radius of 1 + 0.25 = 1.25. It returns the first platform whose circle
	/// strictly contains the point; the result is null if that owner is not a MovingPlatform.
	/// </summary>
	public MovingPlatform SphereMovingPlatformsAtPosition(Vector2 position)
	{
		for (int i = 0; i < MovingPlatforms.Count; i++) {
			var col = MovingPlatforms[i];
			var colRadiusSqr = (col.Bounds.center - col.Bounds.min).sqrMagnitude;
			var dist = (col.Bounds.center - position).sqrMagnitude;
			if (dist < colRadiusSqr)
				return col.Owner as MovingPlatform;
		}
		return null;	
	}
	
    /// <summary>
    /// Visits every JObject whose grid footprint overlaps rect, on the selected object layers.
    /// </summary>
    public void GridObjectsWithinRect(Rect rect, CollisionLayer layerMask, IObjectVisitor objectVisitor)
    {
        for (int j = 0; j < ObjectLists.Length; j++)
        {
            if ((layerMask & ObjectListsLayers[j]) != 0)
            {
                for (int i = 0; i < ObjectLists[j].Count; i++)
                {
                    var col = ObjectLists[j][i];
                    var jobject = col.Owner as JObject;
                    if (jobject.GridHitTest(rect))
                    {
                        objectVisitor.Visit(jobject);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Like the rect grid test, but for a single point.
    /// </summary>
    public bool GridObjectHitTestAtPosition(Vector2 position, CollisionLayer layerMask)
    {
        for (int j = 0; j < ObjectLists.Length; j++)
        {
            if ((layerMask & ObjectListsLayers[j]) != 0)
            {
                for (int i = 0; i < ObjectLists[j].Count; i++)
                {
                    var col = ObjectLists[j][i];
                    var jobject = col.Owner as JObject;
                    if (jobject.GridHitTest(position))
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Visits every JObject whose grid footprint contains the point, on the selected object layers.
    /// </summary>
    public void GridObjectsAtPosition(Vector2 position, CollisionLayer layerMask, IObjectVisitor objectVisitor)
    {
        for (int j = 0; j < ObjectLists.Length; j++)
        {
            if ((layerMask & ObjectListsLayers[j]) != 0)
            {
                for (int i = 0; i < ObjectLists[j].Count; i++)
                {
                    var col = ObjectLists[j][i];
                    var jobject = col.Owner as JObject;
                    if (jobject.GridHitTest(position))
                    {
                        objectVisitor.Visit(jobject);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the first match, in the order characters, object lists, then the jelly at the point.
    /// A returned jelly collider is not released here; a non-matching jelly is.
    /// </summary>
    public ICollider ColliderAtPosition(Vector2 position, CollisionLayer layerMask)
    {
        if (!IsPositionWithinWorldBounds((Vector3)position))
            return null;

        if ((layerMask & CollisionLayer.Characters) != 0)
        {
            for (int i = 0; i < Characters.Count; i++)
            {
                var col = Characters[i];
                if (col.Bounds.HitTest(position))
                {
                    return col;
                }
            }
        }
		for (int j = 0; j < ObjectLists.Length; j++) {
			if ((layerMask & ObjectListsLayers[j]) != 0) {
				for (int i = 0; i < ObjectLists[j].Count; i++) {
					var col = ObjectLists[j][i];
					if ((layerMask & col.Layer) != 0 && col.Bounds.HitTest(position) ) {
		                return col;
					}
				}
			}
		}

        var jc = realm.JellyManager.JellyControllerAtPosition(position);
        if (jc != null)
        {
            if ((layerMask & jc.Collider.Layer) != 0)
            {
                return jc.Collider;
            }
            else
            {
				Jellies.ObjectPool.ReleaseJellyController(jc);
            }
        }

        return null;
    }

    /// <summary>
    /// True when the bounds do not collide with the current world's collider.
    /// </summary>
    public static bool IsBoundsWithinWorldBounds(Rect bounds)
    {
        return !Jellies.CurrentWorld.Collider.Collides(bounds);
    }

    /// <summary>
    /// Rect.Contains on a Vector3 tests only x and y.
    /// </summary>
    public bool IsPositionWithinWorldBounds(Vector3 position)
    {
        return Jellies.CurrentWorld.Bounds.Contains(position);
    }

    // Given Vector3 representing position is adjusted to be ensured inside the current world.
    public Vector3 PositionConstrainedToWorldBounds(Vector3 position)
    {
        Rect worldBounds = Jellies.CurrentWorld.Bounds;

        // Please don't make eps smaller, It was causing 'Sending doesnt hit validator - Assert'.
        var eps = 0.001f;

        // Example: a world spanning x 0 to 10 clamps x into [0.001, 9.999].
        position.x = Mathf.Clamp(position.x, worldBounds.min.x+eps, worldBounds.max.x-eps);
        position.y = Mathf.Clamp(position.y, worldBounds.min.y+eps, worldBounds.max.y-eps);

        return position;
    }


    // Returns Vector3 with X and Y positive or negative displacement of Rect outside the world bounds
    public Vector3 DistanceOutsideWorldBounds(Rect bounds)
    {
        // Example: in a world spanning x 0 to 10, bounds 9.8 to 10.3 give v.x = 0 + 0.3 = 0.3, and
        // bounds -0.5 to 0.5 give v.x = -0.5 + 0 = -0.5. Bounds wider than the world on both sides
        // add both terms.
        var worldBounds = Jellies.CurrentWorld.Bounds;

        var v = Vector3.zero;
        var distMin = bounds.min - worldBounds.min;
        var distMax = bounds.max - worldBounds.max;

        v.x = Mathf.Min(distMin.x,0) + Mathf.Max(distMax.x,0);
        v.y = Mathf.Min(distMin.y,0) + Mathf.Max(distMax.y,0);
        
        return v;
    }
}
