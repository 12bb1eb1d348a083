/*
 * Moves a hidden character through a chain of transport jellies as a visible trail, one grid cell
 * at a time. StartTransport hides the character and sets up the state. Tick splits the frame time
 * into capped steps and runs Update for each step. Update advances the trail, turns at corners and
 * bounces at dead ends or the world edge; after one step outside the chain it calls Stop to
 * teleport the character out. The fields transporting, inIntro, inOutro and jellyPos carry this
 * state across steps.
 */
using UnityEngine;

public class JCharacterTransporter : SubComponent {
    public JCharacterTransporter() {
    }

    float speed = 6f;
    JCharacterController characterController;
    GameObject trail;
    bool transporting;
    Vector2 currentDirection;
    Vector2 trailPos;
    Vector2i jellyPos;
    bool inIntro;
    bool inOutro;

    SASource transportingSoundSource;

    public override void Setup() {
        characterController = master as JCharacterController;
        trail = GameObject.Instantiate(Jellies.Particles.TeleportTrail);
        trail.transform.parent = transform;
        trail.SetActive(false);
        transporting = false;
    }

    /// <summary>
    /// Ignored while already transporting. The trail starts one cell behind position, against
    /// direction, at the cell centre: position (3, 5) with direction (1, 0) gives trailPos (2.5,
    /// 5.5). inIntro stops the first cell change from being read as an exit.
    /// </summary>
    public void StartTransport(Vector2 position, Vector2 direction) {
        if (transporting) {
            return;
        }

        characterController.MakeInvisible();

        if (characterController.IsVisible()) {
            Jellies.Audio.PlayEffect(SingleMasterBehaviour<JelliesAudioHubGame>.Instance.EnterTransportJelly, 1f, -1);
        }
        Jellies.Particles.FireEffect(ref Jellies.Particles.TeleportStart, characterController.View.Center);

        currentDirection = direction;
        trail.transform.position = position - direction + new Vector2(0.5f, 0.5f);
        trailPos = position - direction + new Vector2(0.5f, 0.5f);
        jellyPos = new Vector2i(trailPos);
        trail.SetActive(true);
        transporting = true;
        inIntro = true;
        inOutro = false;
    }

    void Bounce() {
        if (characterController.IsVisible()) {
            Jellies.Audio.PlayEffect(SingleMasterBehaviour<JelliesAudioHubGame>.Instance.BounceInTransportJelly, 1f, -1);
        }
        currentDirection = -currentDirection;
    }

    /// <summary>
    /// Checks the neighbour of jellyPos in the given direction. Only a transport jelly there
    /// commits the turn, and the step is then taken along the new direction from the current
    /// trailPos.
    /// </summary>
    bool TryTurnInDirection(Vector2 direction, float deltaTime) {
        Vector2 velocity = direction * speed;
        Vector2 nextPos = trailPos + velocity * deltaTime;
        Vector2i nextJellyPos = new Vector2i(nextPos);
        Vector2 centerOffset = Vector2.one * 0.5f;
        Jelly nextJelly = Jellies.JellyManager.JellyAtPosition(new Vector2(jellyPos.X, jellyPos.Y) + direction + centerOffset);
        if (nextJelly != null && nextJelly.IsTransport()) {
            currentDirection = direction;
            jellyPos = nextJellyPos;
            trailPos = nextPos;
            return true;
        }
        return false;
    }

    bool TryChangeDirection(float deltaTime) {
        Vector2 leftTurn = new Vector2(-currentDirection.y, currentDirection.x);
        Vector2 rightTurn = new Vector2(currentDirection.y, -currentDirection.x);
        // For a direction of (1, 0), the left turn is (0, 1) and the right turn is (0, -1); left
        // is tried first and wins when both are open.
        bool result = TryTurnInDirection(leftTurn, deltaTime) || TryTurnInDirection(rightTurn, deltaTime);
        return result;
    }

    Vector2 CalculateNextPosLerpedToCenter(float deltaTime) {
        Vector2 velocity = currentDirection * speed;
        Vector2 velocityDelta = velocity * deltaTime;
        Vector2 nextPos = trailPos + velocityDelta;

        Vector2 centerOffset = Vector2.one * 0.5f;
        Vector2 oldPos = new Vector2(jellyPos.X, jellyPos.Y) + centerOffset;
        Vector2 oldToNext = nextPos - oldPos;
        // Moves along currentDirection while pulling the sideways offset toward the cell's centre
        // line. With direction (1, 0), jellyPos (2, 5), trailPos (2.5, 5.7), speed 6 and a 0.1
        // step, nextPos is (3.1, 5.7) and its projection is (3.1, 5.5); a blend factor of 0.5
        // gives (3.1, 5.6). The factor is Time.deltaTime times 10, not the step delta.
        return Vector2.Lerp(nextPos, oldPos + Vector2.Dot(oldToNext, currentDirection) * currentDirection, Time.deltaTime * 10f);
    }

    void Update(float deltaTime) {
        if (!transporting) {
            return;
        }

        Vector2 nextPos = CalculateNextPosLerpedToCenter(deltaTime);

        var nextJellyPos = new Vector2i(nextPos);
        if (jellyPos != nextJellyPos) {
            if (inOutro) {
                Stop();
                return;
            }
            if (Jellies.CollisionSystem.IsPositionWithinWorldBounds(nextPos) == false) {
                if (TryChangeDirection(deltaTime) == false) {
                    Bounce();
                }
            }
            else {
                Vector2 centerOffset = Vector2.one * 0.5f;
                Jelly jellyAtNextPos = Jellies.JellyManager.JellyAtPosition(new Vector2(nextJellyPos.X, nextJellyPos.Y) + centerOffset);
                Jelly jellyAtThisPos = Jellies.JellyManager.JellyAtPosition(new Vector2(jellyPos.X, jellyPos.Y) + centerOffset);
                // Exits when either cell lacks a jelly or is passthrough, the intro has ended, and
                // the next position is not blocked on the character mask. A blocked exit falls to
                // the else branch and bounces unless a turn is open.
                if ((jellyAtNextPos == null
                    || jellyAtThisPos == null
                    || jellyAtNextPos.IsPassthrough()
                    || jellyAtThisPos.IsPassthrough())
                    && inIntro == false
                    && Jellies.CollisionSystem.HitTest(nextPos, CollisionLayerMask.CharacterLayerMask) == false) {

                    if (TryChangeDirection(deltaTime) == false) {
                        // jellyPos stays at the old cell, so the next step that is still outside
                        // that cell calls Stop.
                        inOutro = true;
                        trailPos = nextPos;
                    }
                }
                else {
                    inIntro = false;
                    if (jellyAtNextPos != null && jellyAtNextPos.IsTransport()) {
                        jellyPos = nextJellyPos;
                        trailPos = nextPos;
                    }
                    else if (TryChangeDirection(deltaTime) == false) {
                        Bounce();
                    }
                }
            }
        }
        else {
            trailPos = nextPos;
        }

        trail.transform.position = trailPos;

        var pos = characterController.transform.position;
        pos.x = trailPos.x;
        pos.y = trailPos.y;
        characterController.SetPosition(pos);
    }

    public override void Tick() {
        float deltaTime = Time.deltaTime;
        float maxDeltaTime = 0.1f; // update will never delta motion by longer that this time.
        float maxIterations = 6f;
        int iterations = 0;
        // Splits the frame into at most six steps of up to 0.1 seconds each. For example, 0.25
        // seconds runs as 0.1, 0.1 and 0.05, and any time beyond 0.6 seconds is dropped.
        while (deltaTime > 0f && iterations++ < maxIterations) {
            float deltaIteration = Mathf.Min(deltaTime, maxDeltaTime);
            deltaTime -= deltaIteration;
            Update(deltaIteration);
        }

        if (transporting && characterController.IsVisible()) {
            transportingSoundSource = Jellies.Audio.PlayLoop(SingleMasterBehaviour<JelliesAudioHubGame>.Instance.MoveInTransportJelly, transportingSoundSource);
        }
    }

    /// <summary>
    /// Passes the final trail position and direction to TeleportTo, which places the character back
    /// in the world.
    /// </summary>
    void Stop() {
        transporting = false;
        trail.SetActive(false);
        characterController.TeleportTo(trailPos, currentDirection);
        if (characterController.IsVisible()) {
            Jellies.Audio.PlayEffect(SingleMasterBehaviour<JelliesAudioHubGame>.Instance.ExitTransportJelly, 1f, -1);
        }
    }
}
