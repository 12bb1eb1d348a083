/*
 * Merges the colliders of several owners into one collider whose box encloses them all. The
 * constructor gathers each owner's collider, measures their combined bounds, moves itself to the
 * bounds' lower corner and stores the bounds relative to that corner. It then parents each child
 * to itself. Layer, mask and position come from a parent when one is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CompoundCollider : ICollider
{
    private List<ICollider> colliders;
    private Vector2 position;
    private ICollider parent;
    private CollisionLayer layer;
    private CollisionLayer layerMask;

    public CompoundCollider (IColliderOwner owner, List<IColliderOwner> colliderOwners)
    {
        // Owner must be set first, because the Position setter below notifies it.
        Owner = owner;

        colliders = new List<ICollider> ();
        foreach (IColliderOwner colliderOwner in colliderOwners) {
            ICollider collider = colliderOwner.Collider;
            colliders.Add (collider);
        }

        // For example, children at (2,3) and (5,3), each 1x1, give bounds (2,3)-(6,4), so Position
        // becomes (2,3) and LocalBounds becomes (0,0)-(4,1).
        Rect bounds = BoundsFromColliders (colliders);
        Position = bounds.min;
        LocalBounds = bounds.Translate (-Position);
            
        // Parenting happens after Position is final, so children are parented to the compound's
        // settled position.
        ParentColliders (colliders);

        CollisionDirection = CollisionDirection.All;
    }

    public CollisionDirection CollisionDirection { get; set; }

    public CollisionLayer Layer {
        get {
            if (Parent != null) {
                return Parent.Layer;
            }
            return layer;
        }
        set {
            layer = value;
        }
    }

    public CollisionLayer LayerMask {
        get {
            if (Parent != null) {
                return Parent.LayerMask;
            }

            return layerMask;   
        }
        set {
            layerMask = value;
        }
    }

    public bool Active { get; set; }

    public IColliderOwner Owner { get; set; }

    public Rect LocalBounds { get; set; }

    public Rect Bounds {
        get {
            return LocalBounds.Translate (Position);
        }
    }

    public Vector2 Velocity { get; set; }

    public Vector2 ExternalVelocity { get; set; }

    public Vector2 TmpVelocity { get; set; }

    public Vector2 TmpPosition { get; set; }

    public Vector2 Position {
        get {
            // While parented, the stored field is not read; the position follows the parent's.
            if (parent != null) {
                return parent.Position + LocalPosition;
            } else {
                return position;
            }
        }
        set {
            position = value;

            Owner.ColliderMovedToPosition (position);
        }
    }

    public Vector2 LocalPosition { get; set; }

    public ICollider Parent {
        get {
            return parent;
        }
        set {
            parent = value;
            // The offset is taken from the raw field, so the world position held before parenting
            // is kept as the local offset.
            LocalPosition = position - parent.Position;
        }
    }

    public float CollisionDisplacement (Rect bounds, Vector2 direction)
    {
        return 0f;
    }

    public bool Collides (Rect bounds)
    {
        return Bounds.HitTest (bounds);
    }

    public bool Collides (Vector2 point)
    {
        return Bounds.HitTest (point);
    }

    public IColliderOwner ColliderOwnerAtLocalPosition (Vector2 localPosition)
    {
        foreach (ICollider collider in colliders) {
            // The point is in compound-local space, matched against each child's box at its local
            // offset; the first match in list order wins, and null means no child contains it.
            if (collider.LocalBounds.Translate (collider.LocalPosition).Contains (localPosition)) {
                return collider.Owner;
            }
        }

        return null;
    }

    private void ParentColliders (List<ICollider> colliders)
    {
        foreach (ICollider collider in colliders) {
            collider.Parent = this;
        }
    }

    private Rect BoundsFromColliders (List<ICollider> colliders)
    {
        // With no colliders this zero Rect is returned, so the compound sits at the origin with
        // empty bounds.
        Rect bounds = new Rect ();
        bool isFirstIteration = true;

        foreach (ICollider collider in colliders) {
            if (isFirstIteration) {
                bounds = collider.LocalBounds.Translate (collider.Position - Position);
                isFirstIteration = false;
            } else {
                bounds = bounds.Encapsulate (collider.LocalBounds.Translate (collider.Position - Position));
            }
        }

        return bounds;
    }

    public void IgnoreCollider (ICollider collider)
    {
    }

    public void StopIgnoreCollider (ICollider collider)
    {
    }

    public bool IsColliderIgnored (ICollider collider)
    {
        return false;
    }
}
