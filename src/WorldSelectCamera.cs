/*
 * Moves the world-select camera onto a target's x and y while keeping its own z, either in a
 * curved jump over a fixed duration or instantly.
 */
using System.Collections;
using UnityEngine;

public class WorldSelectCamera : SingleMasterBehaviour<WorldSelectCamera>
{
    public AnimationCurve MoveCurve;
    public AnimationCurve JumpCurve;

    private float moveDuration = .82f;

    /// <summary>
    /// Returns the move duration so callers can wait for the coroutine to finish.
    /// </summary>
    public float MoveToTarget(Transform targetTransform)
    {
        StartCoroutine(_MoveToTarget(targetTransform, moveDuration));

        return moveDuration;
    }

    private IEnumerator _MoveToTarget(Transform targetTransform, float duration)
    {
        var ownPosition = transform.position;
        var targetPosition = targetTransform.position;
        targetPosition.z = ownPosition.z;

        float t = 0;
        float d = duration;
        while (t < d)
        {
            t += Time.deltaTime;
            // On the last frame t can pass d, so t/d slightly exceeds 1; LerpUnclamped then lets
            // MoveCurve overshoot past the target.
            float percent = MoveCurve.Evaluate(t/d);
            var pos = Vector3.LerpUnclamped(ownPosition, targetPosition, percent);
            pos.z = ownPosition.z;
            // The jump adds twice the JumpCurve value to y, e.g. a curve value of 0.5 lifts the
            // camera by 1.
            pos.y = pos.y + JumpCurve.Evaluate(t/d)*2;
            transform.position = pos;
            yield return null;
        }

        // Snaps exactly onto the target, removing any overshoot or leftover jump offset.
        transform.position = targetPosition;
    }

    public void FastMoveToTarget(Transform targetTransform)
    {
        var targetPosition = targetTransform.position;
        targetPosition.z = transform.position.z;
        transform.position = targetPosition;
    }
}
