/*
 * Decides whether a CollisionDirection flag set allows contact, either for a movement vector or
 * for where incoming bounds sit relative to a collider. The single-flag tests are bitwise masks
 * against the value. Both validity checks return true at once when the value equals All.
 */
using UnityEngine;

public static class CollisionDirectionExtensions {
    /// <summary>
    /// Each nonzero axis of direction must have its matching flag set, so (1, -1) against Right
    /// alone fails at the Down test, while (1, 0) passes. A zero vector passes only when
    /// Undirectional is set.
    /// </summary>
    public static bool IsValidForDirection(this CollisionDirection collisionDirection, Vector2 direction) {
        if (collisionDirection == CollisionDirection.All) {
            return true;
        }

        if (direction.x > 0f && collisionDirection.IsRight() == false) {
            return false;
        }

        if (direction.x < 0f && collisionDirection.IsLeft() == false) {
            return false;
        }

        if (direction.y > 0f && collisionDirection.IsUp() == false) {
            return false;
        }

        if (direction.y < 0f && collisionDirection.IsDown() == false) {
            return false;
        }

        return direction != Vector2.zero || collisionDirection.IsUndirectional();
    }

    public static bool IsUp(this CollisionDirection collisionDirection) {
        return (collisionDirection & CollisionDirection.Up) != 0;
    }

    public static bool IsDown(this CollisionDirection collisionDirection) {
        return (collisionDirection & CollisionDirection.Down) != 0;
    }

    public static bool IsRight(this CollisionDirection collisionDirection) {
        return (collisionDirection & CollisionDirection.Right) != 0;
    }

    public static bool IsLeft(this CollisionDirection collisionDirection) {
        return (collisionDirection & CollisionDirection.Left) != 0;
    }

    public static bool IsUndirectional(this CollisionDirection collisionDirection) {
        return (collisionDirection & CollisionDirection.Undirectional) != 0;
    }

    /// <summary>
    /// Passes when the incoming bounds lie on a permitted side of the collider by more than
    /// epsilon. The default of -1 tolerates up to one unit of overlap: with Down set, an incoming
    /// yMin of 4.5 against a collider yMax of 5 gives -0.5, which passes.
    /// </summary>
    public static bool IsValidBetweenBounds(this ICollider collider, Rect incomingBounds, float epsilon = -1f) {

        if (collider.CollisionDirection == CollisionDirection.All) {
            return true;
        }

        var colliderBounds = collider.Bounds;

        if (collider.CollisionDirection.IsDown() && incomingBounds.yMin - colliderBounds.yMax > epsilon) {
            return true;
        }

        if (collider.CollisionDirection.IsLeft() && incomingBounds.xMin - colliderBounds.xMax > epsilon) {
            return true;
        }

        if (collider.CollisionDirection.IsRight() && colliderBounds.xMin - incomingBounds.xMax > epsilon) {
            return true;
        }

        if (collider.CollisionDirection.IsUp() && colliderBounds.yMin - incomingBounds.yMax > epsilon) {
            return true;
        }

        return false;
    }
}
