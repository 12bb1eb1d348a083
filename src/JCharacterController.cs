/*
 * Drives one playable character each frame: it turns drag and tap input into a queued
 * CharacterAction, runs a CharacterState machine from collision probes, integrates velocity on its
 * collision-system collider, and triggers animations, particles and sounds. Tick sets the order:
 * clear embedded jellies, probe collisions and pick a transition, apply punches and sticky
 * effects, integrate velocity in sub-steps, update animation, play sounds, refresh the contextual
 * action, record this frame's values and clear per-frame flags. OnCollide and
 * ProcessCollisionWithJellyBehaviour set per-frame flags (the Foot contact, teleport target,
 * sticky, bounce, conveyor, magic, dance) that Tick reads and ResetStates clears. Position is
 * mirrored between the collider, the transform and the persisted JCharacter data.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The class is the owner of its own PrimitiveCollider (Setup passes this), so the collision system
/// can report contacts through OnCollide and position changes through SetPosition and
/// ColliderMovedToPosition, and CheckForTouchingClimbingCharacter can cast a visited collider's
/// Owner back to this type.
/// </summary>
public class JCharacterController : MasterBehaviour, IColliderOwner 
{
    /// <summary>
    /// Tiny shift used by UpwardsOffset and ForwardOffset so bounds probes reach just past the
    /// character's own edges into a neighbouring cell; StartSwimJump also subtracts it so the swim
    /// thrust starts in the same frame.
    /// </summary>
    const float UPDATE_LOOP_COLLIDER_OFFSET = 0.001f;
    const float BOUNCE_SOUND_REPLAY_DELAY = 0.15f;
    /// <summary>
    /// Sentinel timestamp for "never": with Time.time at zero or above, Time.time - (-50) is at
    /// least 50 s, so every 0.1 s validity window that compares against it fails.
    /// </summary>
    const float A_LONG_TIME_AGO = -50.0f;
    /// <summary>
    /// Window in seconds in which a jump, mini-jump or swim request still counts (plus one frame's
    /// deltaTime). The same 0.1 value is also used as a plain factor in GetZ and for in-air
    /// acceleration in MovementAcceleration.
    /// </summary>
    const float JUMP_VALID_DURATION = 0.1f;
    const float JUMP_DURATION = 0.08f;
    /// <summary>
    /// A jump may still start this many frames after the last grounded frame; the same count bounds
    /// the moving-platform Y alignment after the character becomes active.
    /// </summary>
    const int JUMP_GRACE_FRAMES = 3;
    const float MINIMUM_TIME_BETWEEN_WATER_JUMPS = 0.4f;
    /// <summary>
    /// Nominal swing-up length; IsStillSwingingUp divides it by the animation speed captured on
    /// entry, so at speed 0.5 (in water) the swing lasts 3.4 s.
    /// </summary>
    const float SWINGING_UP_DURATION = 1.7f;
    const float PUNCH_DURATION = 0.65f;
    /// <summary>
    /// Punch timeline measured from punchingStarted: the cell ahead at foot height is cleared from
    /// 0.2 s to 0.4 s, the cell ahead at head height from 0.4 s until the punch ends at 0.65 s.
    /// </summary>
    const float PUNCH_FIRST_JELLY_TIME = 0.2f;
    const float PUNCH_SECOND_JELLY_TIME = 0.4f;
    const float FLYING_JUMP_UP_DURATION = 0.35f;
    const float FLYING_DURATION = 0.55f;
    const float MOVING_PLATFORM_TIMEOUT = 0.2f;
    const float BOUNCE_DISABLE_AIR_CONTROL_DURATION = 0.28f;
    const float CLIMB_DISABLE_AIR_CONTROL_DURATION = 0.14f;
    const float DISABLE_EXTERNAL_FORCES_DURATION = 0.63f;
    /// <summary>
    /// Counted in frames, not seconds: HasExitedTeleportUpwards stays true for 3 frames after
    /// exitTeleportUpFrame is stamped.
    /// </summary>
    const int EXIT_TELEPORT_UP_DURATION = 3;

    public JCharacterBlueprint Blueprint;
    public ICollider Collider { get; set; }

    private CharacterState state;
    private CharacterState previousState;
    /// <summary>
    /// Persisted character record; position, facing, realm and moving-platform attachment are
    /// written here so they survive save and reload through the Data setter.
    /// </summary>
    private JCharacter data = new JCharacter();
    private JCharacterTransporter transporter;

    public Collider2D fullCollider;
    public Collider2D headCollider;
    public Collider2D crouchingCollider;
    /// <summary>
    /// Whichever Unity collider UpdateCrouching last enabled; the touch hit test and the pan
    /// gesture origin use its bounds, not the collision-system bounds.
    /// </summary>
    private Collider2D colli;
    private Realm collisionRealm;
    private CollisionState collisionState;
    private bool usesCrouchingCollider;
    /// <summary>
    /// Local-space rectangles built once in SetupColliders; probes translate them by the current
    /// position before each hit test.
    /// </summary>
    private Rect crouchingBounds;
    private Rect headBounds;
    private Rect fullBounds;

    public CharacterAnimationPlayer AnimationPlayer;
    public JCharacterView View;
    private CharacterActionType availableContextualActionType;

    public SAEffect footstepSound;
    public SAEffect danceFootstepSound;
    public SAEffect jumpSound;
    public SAEffect jumpWaterSound;
    public SAEffect landingSound;
    public SAEffect tappedSound;
    public SAEffect greetingSound;
    public SAEffect gruntSound;
    public SAEffect surprisedSound;
    public SAEffect crawlSound;
    public SAEffect climbingGrabSound;
    public SAEffect climbingStartSound;
    public SAEffect climbingEndJumpSound;
    public SAEffect climbObjectFootSound;
    public SAEffect climbObjectHandSound;
    public SAEffect punchSound;
    public SAEffect armFlapSound;
    public SAEffect openMouthSound;
    /// <summary>
    /// Static, so one conveyor loop source per direction is shared by every character instance.
    /// </summary>
    static SASource conveyorLeftSoundSource;
    static SASource conveyorRightSoundSource;
    SASource isInWaterSoundSource;

    bool climbToJumpHappenedThisFrame;
    bool climbStartedThisFrame;
    private bool climbToJumpUp;

    /// <summary>
    /// Play ids of the last voice, bounce and tap effects; -1 means nothing is tracked, which
    /// PlayEffectWithoutOverlap and PlayEffectWithReplayDelay treat as "nothing to stop".
    /// </summary>
    int voiceEffectPlayId = -1;
    int bounceEffectPlayId = -1;
    int tappedEffectPlayId = -1;

    // Pan gesture (player clicks and drags elsewhere while staying on the character, then releases on an object or somewhere else)
    TouchReceiver touchReceiver;
    PanTapGesture panTap;

    GameCamera gameCamera;
    bool jumpPanAlreadyActivated;
    bool panStarted;

    // Jumping
    float lastJumpTime = A_LONG_TIME_AGO;
    /// <summary>
    /// Seconds of jump thrust left; Jump subtracts each sub-step's deltaTime and stops pushing once
    /// it reaches zero or below.
    /// </summary>
    float jumpRemaining;
    bool jumpInWaterSoundOn;

    bool jumpStarted;
    bool jumpingUp;
    /// <summary>
    /// Time the upward phase began; ShouldStartFlying requires more than 0.35 s since this moment.
    /// </summary>
    float jumpingUpStarted;
    float jumpStartedTime = A_LONG_TIME_AGO;
    const float minimumTimeBetweenWaterJumps = MINIMUM_TIME_BETWEEN_WATER_JUMPS;

    /// <summary>
    /// Starts at -0.4 so the 0.4 s swim cooldown in GetContextualActionType has just elapsed at
    /// time zero.
    /// </summary>
    float lastPerformedSwimTime = -minimumTimeBetweenWaterJumps;
    /// <summary>
    /// Places the last grounded frame JUMP_GRACE_FRAMES before frame 0, so the grace window does
    /// not reach past the first frame.
    /// </summary>
    int lastGroundedFrame = -JUMP_GRACE_FRAMES;

    bool isMiniJump;
    float lastMiniJumpTime = A_LONG_TIME_AGO;
    /// <summary>
    /// Thrust per second of jump for step-up jumps; Jump multiplies it by the consumed part of
    /// JUMP_DURATION, so a full 0.08 s mini-jump adds about (3.36 × facing, 11.76) to the velocity.
    /// </summary>
    Vector2 miniJumpForce = new Vector2(42f, 147f);

    private float landingStarted = 0;
    bool reachedWallTop;
    bool isClimbingDown;

    private bool swingingUpSecondPhase;
    private float swingingUpStarted = 0;

    private float punchingStarted = 0;

    private float flyingStarted = 0;

    HorizontalDirection currentHorizontalDirection = HorizontalDirection.Right;

    /// <summary>
    /// Target exit direction and cell of the pending teleport, filled by HitTest or by a Transport
    /// contact and consumed when the Teleporting state starts the transport.
    /// </summary>
    Vector2 teleportDirection;
    Vector2 teleportPosition;
    /// <summary>
    /// Refreshed on each moving-platform contact; ResetStates detaches when more than 0.2 s has
    /// passed without one.
    /// </summary>
    private float lastOnMovingPlatform = 0;
    MovingPlatform movingPlatform;
    bool shouldTeleport;

    bool shouldGreet;
    bool shouldPlaySelect;
    bool shouldPlayFootstepSound;
    bool shouldPlayClimbingHandGrabSound;
    bool shouldPlayClimbObjectFootSound;
    bool shouldPlayClimbObjectHandSound;
    bool shouldPlayArmFlapSound;
    bool shouldPlayGreetingSound;
    bool shouldPlayOpenMouthSound;
    int jellyWasRemovedNearby;

	/// <summary>
	/// Frame in which Active was last set to true; used to skip platform forces on that frame and
	/// to align the character with the platform for the next few frames.
	/// </summary>
	int becameActiveFrame = -1;

	/// <summary>
	/// When set, ShouldStartFlying refuses to start flight; set for climb-top jumps, swim jumps and
	/// whenever the character is in water.
	/// </summary>
	bool skipFlight;

	/// <summary>
	/// True while the current animation clip reports skip-walk; it switches movement speeds and
	/// feeds a unit velocity to the animation player.
	/// </summary>
	bool isSkipWalkLanded;

	CharacterAction pendingAction;
    CharacterAction lastAction = new CharacterAction();
    int lastBounceFrame;

    bool isHidden;
    bool isActive;

	/// <summary>
	/// Recomputed every frame in UpdateCommonState (1, or 0.5 in water) before UpdateStates negates
	/// or replaces it, so the negation for climbing down never accumulates across frames.
	/// </summary>
	float baseAnimationSpeed = 1f;	
	float swingingUpAnimationSpeed = 1f;

    /// <summary>
    /// Air control is off while Time.time - disableAirControlTime is below
    /// disableAirControlDuration; the initial values make that false at start.
    /// </summary>
    float disableAirControlDuration;
    float disableAirControlTime = -BOUNCE_DISABLE_AIR_CONTROL_DURATION;

    bool touchingDance;
    bool isDancing;

    bool wantsDanceMusic;
    float danceStartedTime;

    /// <summary>
    /// Reset in UpdateCommonState (1, or 0.2 in water) and multiplied by 0.1 while Flying; it
    /// scales both gravity and the speed cap of 40 in ApplyVelocityChanges.
    /// </summary>
    float gravityMultiplier = 1;
    bool isInWater;
    bool wasInWater;
    
    bool isStuck;
    bool wasStuck;
    bool wasTeleported;
    bool switchStateWithoutAnimation;
    /// <summary>
    /// Sum of conveyor contacts for this frame; components can exceed ±1 with several contacts and
    /// are clamped when turned into external velocity. ResetStates zeroes it.
    /// </summary>
    Vector2i conveyorVector;
    bool touchingMagic;
    bool wasTouchingMagic;
    Vector2 magicJellyPosition;
    bool didBounce;
    BounceType bounceType;
    JObject bounceObject;

    bool steppedOnGrass;

    bool isOverClimbable = false;
    float xCenterClimbableObject = 0;

    /// <summary>
    /// Both timers start far enough in the past that external forces are enabled and
    /// HasExitedTeleportUpwards is false from the first frame.
    /// </summary>
    float disableExternalForcesTime = -DISABLE_EXTERNAL_FORCES_DURATION;
    int exitTeleportUpFrame = -EXIT_TELEPORT_UP_DURATION;

    /// <summary>
    /// A collider ignored by the character's collider until LiftIgnoreTime; UpdateIgnoredColliders
    /// lifts it.
    /// </summary>
    public struct TimedColliderIgnore
    {
        public ICollider Collider;
        public float LiftIgnoreTime;
    }

    /// <summary>
    /// Duplicate entries for the same collider are allowed; each is lifted separately when its own
    /// time passes.
    /// </summary>
    List<TimedColliderIgnore> timedColliderIgnores = new List<TimedColliderIgnore>();

    /// <summary>
    /// Reusable collision visitors; each query calls Reset on its visitor first, so no result
    /// carries over between queries.
    /// </summary>
    JellyBehaviourCollector jellyBehaviourCollector = new JellyBehaviourCollector();
    JellyControllerCollector jellyControllerCollector = new JellyControllerCollector();
    CharacterCollisionStateChecker collisionStateChecker = new CharacterCollisionStateChecker();
    CollectStateFromJellyCollisions collectStateFromJellyCollisions = new CollectStateFromJellyCollisions();
    CollectStateFromObjectCollisions collectStateFromObjectCollisions = new CollectStateFromObjectCollisions();
    MovingPlatformCollector movingPlatformCollector = new MovingPlatformCollector();

    public JCharacter Data
    {
        get
        {
            return data;
        }

        set
        {
            // Assigning null stores null and skips the sync; the character then has no data record
            // for later reads.
            data = value;
            if (data == null) return;
            transform.position = Vec3.New(data.Position, GetZ());
            currentHorizontalDirection = (HorizontalDirection) data.HorizontalDirection;
            // Back facing is only meaningful on a climbable object, so loading it puts the state
            // straight into ClimbingObject without going through TransitionToState's entry steps.
            if (currentHorizontalDirection == HorizontalDirection.Back)
            {
                state = CharacterState.ClimbingObject;
            }
            UpdateHorizontalDirection();
            // Collider is null before Setup, so data assigned earlier only moves the transform;
            // Setup later builds the collider at the transform position.
            if (Collider != null)
            {
                Collider.Position = data.Position;
            }
        }
    }

    public bool IsOnMovingPlatform()
    {
        return data.MovingPlatformState.IsOnMovingPlatform;
    }

    private void SetIsOnMovingPlatform(bool val)
    {
        data.MovingPlatformState.IsOnMovingPlatform = val;
    }

    private Vector2i GetMovingObjectPosition()
    {
        return data.MovingPlatformState.MovingObjectPosition;
    }

    private void SetMovingObjectPosition(Vector2i pos)
    {
        data.MovingPlatformState.MovingObjectPosition = pos;
    }

    /// <summary>
    /// Depth per sorting slot: 0.4 + Sort × 0.1, for example Sort 2 gives z = 0.6.
    /// </summary>
    public float GetZ()
    {
        return 0.4f + Blueprint.Sort * JUMP_VALID_DURATION;
    }

    /// <summary>
    /// Initialises the animation player, view and transporter sub-components before Setup uses
    /// them.
    /// </summary>
    public override void Init()
    {
        this.InitSubComponent(ref AnimationPlayer);
        this.InitSubComponent(ref View);
        this.InitSubComponent(ref transporter);
    }

    public override void Setup()
    {
        gameCamera = SingleMasterBehaviour<GameCamera>.Instance;

        // Claims a touch unless input is in pan-only mode, and only when the touched world point,
        // placed at this character's z, lies inside the active Unity collider's bounds.
        touchReceiver = new TouchReceiver(TouchPriority.CHARACTERS, (touch => Jellies.InputManager.Mode != WorldInputMode.OnlyPan && colli.bounds.Contains(Vec3.New(gameCamera.ScreenToWorld(touch.Position), transform.position.z))), true);
        panTap = new PanTapGesture(touchReceiver, 0.4f, (touch => gameCamera.ScreenToWorld(touch.Position)), (() => colli.bounds.center));

        // Must run before the PrimitiveCollider is created, because the collider is built from
        // fullBounds.
        SetupColliders();
        Collider = new PrimitiveCollider(this, transform.position, fullBounds, CollisionLayer.Characters, CollisionLayerMask.CharacterCollisionUpdateLayerMask, CollisionDirection.All);
        Jellies.CollisionSystem.AddCharacterCollider(Collider);

        // Each new clip recomputes isSkipWalkLanded, so the skip-walk speed applies only while
        // such a clip plays.
        AnimationPlayer.StartedPlayingNewClip = () => SetSkipWalkLanded(AnimationPlayer.IsSkipWalk());
        collisionRealm = Jellies.CurrentWorld.CurrentRealm;
    }

    /// <summary>
    /// True only when the caller passes true and the animation player currently reports a skip-walk
    /// clip.
    /// </summary>
    public void SetSkipWalkLanded(bool stoppedByAnimation)
    {
        isSkipWalkLanded = stoppedByAnimation && AnimationPlayer.IsSkipWalk();
    }

    public void PlayStickySplash()
    {
        Jellies.Particles.FireEffect(ref Jellies.Particles.StuckSplat, Collider.Position);
    }

    public void PlaySwimStrokeBubbles()
    {
        if (isInWater)
        {
            var ps = Jellies.Particles.FireEffect(ref Jellies.Particles.SwimStrokeBubbles, View.ChestTransform.position);
            ps.transform.parent = View.ChestTransform;
        }
    }

    /// <summary>
    /// Forces the Foot flag so the first frame is treated as grounded, syncs the Unity colliders
    /// with the loaded state, and replaces a loaded Back facing with Right.
    /// </summary>
    public override void LateSetup()
    {
        collisionState = collisionState.SetFlag(CollisionState.Foot, true);

        UpdateCrouching(state == CharacterState.Crouching);
        currentHorizontalDirection = (HorizontalDirection)Data.HorizontalDirection;
        
        if (currentHorizontalDirection == HorizontalDirection.Back)
        {
            currentHorizontalDirection = HorizontalDirection.Right;    
        }

        UpdateHorizontalDirection();
    }

    void EmergencyBreakJellies()
    {
        // Shrinks the crouch bounds by 0.1 with Expand so jellies merely touching the edges are
        // kept, then removes every jelly overlapping what remains.
        var cBounds = crouchingBounds.Expand(-0.1f).Translate(Collider.Position);
        jellyControllerCollector.Reset();
        collisionRealm.CollisionSystem.VisitCollidersWithinRect(cBounds, CollisionLayer.Jellies, jellyControllerCollector);
        for (int i = 0; i < jellyControllerCollector.Count; ++i)
        {
            collisionRealm.JellyManager.RemoveJellyAtPosition(jellyControllerCollector[i].Position);
        }
        // Returns the collected controllers to the collector once removal is done; later queries
        // start from Reset.
        jellyControllerCollector.ReleaseJellyControllers();
    }

    public bool IsBeingDragged()
    {
        return panTap.PullIsPanning();
    }

    void UpdateDragControls()
    {
        // A press in character-control mode only selects the character; pan movement is handled
        // from a later frame when the gesture reports panning.
        if (panTap.PullPressed() && Jellies.InputManager.Mode == WorldInputMode.CharacterControl)
        {
            Jellies.GuiManager.OnCharacterSelected(this);
        }
        else if (IsBeingDragged())
        {
            // Drag offset from the character's pivot in world units; the thresholds below are
            // compared against it.
            var panPosition = panTap.PullPanPositions() - Vec2.New(transform.position);

            MakeCameraFollowThis();

            const float dragTreshold = 2f;
            // Sideways drag needs 2 units when ClimbUp is available, otherwise 0.3, so small
            // sideways wobble does not override a climb gesture.
            float panXTreshold = AvailableContextualActionType == CharacterActionType.ClimbUp ? dragTreshold : 0.3f;
            const float panYTopTreshold = 2f;
            const float panYTreshold = 1f;
            // On a wall, dragging up or past the wall side requests the facing-direction move,
            // which MoveHorizontalDirection turns into climbing up; dragging down requests the
            // opposite move, which climbs down. Example: facing Right, offset (0.1, -1.5) sends
            // MoveLeft.
            if (state == CharacterState.ClimbingWall)
            {
                bool horizontalPan =
                    (currentHorizontalDirection == HorizontalDirection.Left && panPosition.x < -panXTreshold) ||
                    (currentHorizontalDirection == HorizontalDirection.Right && panPosition.x > panXTreshold) ||
                    (panPosition.y > panYTreshold);
                bool verticalPan = panPosition.y < -panYTreshold;
                if (verticalPan)
                {
                    PerformAction(new CharacterAction(currentHorizontalDirection == HorizontalDirection.Left ? CharacterActionType.MoveRight : CharacterActionType.MoveLeft, panTap.TouchTime()));
                }
                else if (horizontalPan)
                {
                    PerformAction(new CharacterAction(currentHorizontalDirection == HorizontalDirection.Left ? CharacterActionType.MoveLeft : CharacterActionType.MoveRight, panTap.TouchTime()));
                }
            }
            else if (panPosition.y > -panYTreshold)
            {
                // Off the wall, sideways moves are sent only while the drag is not more than 1
                // unit below the pivot.
                if (panPosition.x < -panXTreshold)
                {
                    PerformAction(new CharacterAction(CharacterActionType.MoveLeft, panTap.TouchTime()));
                }
                else if (panPosition.x > panXTreshold)
                {
                    PerformAction(new CharacterAction(CharacterActionType.MoveRight, panTap.TouchTime()));
                }
            }

            // Drop is sent when dragging more than 1 unit down from a ceiling, or more than 2
            // units away from the wall the character faces.
            if (AvailableContextualActionType == CharacterActionType.Drop)
			{
                bool verticalPan = state == CharacterState.ClimbingCeiling && panPosition.y < -panYTreshold;
                bool horizontalPan = state == CharacterState.ClimbingWall &&
                    ((currentHorizontalDirection == HorizontalDirection.Left && panPosition.x > dragTreshold) ||
                    (currentHorizontalDirection == HorizontalDirection.Right && panPosition.x < -dragTreshold));
                if (verticalPan || horizontalPan)
                {
                    PerformAction(new CharacterAction(CharacterActionType.Drop, panTap.TouchTime()));
                }
            }
            else if (AvailableContextualActionType == CharacterActionType.ClimbUp)
            {
                // For a ClimbUp context, dragging above 2 units climbs up and below -1 climbs
                // down; between the two nothing is sent.
                if (panPosition.y > panYTopTreshold)
                {
                    PerformAction(new CharacterAction(CharacterActionType.ClimbUp, panTap.TouchTime()));
                }
                else if (panPosition.y < -panYTreshold)
                {
                    PerformAction(new CharacterAction(CharacterActionType.ClimbDown, panTap.TouchTime()));
                }
            }
            else if (AvailableContextualActionType == CharacterActionType.Swim)
            {
                if (panPosition.y > panYTopTreshold)
                {
                    PerformAction(new CharacterAction(CharacterActionType.Swim, panTap.TouchTime()));
                }
            }
            else if (state != CharacterState.ClimbingWall)
            {
                // The first frame of every pan sets jumpPanAlreadyActivated, so picking a
                // character up does not jump it; only the re-arm rule below allows a drag jump
                // afterwards.
                if (!panStarted)
                {
                    panStarted = true;
                    // Prevent a jump when picking up characters
                    jumpPanAlreadyActivated = true;
                }

                // jump at treshold
                if (panPosition.y > panYTopTreshold && !jumpPanAlreadyActivated && state == CharacterState.Normal)
                {
                    // jump
                    PerformAction(new CharacterAction(CharacterActionType.Jump, panTap.TouchTime()));
                    // up pan, no jump until released
                    jumpPanAlreadyActivated = true;
                }

                // Re-arms the drag jump once the character is below the camera centre, the drag is
                // under 2 units high and the character is in Normal; a later drag above 2 units
                // then jumps once.
                if (transform.position.y - gameCamera.transform.position.y < 0 &&  panPosition.y < panYTopTreshold && state == CharacterState.Normal)
                {
                    // allow jump after letting go of the screen bottom edge and falling down
                    jumpPanAlreadyActivated = false;
                }
            }
        }
        else
        {
            // Releasing ends the pan, so the next drag runs the first-pan logic again.
            panStarted = false;
        }
    }

    // Each frame, evaluate the correct state of the character and update accordingly
    public override void Tick()
    {
        // Hidden or inactive characters skip simulation entirely but still play queued sounds and
        // refresh the contextual action. Order matters: RecordPreviousStates runs after PlaySounds
        // so landing and fall-start checks compare against the previous frame, and ResetStates
        // clears collision flags before new contacts arrive.
        if (!isHidden && isActive)
        {
            EmergencyBreakJellies();
            UpdateStates();
            UpdateWorldInteractions();
            UpdateVelocity();
            UpdateAnimations();
        }
        PlaySounds();
        // Computed before ResetStates so it still sees this frame's wasTeleported and contacts.
        availableContextualActionType = GetContextualActionType();
        if (!isHidden && isActive)
        {
            RecordPreviousStates();
            ResetStates();
            if (panTap.PullTapReleased())
            {
                Jellies.GuiManager.OnCharacterSelected(this);
            }
        }
        // Runs after ResetStates cleared pendingAction, so an action queued here is the one
        // UpdateVelocity consumes on the next Tick.
        UpdateDragControls();
    }

    #region TRANSITIONS

    /// <summary>
    /// Entry steps for the new state run while state still holds the old one (several branches test
    /// it), then state is assigned, then exit steps for the old state run. Because exits run last,
    /// leaving Jumping calls StopJump after the new state's entry work.
    /// </summary>
    void TransitionToState(CharacterState newState)
    {
        if (newState == state) return;

        switch (newState)
        {
            case CharacterState.Normal:
                // A landing from Falling onto a jelly half a unit below the pivot adds an eye
                // there that follows this character.
                if (state == CharacterState.Falling)
                {
                    var landedPos = Collider.Position - Vector2.up * 0.5f;
                    Jelly landedJelly = Jellies.JellyManager.JellyAtPosition(landedPos);
                    if (landedJelly != null)
                    {
                        Jellies.JellyManager.AddEyeAtPositionFollowingCharacter(landedPos, Jellies.CharacterManager.GetCharacterId(this));
                    }
                }
                break;
            // Downward or upward speed is cleared so every jump begins from zero vertical
            // velocity; jumpStarted makes ApplyVelocityChanges suspend gravity until the first
            // thrust in Jump.
            case CharacterState.Jumping:
                jumpingUp = false;
                jumpStarted = true;
                var vel = Collider.Velocity;
                vel.y = 0;
                Collider.Velocity = vel;
                if (state == CharacterState.ClimbingObject)
                {
                    // From a climbable object, backdating by JumpDelay makes Jump's elapsed -
                    // JumpDelay equal Time.time - lastJumpTime, which is zero when lastJumpTime
                    // was just set, so thrust starts immediately and flight is suppressed.
                    jumpStartedTime = lastJumpTime - Blueprint.JumpDelay;
                    skipFlight = true;
                    // A climb off the top of a climbable uses a thrust time scaled by
                    // JumpFromClimbableTopMultiplier; other climb jumps use the plain 0.08 s.
                    jumpRemaining = climbToJumpUp ? JUMP_DURATION * Blueprint.JumpFromClimbableTopMultiplier : JUMP_DURATION;
                    isMiniJump = false;
                    climbToJumpUp = false;
                }
                else if (!ShouldStartSwimJump())
                {
                    // A normal jump waits JumpDelay seconds before thrust. When a swim jump is due
                    // instead, these fields are left alone and UpdateStates calls StartSwimJump
                    // after the transition.
                    jumpStartedTime = Time.time;
                    skipFlight = false;
                    jumpRemaining = JUMP_DURATION;
                    // Mini-jump when the last step-up detection is more recent than the last jump
                    // request.
                    isMiniJump = lastMiniJumpTime > lastJumpTime;
                }
                break;
            // Flight starts level: vertical speed is zeroed and flyingStarted begins the 0.55 s
            // flight window.
            case CharacterState.Flying:
                Collider.Velocity = new Vector2(Collider.Velocity.x, 0);
                flyingStarted = Time.time;
                break;
            case CharacterState.Punching:
                punchingStarted = Time.time;
                break;
            // Grabbing a climbable stops motion, drops conveyor push and clears any jump request
            // so the character does not immediately jump off.
            case CharacterState.ClimbingObject:
                Collider.Velocity = Vector2.zero;
                conveyorVector = Vector2i.zero;
                StopJump();
                break;
            case CharacterState.ClimbingWall:
            case CharacterState.ClimbingCeiling:
                Collider.Velocity = Vector2.zero;
                conveyorVector = Vector2i.zero;
                break;
			// The swing starts with the current animation speed, which later scales
			// IsStillSwingingUp's duration.
			case CharacterState.SwingingUp:
				swingingUpAnimationSpeed = baseAnimationSpeed;
                swingingUpSecondPhase = false;
                swingingUpStarted = Time.time;
                Collider.Velocity = Vector2.zero;
                // When the main clip starts, the second phase begins and the collider jumps by
                // SwingUpOffset onto the ledge; the callback removes itself, and leaving
                // SwingingUp also clears it, so it fires at most once per swing.
                AnimationPlayer.StartedPlayingMain = () =>
                {
                    if (state == CharacterState.SwingingUp)
                    {
                        swingingUpSecondPhase = true;
                        Collider.Position += SwingUpOffset();
                        if (SingleMasterBehaviour<GameCamera>.Instance.GetFollowedObject() == this)
                        {
                            SingleMasterBehaviour<GameCamera>.Instance.StartFollowAnimation();
                        }
                    }
                    AnimationPlayer.StartedPlayingMain = null;
                };
                break;
            case CharacterState.Teleporting:
                if (SingleMasterBehaviour<GameCamera>.Instance.GetFollowedObject() == this)
                {
                    SingleMasterBehaviour<GameCamera>.Instance.StartFollowAnimation();
                }
                // The transporter moves the character toward the recorded cell and direction;
                // wasTeleported is cleared so the Teleporting state waits for TeleportToCR to set
                // it again.
                transporter.StartTransport(teleportPosition, teleportDirection);
                wasTeleported = false;
                // The smaller crouch bounds are used while in transit.
                UsesCrouchingCollider = true;
                break;
            case CharacterState.Crouching:
                UpdateCrouching(true);
                break;
            case CharacterState.Falling:
                // Letting go of a wall turns off air steering for 0.14 s; every entry into Falling
                // also blocks the drag jump until it is re-armed.
                if (state == CharacterState.ClimbingWall)
                {
                    disableAirControlTime = Time.time;
                    disableAirControlDuration = CLIMB_DISABLE_AIR_CONTROL_DURATION;
                }
                jumpPanAlreadyActivated = true;
                break;
        }

        var prevState = state;

        state = newState;

        switch (prevState)
        {
            case CharacterState.SwingingUp:
                AnimationPlayer.StartedPlayingMain = null;
                break;
            case CharacterState.Crouching:
                UpdateCrouching(false);
                break;
            case CharacterState.Teleporting:
                // After a teleport, conveyor and platform forces stay off for 0.63 s, and any
                // queued action is dropped.
                disableExternalForcesTime = Time.time;
                pendingAction = new CharacterAction();
                break;
            // StopJump clears the jump request timestamps, so a jump cannot be re-triggered from a
            // request made before leaving Jumping.
            case CharacterState.Jumping:
                StopJump();
                break;
            case CharacterState.ClimbingObject:
                UpdateHorizontalDirection();
                break;
        }
    }

    /// <summary>
    /// Each case is an if/else-if chain, so at most one transition happens per call, and branch
    /// order is the priority. For example, a character in Normal that is both hitting its head and
    /// not grounded crouches rather than falls.
    /// </summary>
    void TransitionStates()
    {
        switch (state)
        {
            case CharacterState.Normal:
                if (shouldTeleport)
                {
                    TransitionToState(CharacterState.Teleporting);
                }
                else if (collisionState.IsHittingHead())
                {
                    TransitionToState(CharacterState.Crouching);
                }
                else if (!collisionState.IsGrounded())
                {
                    TransitionToState(CharacterState.Falling);
                }
                else if (ShouldStartObjectClimbing())
                {
                    TransitionToState(CharacterState.ClimbingObject);
                }
                else if (ShouldStartJump())
                {
                    TransitionToState(CharacterState.Jumping);
                }
                else if (ShouldStartPunching())
                {
                    TransitionToState(CharacterState.Punching);
                }
                else if (ShouldClimbWallFromGround())
                {
                    TransitionToState(CharacterState.ClimbingWall);
                }
                break;
            // Bounce and climb checks come before the fall check, so a jump that reaches a wall or
            // ceiling grabs it instead of falling.
            case CharacterState.Jumping:
                if (shouldTeleport)
                {
                    TransitionToState(CharacterState.Teleporting);
                }
                else if (didBounce)
                {
                    TransitionToState(CharacterState.Falling);
                }
                else if (ShouldStartFlying())
                {
                    TransitionToState(CharacterState.Flying);
                }
                else if (ShouldClimbRoof())
                {
                    TransitionToState(CharacterState.ClimbingCeiling);
                }
                else if (ShouldClimbWallFromAir())
                {
                    TransitionToState(CharacterState.ClimbingWall);
                }
                else if (ShouldStartObjectClimbing())
                {
                    TransitionToState(CharacterState.ClimbingObject);
                }
                else if (Collider.Velocity.y < -0.01f || (jumpStarted == false && collisionState.IsGrounded() && !didBounce))
                {
                    // Leaves Jumping once descending faster than 0.01, or when thrust has begun
                    // (jumpStarted false) while the character is still grounded and not bouncing;
                    // the Falling state then lands it on the next call.
                    TransitionToState(CharacterState.Falling);
                }
                break;
            case CharacterState.Falling:
                // A bounce in this frame blocks grabbing the ceiling and landing, so the bounce
                // velocity carries the character away first.
                if (ShouldClimbRoof() && !didBounce)
                {
                    TransitionToState(CharacterState.ClimbingCeiling);
                }
                else if (ShouldStartJump() || ShouldStartSwimJump())
                {
                    // A swim stroke or a jump within the grace frames can start a jump while
                    // falling.
                    TransitionToState(CharacterState.Jumping);
                }
                else if (ShouldStartObjectClimbing())
                {
                    TransitionToState(CharacterState.ClimbingObject);
                }
                else if (shouldTeleport) // because of flywheel case character left on flywheel can teleport while falling
                {
                    TransitionToState(CharacterState.Teleporting);
                }
                else if (collisionState.IsHittingHead() && IsJellyAtOffsetTransport(new Vector3(0, 0.5f, 0)))
                {
                    // very specific transition from the jumping on to the blocker 
                    // so character can hit the head while on the air flying towards the blocker with the head being high enough
                    // here we should prevent character to glue at the blocker and slide till the falling point
                    // we should just crouch and continue jumping
                    // switchStateWithoutAnimation because of the crouch train from crouch animation clips - it plays out transition animation
                    // between jumping to the crouching clips and we need to avoid that to let character jump further
                    switchStateWithoutAnimation = true; 
                    TransitionToState(CharacterState.Crouching);
                }
                else if (collisionState.IsGrounded() && !didBounce)
                {
                    TransitionToState(CharacterState.Normal);
                }
                else if (ShouldClimbWallFromAir())
                {
                    TransitionToState(CharacterState.ClimbingWall);
                }
                break;
            // Flight ends on landing, after 0.55 s or on a bounce; a swim jump takes over first.
            case CharacterState.Flying:
                if (shouldTeleport)
                {
                    TransitionToState(CharacterState.Teleporting);
                }
                else if (ShouldStartSwimJump())
                {
                    TransitionToState(CharacterState.Jumping);
                }
                else if (collisionState.IsGrounded())
                {
                    TransitionToState(CharacterState.Normal);
                }
                else if (!IsStillFlying())
                {
                    TransitionToState(CharacterState.Falling);
                }
                else if (didBounce)
                {
                    TransitionToState(CharacterState.Falling);
                }
                break;
            // Teleport entry clears the exit-upward frame so HasExitedTeleportUpwards is false
            // again afterwards.
            case CharacterState.Crouching:
                // a teleport above the character is only entered right after exiting a teleport upwards,
                // on a jump request or after a bounce; otherwise the character stays crouched under it
                if (shouldTeleport && (teleportPosition.y <= transform.position.y || HasExitedTeleportUpwards() || NormalJumpValid() || didBounce))
                {
                    exitTeleportUpFrame = -EXIT_TELEPORT_UP_DURATION;
                    TransitionToState(CharacterState.Teleporting);
                }
                else if (!collisionState.IsGrounded() && !collisionState.IsHittingHead())
                {
                    TransitionToState(CharacterState.Falling);
                }
                else if (!collisionState.IsHittingHead())
                {
                    TransitionToState(CharacterState.Normal);
                }
                break;
            case CharacterState.Punching:
                if (!collisionState.IsGrounded())
                {
                    TransitionToState(CharacterState.Falling);
                }
                else if (!IsStillPunching())
                {
                    TransitionToState(CharacterState.Normal);
                }
                break;
            // A climber at the wall top stays on the wall even when the wall probes fail, so the
            // swing-up branch can still fire.
            case CharacterState.ClimbingWall:
                if (shouldTeleport)
                {
                    TransitionToState(CharacterState.Teleporting);
                }
                else if (ShouldClimbRoof())
                {
                    TransitionToState(CharacterState.ClimbingCeiling);
                }
                else if (!ShouldClimbWall() && !collisionState.IsGrounded() && !reachedWallTop)
                {
                    // Falls only when no longer able to climb, airborne and not at the wall top.
                    TransitionToState(CharacterState.Falling);
                }
                else if (!ShouldClimbWall() && collisionState.IsGrounded())
                {
                    TransitionToState(CharacterState.Normal);
                }
                else if (ShouldStartSwingingUp())
                {
                    TransitionToState(CharacterState.SwingingUp);
                }
                break;
            case CharacterState.ClimbingCeiling:
                if (shouldTeleport)
                {
                    TransitionToState(CharacterState.Teleporting);
                }
                else if (!ShouldClimbRoof())
                {
                    TransitionToState(CharacterState.Falling);
                }
                break;
            // The first phase can abort to Falling if the wall is gone or the ledge space is
            // blocked; after the second phase starts, only the timer ends the swing.
            case CharacterState.SwingingUp:
                if (!IsStillSwingingUp())
                {
                    TransitionToState(CharacterState.Normal);
                }
                else if (!swingingUpSecondPhase && (!ShouldClimbWall() || !HasRoomToSwingUp()))
                {
                    TransitionToState(CharacterState.Falling);
                }
                break;
            case CharacterState.Teleporting:
                // Ends the teleport only after TeleportToCR has placed the character; a blocked
                // head after arrival lands it crouched, and both branches skip the transition
                // animation.
                if (wasTeleported && collisionState.IsHittingHead())
                {
                    switchStateWithoutAnimation = true;
                    TransitionToState(CharacterState.Crouching);
                }
                else if (wasTeleported)
                {
                    switchStateWithoutAnimation = true;
                    TransitionToState(CharacterState.Normal);
                }
                break;
            // A jump request with a clear head jumps off; the next branch catches jump requests
            // with a blocked head and drops the character instead.
            case CharacterState.ClimbingObject:
                if (shouldTeleport)
                {
                    TransitionToState(CharacterState.Teleporting);
                }
                else if (ShouldClimbRoof())
                {
                    TransitionToState(CharacterState.ClimbingCeiling);
                }
                else if (ShouldStartJumpOffGround())
                {
                    TransitionToState(CharacterState.Jumping);
                }
                else if (!ShouldStayOnClimbObject() || NormalJumpValid() || MiniJumpValid())
                {
                    TransitionToState(CharacterState.Falling);
                }
                else if (isClimbingDown && collisionState.IsGrounded())
                {
                    TransitionToState(CharacterState.Normal);
                }
                break;
        }
    }

    #endregion

    void UpdateStates()
    {
        // Collision flags and per-frame environment state must be up to date before the climb
        // probes and TransitionStates read them.
        UpdateCollisionState();
        UpdateCommonState();

        // Climbing states probe the surface they cling to for crumbling, bouncy, conveyor and
        // magic jellies before transitions are chosen; the swing's second phase no longer probes.
        switch(state)
        {
            case CharacterState.ClimbingWall:
                {
                UpdateHasReachedWallTop();
                CheckClimbCollisions(GetCurrentHorizontalDirectionFloat() * 0.5f * Vector3.right);
                break;
                }
            case CharacterState.ClimbingCeiling:
                CheckClimbCollisions(Vector3.up * 0.5f);
                break;
            case CharacterState.SwingingUp:
                if (!swingingUpSecondPhase)
                {
                    CheckClimbCollisions(GetCurrentHorizontalDirectionFloat() * 0.5f * Vector3.right);
                }
                break;
        }

        TransitionStates();

        // Adjustments that depend on the state just chosen, applied after TransitionStates.
        switch (state)
        {
            case CharacterState.Flying:
                // Applied after UpdateCommonState's reset, so flight gravity is 0.1 and the speed
                // cap becomes 4.
                gravityMultiplier *= 0.1f;
            break;
            case CharacterState.ClimbingWall:
                // Negated speed is passed to the animation player while climbing down.
                baseAnimationSpeed = !isClimbingDown ? baseAnimationSpeed : -baseAnimationSpeed;
				break;
            case CharacterState.SwingingUp:
                baseAnimationSpeed = swingingUpAnimationSpeed;
                break;
            case CharacterState.Jumping:
                // StartSwimJump's backdated start makes SwimJumpValid false on following frames,
                // so this fires once per stroke.
                if (ShouldStartSwimJump())
                {
                    StartSwimJump();
                }
                break;
        }
    }

    void UpdateHasReachedWallTop()
    {
        // hasWallThere is true when nothing is hit by the head bounds nudged up and forward;
        // wasGround is true when the head bounds lowered by 0.2 hit something. Both together mean
        // the head has just cleared the wall's top edge.
        var hasWallThere = !collisionRealm.CollisionSystem.HitTest(headBounds.Translate((Vector2)(transform.position + UpwardsOffset() + ForwardOffset())), CollisionLayerMask.CharacterLayerMask);
        var wasGround = collisionRealm.CollisionSystem.HitTest(headBounds.Translate((Vector2) (transform.position + Vector3.down * 0.2f + ForwardOffset())), CollisionLayerMask.CharacterLayerMask);

        reachedWallTop = hasWallThere && wasGround;
    }

    private void UpdateAnimations()
    {
		// Seconds since dancing began, on the audio DSP clock, for syncing the dance animation to
		// the beat.
		float musicTime = (float) AudioSettings.dspTime - danceStartedTime;

        // Priority when several apply: stuck, then dance, then water, then normal.
        CharacterAnimationPlayer.MovementModifier movementModifier = isStuck ? CharacterAnimationPlayer.MovementModifier.Stuck : isDancing ? CharacterAnimationPlayer.MovementModifier.Dance : isInWater ? CharacterAnimationPlayer.MovementModifier.Water : CharacterAnimationPlayer.MovementModifier.Normal;
        // When stuck and pushing forward, or landing from a skip-walk, the animation receives a
        // unit velocity in the facing direction instead of the real velocity, so it keeps its
        // moving pose even when actual speed is zero.
        Vector2 animationChangingVelocity = (isStuck && MovingForward()) || isSkipWalkLanded ? new Vector2(GetCurrentHorizontalDirectionFloat(), 0) : Collider.Velocity;
        bool justStartedJump = JumpStartedThisFrame() && isInWater;

        AnimationPlayer.UpdateAnimationBasedOnState(state, animationChangingVelocity, shouldGreet && IsVisible(), justStartedJump, movementModifier, musicTime, switchStateWithoutAnimation);
        AnimationPlayer.UpdateAnimationSpeed(Collider.Velocity, Blueprint, baseAnimationSpeed);
        // The no-animation switch applies to one update only.
        switchStateWithoutAnimation = false;
    }

    /// <summary>
    /// Tests the full bounds nudged up by the collider offset against character-blocking layers.
    /// </summary>
    bool CheckHittingHead()
    {
        return collisionRealm.CollisionSystem.HitTest(fullBounds.Translate((Vector2) (transform.position + UpwardsOffset())), CollisionLayerMask.CharacterLayerMask);
    }

    public Rect GetFullBounds()
    {
        return fullBounds.Translate(Collider.Position);
    }

    /// <summary>
    /// Reflects the Unity crouching collider set by UpdateCrouching, which differs from
    /// UsesCrouchingCollider (the collision-system bounds).
    /// </summary>
    public bool IsCrouching { get { return crouchingCollider.enabled; } }
    public Rect GetCrouchBounds()
    {
        return crouchingBounds.Translate(Collider.Position);
    }

    /// <summary>
    /// Visits every collider in bounds with the shared checker and returns whether any blocks. The
    /// first transport hit in a frame also queues a teleport; later hits in the same frame do not
    /// overwrite it, since shouldTeleport is cleared only in ResetStates.
    /// </summary>
    bool HitTest(Rect bounds, Vector2 direction)
    {
        collisionStateChecker.Reset(Collider);
        collisionRealm.CollisionSystem.VisitCollidersWithinRect(bounds, CollisionLayerMask.CharacterLayerMask, collisionStateChecker);
        if (!shouldTeleport && collisionStateChecker.HitTransport)
        {
            shouldTeleport = true;
            // Exit direction: on a ceiling a transport direction with |y| > 1.4 becomes straight
            // up or down; otherwise |x| > 0.75 becomes left or right; anything else uses the probe
            // direction. Example: (0.9, 0.3) off the ceiling gives Vector2.right.
            if (state == CharacterState.ClimbingCeiling && Mathf.Abs(collisionStateChecker.TransportDirection.y) > 1.4f)
            {
                teleportDirection = Vector2.up * Mathf.Sign(collisionStateChecker.TransportDirection.y);
            }
            else if (Mathf.Abs(collisionStateChecker.TransportDirection.x) > 0.75f)
            {
                teleportDirection = Vector2.right * Mathf.Sign(collisionStateChecker.TransportDirection.x);
            }
            else
            {
                teleportDirection = direction;
            }
            teleportPosition = collisionStateChecker.TransportPosition;
        }
        return collisionStateChecker.Hit;
    }

    // Collects information about where character is colliding, so that proper state transition may happen
    void UpdateCollisionState()
    {
        // The Foot flag is set by OnCollide; this sets the head, head-side and foot-side flags
        // from three probes shifted by 0.001 up or forward.
        Vector3 front = ForwardOffset();
        Vector3 up = UpwardsOffset();

        // The probe direction handed to HitTest as a teleport fallback is the facing side when
        // moving more sideways than vertically, otherwise up; a crouching character always uses up
        // for its head probe.
        Vector2 baseDirection = Mathf.Abs(Collider.Velocity.x) > Mathf.Abs(Collider.Velocity.y) ? GetCurrentHorizontalDirectionFloat() * Vector2.right : Vector2.up;
        Vector2 checkFullBoundsDirection = state == CharacterState.Crouching ? Vector2.up : baseDirection;

        collisionState = collisionState.SetFlag(CollisionState.Head, HitTest(fullBounds.Translate((Vector2) (transform.position + up)), checkFullBoundsDirection));
        collisionState = collisionState.SetFlag(CollisionState.HeadSide, HitTest(headBounds.Translate((Vector2) (transform.position + front)), baseDirection));
        collisionState = collisionState.SetFlag(CollisionState.FootSide, HitTest(crouchingBounds.Translate((Vector2) (transform.position + front)), baseDirection));
    }

    private void UpdateDanceState()
    {
        // Dance music stays wanted after leaving the dance floor while the character is airborne
        // and not climbing, so a hop does not cut the music.
        wantsDanceMusic = touchingDance || (wantsDanceMusic && !collisionState.IsGrounded() && !IsClimbing());
        var wasDancing = isDancing;
        // Dancing needs both a dance contact this frame and the character being on screen.
        isDancing = touchingDance && IsVisible();
        if (!wasDancing && isDancing)
        {
            // Since audio system gives the time of the next sound buffer, take away the buffer length to sync with the beat generator
            danceStartedTime = (float)AudioSettings.dspTime - Jellies.MusicManager.TimeSinceLastBeat();
        }
    }

    void UpdateCommonState()
    {
        UpdateDanceState();

        var bounds = IsCrouching ? GetCrouchBounds() : GetFullBounds();
        // Jelly contacts are gathered over the bounds currently used by the Unity colliders; the
        // collector's results replace isInWater, touchingMagic and magicJellyPosition below.
        collectStateFromJellyCollisions.Reset(bounds, touchingMagic, touchingMagic ? magicJellyPosition : Vector2.zero);
        collectStateFromObjectCollisions.Reset();
        collisionRealm.CollisionSystem.VisitCollidersWithinRect(bounds, CollisionLayer.JellyPassthrough, collectStateFromJellyCollisions);
        collisionRealm.CollisionSystem.VisitCollidersWithinRect(bounds, CollisionLayer.ClimbableObjects, collectStateFromObjectCollisions);
        isInWater = collectStateFromJellyCollisions.IsInWater;

        isOverClimbable = collectStateFromObjectCollisions.IsOverClimbable;
        xCenterClimbableObject = collectStateFromObjectCollisions.XCenterClimbableObject;

        // Once water is touched, flight stays suppressed until a new non-climb jump clears
        // skipFlight.
        skipFlight = skipFlight || isInWater;
        touchingMagic = collectStateFromJellyCollisions.IsTouchingMagic;
        magicJellyPosition = collectStateFromJellyCollisions.MagicJellyPosition;

        // Reset each frame before UpdateStates modifies them for the chosen state.
        gravityMultiplier = isInWater ? 0.2f : 1;
        baseAnimationSpeed = isInWater ? 0.5f : 1;

        // Climbers use full bounds, grounded characters the crouch bounds, airborne characters
        // full bounds unless the head is blocked, in which case the bounds are left as they were.
        if (IsClimbing())
        {
            UsesCrouchingCollider = false;
        }
        else if (collisionState.IsGrounded())
        {
            UsesCrouchingCollider = true;
        }
        else if (!collisionState.IsHittingHead())
        {
            UsesCrouchingCollider = false;
        }
        UpdateMiniJump();
        HandleSquishedByMovingPlatform();
        UpdateIgnoredColliders();

        // Feeds IsWithinJumpGrace and the Falling-state jump grace.
        if (collisionState.IsGrounded())
        {
            lastGroundedFrame = Time.frameCount;
        }

    }

    // Falling on the ceiling of moving rotation platform drags the char up and it is not the desired behaviour - here we detect that case
    void HandleSquishedByMovingPlatform()
    {
        // A platform rising into the character's head while it is attached is ignored for 3 s and
        // dropped, instead of carrying the character upward.
        if (movingPlatform != null && 
            movingPlatform.GetVelocity().y > 0 &&
            collisionState.IsHittingHead())
        {
            IgnoreCollider(movingPlatform.Collider, 3f);
            movingPlatform = null;
        }
    }

    /// <summary>
    /// Registers the ignore with the character's collider and records when to lift it.
    /// </summary>
    void IgnoreCollider(ICollider collider, float duration)
    {
        var timedColliderIgnore = new TimedColliderIgnore();
        timedColliderIgnore.Collider = collider;
        timedColliderIgnore.LiftIgnoreTime = Time.time + duration;
        timedColliderIgnores.Add(timedColliderIgnore);
        Collider.IgnoreCollider(collider);
    }

    void UpdateIgnoredColliders()
    {
        for (int i = 0; i < timedColliderIgnores.Count; ++i)
        {
            if (timedColliderIgnores[i].LiftIgnoreTime <= Time.time)
            {
                Collider.StopIgnoreCollider(timedColliderIgnores[i].Collider);
                // Decrementing i after RemoveAt keeps the loop on the element that shifted into
                // the removed slot.
                timedColliderIgnores.RemoveAt(i--);
            }
        }
    }

    void UpdateMiniJump()
    {
        // A step-up needs ground under the feet, an obstacle at foot height ahead, and nothing at
        // head height ahead or above.
        bool grounded = collisionState.IsGrounded() && collisionState.IsHittingFootSide() && !collisionState.IsHittingHeadSide() && !collisionState.IsHittingHead();
        // HitTestMiniJump adds that the two cells over the step are free; the timestamp then lets
        // ShouldStartJumpOffGround start a mini-jump within about 0.1 s.
        var canMiniJump = grounded && MovingForward() && HitTestMiniJump();
        if (canMiniJump)
        {
            lastMiniJumpTime = Time.time;
        }
    }

    void UpdateVelocity()
    {
        float deltaTime = Time.deltaTime;
        const float maxDeltaTimePerIteration = 0.02f;
        int iters = 0;
        int maxIters = 6;

        // Splits the frame into sub-steps of at most 0.02 s and at most six of them, so at most
        // 0.12 s is simulated per frame. Example: 0.05 s runs as 0.02, 0.02, 0.01; 0.2 s runs six
        // steps and drops the remaining 0.08 s.
        while (deltaTime > 0 && iters < maxIters)
        {
            var currentDeltaTime = Mathf.Min(deltaTime, maxDeltaTimePerIteration);
            deltaTime -= currentDeltaTime;

            // Landing zeroes velocity at the start of each sub-step of the landing frame.
            if (LandedThisFrame())
            {
                Collider.Velocity = Vector2.zero;
            }

            // The queued action is applied in every sub-step with the sub-step's time, so
            // accelerations integrate per sub-step.
            PerformPendingAction(pendingAction, currentDeltaTime);
            switch (state)
            {
                case CharacterState.Jumping:
                    Jump(currentDeltaTime);
                    break;
            }
            ApplyVelocityChanges(currentDeltaTime);

            ++iters;
        }

        // External velocity is rebuilt every frame from conveyors and platforms, and stays zero
        // while external forces are disabled after a teleport.
        Collider.ExternalVelocity = Vector2.zero;
        if (ShouldApplyExternalForces())
        {
            if (ShouldApplyConveyorForces())
            {
                // Each conveyor axis is clamped to ±1 and scaled by 1.2, for example two
                // right-moving contacts (2, 0) give (1.2, 0).
                Collider.ExternalVelocity = new Vector2(Mathf.Clamp(conveyorVector.X, -1, 1) * 1.2f, Mathf.Clamp(conveyorVector.Y, -1, 1) * 1.2f);
            }

            if (ShouldApplyMovingPlatformForces())
            {
                var correction = Vector2.zero;
                if (Time.frameCount - becameActiveFrame < JUMP_GRACE_FRAMES)
                {
                    // Recently appeared character on the platform needs immediate alignment with the platform along Y axis,
                    // because he spawns between ground and the platform (and the platform is up once per this number of frames)
                    var diff = Collider.Position - movingPlatform.Collider.Position;
                    var dy = diff.y;
                    if (dy < 1)
                    {
                        // Lifts the character onto the platform top within one frame: if it is 0.4
                        // above the platform's position and deltaTime is 0.02, correction.y is 0.6
                        // / 0.02 = 30.
                        correction.y = (1 - dy) / Time.deltaTime;
                    }
                }
                Collider.ExternalVelocity += Vec2.New(movingPlatform.GetVelocity()) + correction;
            }
        }
    }

    private bool ShouldApplyConveyorForces()
    {
        // No conveyor contacts, no push; a swing-up or an upward push at the wall top also ignores
        // conveyors.
        if (conveyorVector == Vector2i.zero) return false;
        if (state == CharacterState.SwingingUp || (reachedWallTop && conveyorVector.Y > 0)) return false;
        // A dancing character is only moved by conveyors whose X value equals its facing value.
        if (conveyorVector.X != (int)CurrentHorizontalDirection && isDancing) return false;
        
        return true;
    }

    /// <summary>
    /// Attachment is stored in the data record together with the platform's root cell, so it can be
    /// restored after reactivation or reload.
    /// </summary>
    void AttachToMovingPlatform(MovingPlatform movingPlatform)
    {
        SetIsOnMovingPlatform(true);
        lastOnMovingPlatform = Time.time;
        this.movingPlatform = movingPlatform;
        SaveMovingPlatformData(movingPlatform);
    }

    void DetachFromMovingPlatform()
    {
        SetIsOnMovingPlatform(false);
        movingPlatform = null;
    }

    void SaveMovingPlatformData(MovingPlatform movingPlatform)
    {
        SetMovingObjectPosition(movingPlatform.GetRootObjectPosition());
    }

    /// <summary>
    /// Looks up the platform at the centre of the saved cell on the Objects layer and takes the
    /// first one found; when none is found movingPlatform is left as it was.
    /// </summary>
    void SetMovingPlatformFromData()
    {
        movingPlatformCollector.Reset();
        var pos = GetMovingObjectPosition();
        collisionRealm.CollisionSystem.GridObjectsAtPosition(pos.ToVector2() + Vector2.one * 0.5f, CollisionLayer.Objects, movingPlatformCollector);
        if (movingPlatformCollector.Count > 0)
        {
            lastOnMovingPlatform = Time.time;
            movingPlatform = movingPlatformCollector[0];
        }
    }

    /// <summary>
    /// Skipped on the activation frame, when the Active setter has just placed the character on the
    /// platform.
    /// </summary>
    bool ShouldApplyMovingPlatformForces()
    {
        return movingPlatform != null && Time.frameCount != becameActiveFrame;
    }

    bool ShouldApplyExternalForces()
    {
        return !IsExternalForcesStillDisabled();
    }

    /// <summary>
    /// The swing's first phase counts as climbing; its second phase does not.
    /// </summary>
    bool IsClimbing()
    {
        return state == CharacterState.ClimbingObject || state == CharacterState.ClimbingWall || state == CharacterState.ClimbingCeiling || (state == CharacterState.SwingingUp && !swingingUpSecondPhase);
    }

    void ApplyVelocityChanges(float deltaTime)
    {
        // flick character through jelly causes not just flick, but also produce unnatural lag from fps, which causes character not fly through or 
        // makes him transitioning into another state - we need to cut that delta
        var gravity = !IsClimbing() && !jumpStarted ? 40 * deltaTime : 0;

        // Friction
        var forceFactorX = !collisionState.IsGrounded() && !IsClimbing() ? 0.2f : 10;

        // Drag factor per second: 10 on the ground or while climbing, 0.2 in the air. Water
        // multiplies it by 6 for an airborne non-climber without a pending jump, otherwise by 2.
        var waterFrictionFactor = isInWater ? (!collisionState.IsGrounded() && !IsClimbing() && !jumpStarted ? 6f : 2f) : 1f;
        forceFactorX = forceFactorX * deltaTime;

        // Gravity is 40 × deltaTime per sub-step, zero while climbing or while a jump is pending;
        // gravityMultiplier scales it.
        Vector2 velocity = Collider.Velocity;

        velocity.y -= gravity * gravityMultiplier;

        var v = Collider.Velocity.magnitude;
        if (v > 0.0001f)
        {
            // Drag is opposite to the velocity and proportional to speed squared times the factor,
            // and uses the velocity from before gravity. Example: grounded, velocity (5, 0),
            // sub-step 0.02: factor 0.2, drag (-1, 0), new x = 4.
            var chanceToStop = v * forceFactorX * -Collider.Velocity.normalized;


            float newX = velocity.x;
            float newY = velocity.y;
            var xPos = newX > 0;
            var yPos = newY > 0;
            newX = newX + (chanceToStop.x * waterFrictionFactor);
            newY = newY + (chanceToStop.y * waterFrictionFactor);

            // Clamp if sign has changed
            if ((xPos && newX < 0) || (!xPos && newX > 0))
            {
                newX = 0;
            }

            if ((yPos && newY < 0) || (!yPos && newY > 0))
            {
                newY = 0;
            }
            velocity.x = newX;
            velocity.y = newY;
        }

        // Speed is capped at 40 × gravityMultiplier while keeping direction; in water that is 8,
        // while flying 4.
        var maxClamping = 40 * gravityMultiplier;
        var maxVel = velocity.magnitude;
        if (maxVel != 0)
            Collider.Velocity = velocity / maxVel * Mathf.Clamp(maxVel, 0, maxClamping);
        else
            Collider.Velocity = velocity;
    }

    /// <summary>
    /// Swaps the Unity colliders used for touch and pan; the collision-system bounds are switched
    /// separately through UsesCrouchingCollider.
    /// </summary>
    void UpdateCrouching(bool crouching)
    {
        colli = crouching ? crouchingCollider : fullCollider;
        fullCollider.enabled = !crouching;
        crouchingCollider.enabled = crouching;
    }


    void UpdateHorizontalDirection()
    {
        switch(currentHorizontalDirection)
        {
            case HorizontalDirection.Left:
                View.FaceLeft();
                break;
            case HorizontalDirection.Right:
                View.FaceRight();
                break;
            // Back shows the back view only on a climbable object; in any other state the view
            // faces right.
            case HorizontalDirection.Back:
                if (state == CharacterState.ClimbingObject)
                {
                    View.FaceBack();
                }
                else
                {
                    View.FaceRight();
                }
                break;
        }
    }

    bool ShouldClimbRoof()
    {
        if (Blueprint.Ability != CharacterAbility.Climb) return false;

        // Needs a blocking point just above the full bounds, free head bounds shifted slightly
        // down, and no transport jelly half a unit up; only Climb-ability characters grab
        // ceilings.
        return ClimbRoofHitTest() && !collisionRealm.CollisionSystem.HitTest(headBounds.Translate((Vector2) (transform.position - UpwardsOffset())), CollisionLayerMask.CharacterLayerMask)
            && !IsJellyAtOffsetTransport(new Vector3(0, 0.5f, 0));
    }

    bool ClimbRoofHitTest()
    {
       // The probe point is 0.01 above the top of the full bounds.
       return collisionRealm.CollisionSystem.HitTest(Collider.Position + Vector2.up * (fullBounds.height + 0.01f), CollisionLayerMask.CharacterLayerMask);
    }

    bool ClimbWallHitTest()
    {
        float boundSize = 0.2f;
        float boundHalfSize = boundSize * 0.5f;
        float boundYOffset = 1.4f;
        Vector2 centerPoint = Collider.Position + Vector2.up * boundYOffset;
        Vector2 centerOffset = Vector2.right * GetCurrentHorizontalDirectionFloat();
        // A 0.2 × 0.2 square 1.4 above the pivot, just past the collider's side in the facing
        // direction; for a collider width of 0.6 facing right its centre is 0.31 to the right.
        Vector2 posCenter = centerPoint + centerOffset * (Collider.LocalBounds.width / 2 + 0.01f);
        Rect bounds = new Rect(posCenter.x - boundHalfSize, posCenter.y - boundHalfSize, boundSize, boundSize);
        return collisionRealm.CollisionSystem.HitTest(bounds, CollisionLayerMask.CharacterLayerMask);
    }

    /// <summary>
    /// Grabbing a wall from the air needs the high side probe and the head-side probe to hit, with
    /// a free head and no ground.
    /// </summary>
    bool ShouldClimbWallFromAir()
    {
        if (Blueprint.Ability != CharacterAbility.Climb) return false;

        return ClimbWallHitTest() && collisionState.IsHittingHeadSide() && !collisionState.IsHittingHead() && !collisionState.IsGrounded();
    }

    bool ShouldClimbWallFromGround()
    {
        if (Blueprint.Ability != CharacterAbility.Climb) return false;

        // From the ground a wall is grabbed when the full side is blocked.
        return collisionState.IsHittingFullSide() && collisionState.IsGrounded();
    }

    bool ShouldClimbWall()
    {
        return ShouldClimbWallFromAir() || ShouldClimbWallFromGround();
    }

    bool HasRoomToSwingUp()
    {
        // The full bounds moved by SwingUpOffset must be free and inside the world bounds.
        var nextBounds = fullBounds.Translate((Vector2)(transform.position + Vec3.New(SwingUpOffset(), 0)));
        return !collisionRealm.CollisionSystem.HitTest(nextBounds, CollisionLayerMask.CharacterLayerMask) && CollisionSystem.IsBoundsWithinWorldBounds(nextBounds);
    }

    /// <summary>
    /// Same check for the spot one full-bounds height straight up, used before jumping off the top
    /// of a climbable.
    /// </summary>
    bool HasRoomToJumpUp()
    {
        var nextBounds = fullBounds.Translate((Vector2)(transform.position + Vec3.New(JumpUpOffset(), 0)));
        return !collisionRealm.CollisionSystem.HitTest(nextBounds, CollisionLayerMask.CharacterLayerMask) && CollisionSystem.IsBoundsWithinWorldBounds(nextBounds);
    }

    bool ShouldStartSwingingUp()
    {
        return IsClimbingUp() && HasRoomToSwingUp();
    }

    private void SetJumpingUp(bool jumpingUp)
    {
        if (this.jumpingUp == jumpingUp) return;
        // Entering the upward phase clears the Foot flag and stamps jumpingUpStarted; a ceiling
        // contact in OnCollide ends it.
        if (jumpingUp)
        {
            collisionState = collisionState.SetFlag(CollisionState.Foot, false);
            jumpingUpStarted = Time.time;
        }
        this.jumpingUp = jumpingUp;
    }

    bool IsAirControlStillDisabled()
    {
        return Time.time - disableAirControlTime < disableAirControlDuration;
    }

    bool ShouldStartFlying()
    {
		// Only Fly-ability characters fly, and only after rising for more than 0.35 s on a
		// full jump out of water, without a ceiling.
		return !skipFlight && Blueprint.Ability == CharacterAbility.Fly && !collisionState.IsHittingHead() && !isInWater && !isMiniJump && jumpingUp && Time.time - jumpingUpStarted > FLYING_JUMP_UP_DURATION;
    }

    /// <summary>
    /// Flight ends on landing or 0.55 s after it started.
    /// </summary>
    bool IsStillFlying()
    {
        return (Time.time - flyingStarted) < FLYING_DURATION && !collisionState.IsGrounded();
    }

    bool PunchingStartedThisFrame()
    {
        // Exact float equality holds because Time.time is constant within a frame and
        // punchingStarted was copied from it.
        return state == CharacterState.Punching && Time.time == punchingStarted;
    }

    /// <summary>
    /// Each frame inside a window removes the jelly at that cell again, so a jelly that appears
    /// there during the window is removed too.
    /// </summary>
    bool IsPunchingSecondJelly()
    {
        var t = Time.time - punchingStarted;
        return t >= PUNCH_SECOND_JELLY_TIME && t < PUNCH_DURATION;
    }

    bool IsPunchingFirstJelly()
    {
        var t = Time.time - punchingStarted;
        return t >= PUNCH_FIRST_JELLY_TIME && t < PUNCH_SECOND_JELLY_TIME;
    }

    bool IsStillPunching()
    {
        return (Time.time - punchingStarted) < PUNCH_DURATION;
    }

    /// <summary>
    /// One full height up and 0.95 forward, for example (0.95, h) facing right.
    /// </summary>
    Vector2 SwingUpOffset()
    {
        return new Vector2(GetCurrentHorizontalDirectionFloat() * 0.95f, fullBounds.height);
    }

    Vector2 JumpUpOffset()
    {
        return new Vector2(0, fullBounds.height);
    }

    /// <summary>
    /// The divisor is captured on entry from baseAnimationSpeed, which is positive there because
    /// UpdateCommonState resets it before TransitionStates runs.
    /// </summary>
    bool IsStillSwingingUp()
    {
		return (Time.time - swingingUpStarted) < (SWINGING_UP_DURATION/swingingUpAnimationSpeed);
    }

    /// <summary>
    /// True for 0.63 s after leaving Teleporting.
    /// </summary>
    bool IsExternalForcesStillDisabled()
    {
        return (Time.time - disableExternalForcesTime) < DISABLE_EXTERNAL_FORCES_DURATION;
    }

    // Events
    public bool ShouldPlaySelect { get { return shouldPlaySelect; } set { shouldPlaySelect = value; } }
    public bool ShouldGreet { get { return shouldGreet; } set { shouldGreet = value; } }

    /// <summary>
    /// Refreshed at every Tick, including while hidden or inactive.
    /// </summary>
    public CharacterActionType AvailableContextualActionType { get { return availableContextualActionType; } }

    public bool IsTeleporting { get { return state == CharacterState.Teleporting; } }

    bool WantsDanceMusic()
    {
        return wantsDanceMusic && IsVisible();
    }
    /// <summary>
    /// Setting the same value does nothing; otherwise the view is refreshed and the value is
    /// written to the data record.
    /// </summary>
    public HorizontalDirection CurrentHorizontalDirection
    {
        get { return currentHorizontalDirection; }
        set
        {
            if (currentHorizontalDirection == value) return;
            // An undefined value is only logged; it is still stored and saved.
            if (!Enum.IsDefined(typeof(HorizontalDirection), value))
            {
                Debug.LogError("Invalid horizontaldirection value " + value); 
            }
            currentHorizontalDirection = value;
            UpdateHorizontalDirection();
            data.HorizontalDirection = (int) value;
        }
    }

    /// <summary>
    /// The enum's numeric value is used as the facing sign; callers convert -1 and 1 to the enum
    /// for left and right.
    /// </summary>
    public float GetCurrentHorizontalDirectionFloat()
    {
        return (int)currentHorizontalDirection;
    }

    public bool UsesCrouchingCollider
    {
        get
        {
            return usesCrouchingCollider;
        }
        set
        {
            if (value == usesCrouchingCollider) return;
            usesCrouchingCollider = value;
            // Switches the collision-system bounds only when the value changes.
            Collider.LocalBounds = usesCrouchingCollider ? crouchingBounds : fullBounds;
        }
    }

    // Called when Collider sets Collider.Position
    public void SetPosition(Vector2 position)
    {
        // Keeps collider, transform and saved data in step.
        Collider.Position = position;
        transform.position = Vec3.New(position, GetZ());
        data.Position = position;
    }

    // Called when Collider has position set (being teleported, moving platform).
    public void ColliderMovedToPosition(Vector2 position)
    {
        // Hidden characters keep their last transform and saved position while the collider moves.
        if (isHidden) return;
        transform.position = Vec3.New(position, GetZ()); 
        data.Position = position;
    }

    public bool Active 
    {
        set
        {
            if (isActive == value) return;
            isActive = value;
            // Activation registers the collider with the current collision realm and stamps
            // becameActiveFrame; deactivation unregisters it.
            Collider.Active = value;
            
            if (value)
            {
                collisionRealm.CollisionSystem.AddCharacterCollider(Collider);

                becameActiveFrame = Time.frameCount;
            }
            else
            {
                collisionRealm.CollisionSystem.RemoveCharacterCollider(Collider);
            }

            // When the saved data says the character rides a platform, reactivation finds that
            // platform, places the character 1 unit above its current position with zero velocity;
            // deactivation just drops the reference.
            if (IsOnMovingPlatform())
            {
                if (isActive)
                {
                    SetMovingPlatformFromData();
                    if (movingPlatform != null)
                    {
                        var pos = movingPlatform.PositionAtCurrentProgress();
                        Collider.Position = Vec2.New(pos) + Vector2.up;
                        Collider.ExternalVelocity = Collider.Velocity = Vector2.zero;
                    }
                }
                else
                {
                    movingPlatform = null;
                }
            }
        }
        get
        {
            return isActive;
        }
    }

    /// <summary>
    /// Forgets tracked play ids so later effects do not stop sounds started before deselection.
    /// </summary>
    void ResetSoundState()
    {
        voiceEffectPlayId = -1;
        bounceEffectPlayId = -1;
        tappedEffectPlayId = -1;
    }

    /// <summary>
    /// Selecting queues the tap sound and a greeting; deselecting clears both and forgets tracked
    /// sounds.
    /// </summary>
    public bool Selected
    {
        set
        {
            shouldPlaySelect = value;
            shouldGreet = value;
            if (!value)
            {
                ResetSoundState();
            }
        }
    }

    /// <summary>
    /// Uses the collider position, so a character half off screen counts as visible while its pivot
    /// is inside the frustum.
    /// </summary>
    public bool IsVisible()
    {
        Rect frustum = SingleMasterBehaviour<GameCamera>.Instance.GetFrustum();
        return frustum.Contains(Collider.Position);
    }

    Rect BoundsFromCollider(Collider2D collider)
    {
        Rect b = RectExtensions.BoundsFromCollider(collider);
        // Narrowed horizontally by Expand with -0.2 on x and made 0.1 shorter.
        b = b.Expand(new Vector2(-0.2f, 0));
        b.height -= 0.1f;
        return b;
    }

    void SetupColliders()
    {
        fullBounds = BoundsFromCollider(fullCollider);
        crouchingBounds = BoundsFromCollider(crouchingCollider);
        headBounds = BoundsFromCollider(headCollider);
        // Crouch and head bounds share the full bounds' horizontal extent, so the three probes
        // line up on the same sides.
        crouchingBounds.xMin = fullBounds.xMin;
        headBounds.xMin = fullBounds.xMin;
        crouchingBounds.width = fullBounds.width;
        headBounds.width = fullBounds.width;
    }

    #region SOUNDS

    // These are sound-triggering functions; they just mark that sound should be played
    // They are activated by animation controller

    public void PlayFootstepSound()
    {
        // Each flag is played and cleared by the next PlaySounds while the character is visible;
        // while it is off screen the flag stays set.
        shouldPlayFootstepSound = true;
    }

    public void PlayClimbObjectFootSound()
    {
        shouldPlayClimbObjectFootSound = true;
    }

    public void PlayClimbObjectHandSound()
    {
        shouldPlayClimbObjectHandSound = true;
    }

    public void PlayClimbingHandGrabSound()
    {
        shouldPlayClimbingHandGrabSound = true;
    }

    public void PlayArmFlapSound()
    {
        shouldPlayArmFlapSound = true;
    }

    public void PlayGreetingSound()
    {
        shouldPlayGreetingSound = true;
    }

    public void PlayOpenMouthSound()
    {
        shouldPlayOpenMouthSound = true;
    }

    /// <summary>
    /// Set to 2 and decremented in ResetStates, so a fall starting this frame or the next plays the
    /// surprised voice.
    /// </summary>
    public void JellyWasRemovedNearby()
    {
        jellyWasRemovedNearby = 2;
    }

    #endregion

    #region INTERNAL LOGIC

    bool ShouldStayOnClimbObject()
    {
        return isOverClimbable;
    }

    /// <summary>
    /// Climbing starts only on an explicit ClimbUp action over a climbable with a free head.
    /// </summary>
    bool ShouldStartObjectClimbing()
    {
        return ShouldStayOnClimbObject() && !collisionState.IsHittingHead() && pendingAction.Type == CharacterActionType.ClimbUp;
    }

    /// <summary>
    /// Takes either a recent jump request or a recent step-up detection.
    /// </summary>
    bool ShouldStartJumpOffGround()
    {
        return !collisionState.IsHittingHead() &&
              (NormalJumpValid() || MiniJumpValid());
    }

    bool ShouldStartSwimJump()
    {
        return !collisionState.IsHittingHead() && SwimJumpValid();
    }

    void StartSwimJump()
    {
        // Backdating by JumpDelay plus 0.001 makes Jump's remainder 0.001, so the swim thrust
        // starts in this frame.
        jumpStartedTime = Time.time - Blueprint.JumpDelay - UPDATE_LOOP_COLLIDER_OFFSET;
        skipFlight = true;
        jumpRemaining = JUMP_DURATION;
        isMiniJump = false;
        jumpInWaterSoundOn = true;
    }

    /// <summary>
    /// Example: grounded last at frame 100, jumps are still accepted through frame 103.
    /// </summary>
    bool IsWithinJumpGrace()
    {
        return Time.frameCount - lastGroundedFrame <= JUMP_GRACE_FRAMES;
    }

    /// <summary>
    /// Ground contact or the grace frames, plus a valid request with a free head.
    /// </summary>
    bool ShouldStartJump()
    {
        return (collisionState.IsGrounded() || IsWithinJumpGrace()) && ShouldStartJumpOffGround();
    }

    /// <summary>
    /// Swim jumps raise jumpInWaterSoundOn, which PlaySounds clears after playing the jump sound.
    /// </summary>
    bool JumpStartedThisFrame()
    {
        return jumpInWaterSoundOn || (jumpStartedTime == Time.time && jumpStarted);
    }

    bool SwimJumpValid()
    {
        float validDuration = JUMP_VALID_DURATION + Time.deltaTime;
        float sinceDelayedJump = Time.time - jumpStartedTime;
        // The previous jump must have started more than 0.1 s + deltaTime + JumpDelay ago, and a
        // swim stroke must be within 0.1 s + deltaTime. Right after StartSwimJump the first part
        // is about JumpDelay + 0.001, so it fails until the window passes.
        return sinceDelayedJump > validDuration + Blueprint.JumpDelay && 
               Time.time - lastPerformedSwimTime < validDuration;
    }

    /// <summary>
    /// A request counts for 0.1 s plus one frame's deltaTime, so low frame rates do not miss it.
    /// </summary>
    bool NormalJumpValid()
    {
        float validDuration = JUMP_VALID_DURATION + Time.deltaTime;
        return Time.time - lastJumpTime < validDuration;
    }

    bool MiniJumpValid()
    {
        float validDuration = JUMP_VALID_DURATION + Time.deltaTime;
        return Time.time - lastMiniJumpTime < validDuration;
    }

    void Jump(float deltaTime)
    {
        // Uses Time.time, constant during the frame, so every sub-step of a frame sees the same
        // elapsed time.
        float elapsed = Time.time - jumpStartedTime;
        var remainder = elapsed - Blueprint.JumpDelay;
        if (remainder >= 0f && jumpRemaining > 0f)
        {
            SetJumpingUp(true);
            // Adds thrust for the remaining thrust time or the sub-step, whichever is shorter, so
            // the total over a jump equals jumpRemaining's starting value times the force.
            Collider.Velocity += JumpForce() * Mathf.Min(jumpRemaining, deltaTime);
            UsesCrouchingCollider = false;
            // Once thrust starts, the feet leave the ground and jumpStarted is cleared, which
            // turns gravity back on and lets Jumping transition to Falling.
            collisionState &= ~CollisionState.Foot;
            jumpStarted = false;
            jumpRemaining -= deltaTime;   
        }
    }

    /// <summary>
    /// Horizontal thrust follows the facing sign; water jumps use the blueprint's water force.
    /// </summary>
    Vector2 JumpForce()
    {
        if (isMiniJump)
        {
            return new Vector2(miniJumpForce.x * GetCurrentHorizontalDirectionFloat(), miniJumpForce.y);
        }
        else
        {
            return isInWater
                ? new Vector2(Blueprint.JumpForceInWater.x * GetCurrentHorizontalDirectionFloat(), Blueprint.JumpForceInWater.y)
                : new Vector2(Blueprint.JumpForce.x * GetCurrentHorizontalDirectionFloat(), Blueprint.JumpForce.y);
        }
    }

    float MovementAcceleration()
    {
        float acc = 0;
        if (state == CharacterState.Crouching)
        {
            acc = Blueprint.DefaultCrouchingSpeed;
        }
        else if (state == CharacterState.Normal)
        {
            if (isDancing)
            {
                acc = !isSkipWalkLanded ? Blueprint.DefaultDanceSpeed : Blueprint.SkipLandDanceSpeed;
            }
            else
            {
                acc = !isSkipWalkLanded ? Blueprint.DefaultMovementSpeed : Blueprint.SkipLandMovementSpeed;
            }
        }
        else if (state == CharacterState.ClimbingCeiling)
        {
            acc = Blueprint.DefaultClimbingRoofSpeed;
        }
        else if (state == CharacterState.ClimbingWall)
        {
            acc = Blueprint.DefaultClimbingWallSpeed;
        }
        else if (IsInAir())
        {
            // In the air steering is 0.1 of ground movement speed; other states such as Punching
            // get no acceleration.
            acc = Blueprint.DefaultMovementSpeed * JUMP_VALID_DURATION;
        }
        return acc;
    }

    /// <summary>
    /// Checks for a climbable grid object at the top-centre of the current bounds.
    /// </summary>
    bool IsClimbableAbove()
    {
        Rect currentBounds = IsCrouching ? GetCrouchBounds() : GetFullBounds();
        Vector2 posAtHead = new Vector2(currentBounds.center.x, currentBounds.yMax);
        bool result = collisionRealm.CollisionSystem.GridObjectHitTestAtPosition(posAtHead, CollisionLayer.ClimbableObjects);

        return result;
    }

    class CheckForTouchingClimbingCharacter : CollisionSystem.IColliderVisitor
    {
        public bool Found;
        private JCharacterController ignoreCharacter;

        public CheckForTouchingClimbingCharacter()
        {
        }

        public void Reset(JCharacterController ignoreCharacter)
        {
            Found = false;
            this.ignoreCharacter = ignoreCharacter;
        }

        /// <summary>
        /// Sets Found for any other character climbing an object or offered ClimbUp or ClimbDown,
        /// which blocks this character from sharing the climbable.
        /// </summary>
        public void Visit(ICollider collider)
        {
            var character = collider.Owner as JCharacterController;
            if (character != ignoreCharacter)
            {
                if (character.state == CharacterState.ClimbingObject ||
                    character.AvailableContextualActionType == CharacterActionType.ClimbDown || 
                    character.AvailableContextualActionType == CharacterActionType.ClimbUp)
                {
                    Found = true;
                }
            }
        }
    }

    CheckForTouchingClimbingCharacter checkForTouchingClimbingCharacter = new CheckForTouchingClimbingCharacter();
    bool IsTouchingClimbingCharacter()
    {
        checkForTouchingClimbingCharacter.Reset(this);
        var b = GetFullBounds();
        // Height grows by 20% from the bottom, so the test reaches above the head.
        b.height = b.height * 1.2f;
        collisionRealm.CollisionSystem.VisitCollidersWithinRect(b, CollisionLayer.Characters, checkForTouchingClimbingCharacter);
        return checkForTouchingClimbingCharacter.Found;
    }

    void ClimbObject(float deltaTime, float direction)
    {
        if (IsClimbableAbove() && !IsTouchingClimbingCharacter())
        {
            // Snaps the character to the climbable's centre x before adding climb velocity.
            SetPosition(new Vector2(xCenterClimbableObject, Collider.Position.y));
            CurrentHorizontalDirection = HorizontalDirection.Back;
            // Refreshes the view even when the facing was already Back, since the setter returns
            // early then.
            UpdateHorizontalDirection();
            Collider.Velocity += new Vector2(0, (direction * Blueprint.DefaultClimbingObjectSpeed) * deltaTime);
        }
        else if (HasRoomToJumpUp() && direction > 0 && state != CharacterState.Jumping)
        {
            // With no climbable above and room overhead, climbing up turns into a jump request
            // with the longer climb-top thrust; horizontal speed and downward speed are removed
            // first.
            climbToJumpHappenedThisFrame = true;
            lastJumpTime = Time.time;
            climbToJumpUp = true;
            Collider.Velocity = new Vector2(0, Mathf.Max(0, Collider.Velocity.y));
        }
        // Drives the ClimbingObject-to-Normal transition when the character reaches the ground
        // going down.
        isClimbingDown = direction < 0;
    }

    void MoveHorizontalDirection(float direction, float deltaTime)
    {
        var acceleration = Vector2.right * MovementAcceleration();
        // A stuck character only turns to face the input direction.
        if (isStuck)
        {
            CurrentHorizontalDirection = direction > 0 ? HorizontalDirection.Right : HorizontalDirection.Left;
        }
        else if (state == CharacterState.ClimbingObject)
        {
            // Sideways input on a climbable is treated as a jump request, leaving the object
            // through the ClimbingObject transitions.
            climbToJumpHappenedThisFrame = true;
            lastJumpTime = Time.time;
            Collider.Velocity = new Vector2(Collider.Velocity.x, Mathf.Max(0, Collider.Velocity.y));
        }
        else if (state == CharacterState.ClimbingWall)
        {
            // Pressing away from a wall while standing walks off it.
            var directionChange = collisionState.IsGrounded() && !(GetCurrentHorizontalDirectionFloat() == direction);
            if (directionChange)
            {
                Collider.Velocity += direction * deltaTime * acceleration;
            }
            else if (MovingForward() && reachedWallTop)
            {
                // At the wall top, pushing forward stops all motion so the swing-up can start.
                Collider.Velocity = Vector2.zero;
            }
            else
            {
                // Vertical climb speed is input × facing: facing right, MoveRight climbs up and
                // MoveLeft climbs down.
                Collider.Velocity += new Vector2(0, direction * GetCurrentHorizontalDirectionFloat() * Blueprint.DefaultClimbingWallSpeed) * deltaTime;
                isClimbingDown = !IsClimbingUp();
            }
        }
        else if (state == CharacterState.ClimbingCeiling ||
                state == CharacterState.Normal ||
                state == CharacterState.Crouching)
        {
            // Ground, crouch and ceiling movement accelerate and turn the character to the input
            // direction.
            Collider.Velocity += direction * deltaTime * acceleration;
            CurrentHorizontalDirection = (HorizontalDirection)direction;
        }
        else if ((IsInAir()) && !IsAirControlStillDisabled())
        {
            // If the character is already moving the way it faces, input accelerates; otherwise
            // horizontal speed is set straight to the input's ±1.
            var highPushInAirSpeed = GetCurrentHorizontalDirectionFloat() * Collider.Velocity.x > 0;
            if (highPushInAirSpeed)
            {
                Collider.Velocity += direction * deltaTime * acceleration;
            }
            else
            {
                Collider.Velocity = new Vector2(direction, Collider.Velocity.y);
            }
            CurrentHorizontalDirection = (HorizontalDirection)direction;
        }
    }

    // Act on the latest given CharacterAction
    void PerformPendingAction(CharacterAction action, float deltaTime)
    {
        // Called once per velocity sub-step with the same action.
        switch (action.Type)
        {
            case CharacterActionType.ClimbUp:
                // Only marks the climb start for the sound when not already climbing.
                if (state != CharacterState.ClimbingObject) 
                {
                    climbStartedThisFrame = true;
                }
                ClimbObject(deltaTime, 1);
                break;
            case CharacterActionType.ClimbDown:
                if (!collisionState.IsGrounded())
                {
                    if (state != CharacterState.ClimbingObject)
                    {
                        climbStartedThisFrame = true;
                    }
                    ClimbObject(deltaTime, -1);
                }
                break;
            case CharacterActionType.Jump:
                lastJumpTime = Time.time;
                break;
            // A swim stroke counts as a jump request, starts the cooldown and cancels any downward
            // speed.
            case CharacterActionType.Swim:
                lastPerformedSwimTime = Time.time;
                lastJumpTime = Time.time;
                PlaySwimStrokeBubbles();
                Collider.Velocity = new Vector2(Collider.Velocity.x, Mathf.Max(0, Collider.Velocity.y));
                break;
            case CharacterActionType.Drop:
                if (state == CharacterState.ClimbingWall)
                {
                    // deltaTime / Time.deltaTime is the sub-step's share of the frame, so the
                    // pushes add up to 1 unit per second over a full frame, for example 0.4 + 0.4
                    // + 0.2 for sub-steps of 0.02, 0.02 and 0.01.
                    Collider.Velocity += -GetCurrentHorizontalDirectionFloat() * Vector2.right * deltaTime / Time.deltaTime; 
                }
                else if (state == CharacterState.ClimbingCeiling)
                {
                    Collider.Velocity += Vector2.down * deltaTime / Time.deltaTime; 
                }
                break;
            case CharacterActionType.MoveLeft:
                MoveHorizontalDirection(-1, deltaTime);
                break;
            case CharacterActionType.MoveRight:
                MoveHorizontalDirection(1, deltaTime);
                break;
        }
    }
    #endregion

    /// <summary>
    /// Jumping counts as airborne only once thrust has begun.
    /// </summary>
    bool IsInAir()
    {
        return ((state == CharacterState.Jumping && !jumpStarted) || state == CharacterState.Falling || state == CharacterState.Flying) && !collisionState.IsGrounded();
    }

    /// <summary>
    /// Moving toward the facing wall or an upward conveyor counts as climbing up.
    /// </summary>
    private bool IsClimbingUp()
    {
        return MovingForward() || conveyorVector.Y > 0;
    }

    bool MovingForward()
    {
        return (currentHorizontalDirection == HorizontalDirection.Right && pendingAction.Type == CharacterActionType.MoveRight) ||
               (currentHorizontalDirection == HorizontalDirection.Left && pendingAction.Type == CharacterActionType.MoveLeft);
    }

    /// <summary>
    /// Punch-ability characters punch when moving forward on the ground into a wall, or into a low
    /// step that is not a step-up.
    /// </summary>
    bool ShouldStartPunching()
    {
        if (Blueprint.Ability != CharacterAbility.Punch || state == CharacterState.Crouching) return false;

        var shouldPunch = MovingForward() && collisionState.IsGrounded();
        if (!shouldPunch) return false;

        if (collisionStateChecker.HitObject) return false; // to allow punch with a character in the character path
        if (collisionStateChecker.HitBouncy) return false; // no punches for big shiny bounce objects

        // HitObject and HitBouncy above come from the checker's latest HitTest, which in this
        // frame is the foot-side probe.
        var charCanPunchToWallSide = collisionState.IsHittingFullSide();
        var charCanPunchToFootSide = collisionState.IsHittingFootSide() && !HitTestMiniJump();

        return charCanPunchToWallSide || charCanPunchToFootSide;
    }

    bool HitTestMiniJump()
    {
        var crouchBounds = crouchingBounds.Translate((Vector2) transform.position);

        // The step-up needs the point 2 above the crouch centre and the point 2 up and 1 forward
        // to be free.
        var verticalOffset = Vector2.up * 2; 
        var horizontalOffset = verticalOffset + Vector2.right * GetCurrentHorizontalDirectionFloat();

        return 
            !collisionRealm.CollisionSystem.HitTest(crouchBounds.center + verticalOffset, CollisionLayerMask.CharacterLayerMask) &&
            !collisionRealm.CollisionSystem.HitTest(crouchBounds.center + horizontalOffset, CollisionLayerMask.CharacterLayerMask);
    }

    Vector3 UpwardsOffset()
    {
        return Vector3.up * UPDATE_LOOP_COLLIDER_OFFSET;
    }

    Vector3 ForwardOffset()
    {
        return GetCurrentHorizontalDirectionFloat()*Vector3.right*UPDATE_LOOP_COLLIDER_OFFSET;
    }

    /// <summary>
    /// Counts as moving through water above 0.2 horizontally, or above 0.2 vertically while
    /// airborne.
    /// </summary>
    bool MovingThroughWater()
    {
        return isInWater && (Mathf.Abs(Collider.Velocity.x) > 0.2f || (Mathf.Abs(Collider.Velocity.y) > 0.2f && !collisionState.IsGrounded()));
    }

    /// <summary>
    /// True only on the first frame of Falling, since previousState is recorded at the end of each
    /// Tick.
    /// </summary>
    bool StartedFalling()
    {
        return state == CharacterState.Falling && previousState != CharacterState.Falling;
    }

    void PlayVoiceEffect(SAEffect effect)
    {
        PlayEffectWithoutOverlap(effect, ref voiceEffectPlayId);
    }

    /// <summary>
    /// Replays only when the tracked effect has played longer than the delay or TimeForEffect
    /// reports -1 for it.
    /// </summary>
    void PlayEffectWithReplayDelay(SAEffect effect, ref int playId, float duration)
    {
        var soundTime = Jellies.Audio.TimeForEffect(playId);
        if (soundTime > duration || soundTime == -1)
        {
            PlayEffectWithoutOverlap(effect, ref playId);
        }
    }

    /// <summary>
    /// Stops the previous effect on the same play id before starting the new one, so these slots
    /// never overlap.
    /// </summary>
    void PlayEffectWithoutOverlap(SAEffect effect, ref int playId)
    {
        if (playId != -1)
        {
            Jellies.Audio.StopEffectByPlayId(playId);
        }
        var source = Jellies.Audio.PlayEffect(effect);
        if (source != null)
        {
            playId = source.PlayID;
        }
    }

    /// <summary>
    /// Bounce sounds play on the frame after lastBounceFrame.
    /// </summary>
    private bool BounceStartedLastFrame()
    {
        return Time.frameCount == lastBounceFrame + 1;
    }

    void PlaySounds()
    {
        if (WantsDanceMusic())
        {
            Jellies.MusicManager.ShouldPlayDanceMusic();
        }
        // The tap sound waits until the previous tap sound finished and plays even when the
        // character is off screen.
        if (shouldPlaySelect) 
        {
            if (tappedEffectPlayId == -1 || !Jellies.Audio.IsEffectPlaying(tappedEffectPlayId))
            {
                shouldPlaySelect = false;
                var source = Jellies.Audio.PlayEffect(tappedSound);
                if (source != null)
                {
                    tappedEffectPlayId = source.PlayID;
                }
            }
        }

        // Every sound below requires the character's pivot to be on screen.
        if (!IsVisible()) return;

        if (shouldPlayOpenMouthSound)
        {
            shouldPlayOpenMouthSound = false;
            PlayVoiceEffect(openMouthSound);
        }

        if (shouldPlayFootstepSound)
        {
            shouldPlayFootstepSound = false;
            if (state == CharacterState.Crouching)
            {
                Jellies.Audio.PlayEffect(crawlSound);
            }
            else if (isDancing)
            {
                Jellies.Audio.PlayEffect(danceFootstepSound);
            }
            else if (isStuck)
            {
                Jellies.Audio.PlayEffect(SingleMasterBehaviour<JelliesAudioHubGame>.Instance.StickingOnStickyJelly);
            }
            else
            {
                Jellies.Audio.PlayEffect(footstepSound);
            }
            if (steppedOnGrass)
            {
                Jellies.Audio.PlayEffect(SingleMasterBehaviour<JelliesAudioHubGame>.Instance.FootstepsOnGrass);
            }
        }

        if (shouldPlayClimbingHandGrabSound)
        {
            shouldPlayClimbingHandGrabSound = false;
            Jellies.Audio.PlayEffect(climbingGrabSound);
        }

        if (shouldPlayClimbObjectFootSound)
        {
            shouldPlayClimbObjectFootSound = false;
            Jellies.Audio.PlayEffect(climbObjectFootSound);
        }

        if (shouldPlayClimbObjectHandSound)
        {
            shouldPlayClimbObjectHandSound = false;
            Jellies.Audio.PlayEffect(climbObjectHandSound);
        }

        if (shouldPlayArmFlapSound)
        {
            shouldPlayArmFlapSound = false;
            Jellies.Audio.PlayEffect(armFlapSound);
        }

        // Surprise plays only when a fall starts shortly after a nearby jelly was removed.
        if (StartedFalling() && jellyWasRemovedNearby > 0)
        {
            PlayVoiceEffect(surprisedSound);
            jellyWasRemovedNearby = 0;
        }

        if (shouldPlayGreetingSound)
        {
            shouldPlayGreetingSound = false;
            PlayVoiceEffect(greetingSound);
        }

        if (climbToJumpHappenedThisFrame)
        {
            climbToJumpHappenedThisFrame = false;
            PlayVoiceEffect(climbingEndJumpSound);
        }

        if (climbStartedThisFrame)
        {
            climbStartedThisFrame = false;
            PlayVoiceEffect(climbingStartSound);
        }

        if (LandedThisFrame())
        {
            PlayVoiceEffect(landingSound);
        }

        if (PunchingStartedThisFrame())
        {
            PlayVoiceEffect(punchSound);
        }

        if (JumpStartedThisFrame())
        {
            PlayVoiceEffect(isInWater ? jumpWaterSound : jumpSound);
            jumpInWaterSoundOn = false;
        }

        // A normal bounce on an object plays the object's trigger sound; a normal bounce on a
        // jelly or a super bounce plays the hub sound, at most once per 0.15 s.
        if (BounceStartedLastFrame())
        {
            if (bounceType == BounceType.Normal)
            {
                if (bounceObject != null)
                {
                    if (bounceObject.CurrentView != null)
                    {
                        Jellies.Audio.PlayEffect(bounceObject.CurrentView.TriggerSound);
                    }
                    bounceObject = null;
                }
                else
                {
                    PlayEffectWithReplayDelay(SingleMasterBehaviour<JelliesAudioHubGame>.Instance.BounceOnBouncyJelly, ref bounceEffectPlayId, BOUNCE_SOUND_REPLAY_DELAY);
                }
            }
            else
            {
                PlayEffectWithReplayDelay(SingleMasterBehaviour<JelliesAudioHubGame>.Instance.BounceOnSuperBouncyJelly, ref bounceEffectPlayId, BOUNCE_SOUND_REPLAY_DELAY);
            }
        }

        if (wasStuck && !isStuck)
        {
            Jellies.Audio.PlayEffect(SingleMasterBehaviour<JelliesAudioHubGame>.Instance.ReleasedFromStickyJelly);
        }
        else if (!wasStuck && isStuck)
        {
            Jellies.Audio.PlayEffect(SingleMasterBehaviour<JelliesAudioHubGame>.Instance.StickingOnStickyJelly);
            PlayVoiceEffect(gruntSound);
        }
        // Each new move attempt while stuck repeats the sticking sound.
        if (isStuck && IsNewMoveRequested())
        {
            Jellies.Audio.PlayEffect(SingleMasterBehaviour<JelliesAudioHubGame>.Instance.StickingOnStickyJelly);
        }

        if (MovingThroughWater())
        {
            isInWaterSoundSource = Jellies.Audio.PlayLoop(SingleMasterBehaviour<JelliesAudioHubGame>.Instance.MovingThroughWater, isInWaterSoundSource);
        }

        // Entering water while falling splashes at the feet; leaving it splashes at the feet when
        // rising or at the head when sinking.
        if (!wasInWater && isInWater)
        {
            Jellies.Audio.PlayEffect(SingleMasterBehaviour<JelliesAudioHubGame>.Instance.EnteringWater);
            var position = Collider.Position;
            if (Collider.Velocity.y < 0)
            {
                position.y = Collider.Bounds.yMin;
                Jellies.Particles.FireEffect(ref Jellies.Particles.WaterSplash, position, Quaternion.Euler(270, 0, 0));
            }
        }
        else if (wasInWater && !isInWater)
        {
            Jellies.Audio.PlayEffect(SingleMasterBehaviour<JelliesAudioHubGame>.Instance.ExitingWater);
            var position = Collider.Position;
            if (Collider.Velocity.y > 0)
            {
                position.y = Collider.Bounds.yMin;
                Jellies.Particles.FireEffect(ref Jellies.Particles.WaterSplash, position, Quaternion.Euler(270, 0, 0));
            }
            else if (Collider.Velocity.y < 0)
            {
                position.y = Collider.Bounds.yMax;
                Jellies.Particles.FireEffect(ref Jellies.Particles.WaterSplash, position, Quaternion.Euler(90, 0, 0));
            }
        }

        // A conveyor pushing left or up loops the left sound; otherwise right or down loops the
        // right sound.
        if (conveyorVector.X < 0 || conveyorVector.Y > 0)
        {
            conveyorLeftSoundSource = Jellies.Audio.PlayLoop(SingleMasterBehaviour<JelliesAudioHubGame>.Instance.ConveyorLeft, conveyorLeftSoundSource);
        }
        else if (conveyorVector.X > 0 || conveyorVector.Y < 0)
        {
            conveyorRightSoundSource = Jellies.Audio.PlayLoop(SingleMasterBehaviour<JelliesAudioHubGame>.Instance.ConveyorRight, conveyorRightSoundSource);
        }
    }

    /// <summary>
    /// True only on the first frame of a move, when the previous frame's action type differs.
    /// </summary>
    bool IsNewMoveRequested()
    {
        return (pendingAction.Type == CharacterActionType.MoveLeft || pendingAction.Type == CharacterActionType.MoveRight) && 
            lastAction.Type != pendingAction.Type;
    }

    /// <summary>
    /// Looks for a transport jelly in the full bounds shifted by offset.
    /// </summary>
    bool IsJellyAtOffsetTransport(Vector3 offset)
    {
        jellyBehaviourCollector.Reset();
        collisionRealm.CollisionSystem.VisitCollidersWithinRect(fullBounds.Translate((Vector2)(transform.position + offset)), CollisionLayerMask.CharacterLayerMask, jellyBehaviourCollector);
        return jellyBehaviourCollector.Contains(JellyBehaviour.Transport);
    }

    /// <summary>
    /// The probe is the full bounds moved 0.5 toward the wall or ceiling held.
    /// </summary>
    void CheckClimbCollisions(Vector3 offset)
    {
        jellyControllerCollector.Reset();
        collisionRealm.CollisionSystem.VisitCollidersWithinRect(fullBounds.Translate((Vector2) (transform.position + offset)), CollisionLayerMask.CharacterLayerMask, jellyControllerCollector);
        for (int i = 0; i < jellyControllerCollector.Count; ++i)
        {
            var jelly = jellyControllerCollector[i];
            var jellyBehaviour = Jelly.GetFirstBehaviour(jelly.Jelly.CompoundType);
            if (jellyBehaviour == JellyBehaviour.Crumbling)
            {
                collisionRealm.CrumbleManager.CrumbleAt(jelly.Position);
            }
            else if (jellyBehaviour == JellyBehaviour.Bouncy || jellyBehaviour == JellyBehaviour.SuperBouncy)
            {
                var superBouncy = jellyBehaviour == JellyBehaviour.SuperBouncy;
                var bounceType = superBouncy ? BounceType.Super : BounceType.Normal;
                // Wall contact bounces sideways; ceiling contact bounces vertically, passing true
                // for the up argument.
                if (offset.x != 0)
                {
                    BounceHorizontal(jelly, bounceType);
                }
                else
                {
                    BounceVertical(true, bounceType);
                }
            }
            else if (jellyBehaviour == JellyBehaviour.ConveyorUL ||
                        jellyBehaviour == JellyBehaviour.ConveyorDR)
            {
                var right = jellyBehaviour == JellyBehaviour.ConveyorDR;
                // On a ceiling (offset.x 0) DR pushes right and UL left; on a wall DR pushes down
                // and UL up.
                conveyorVector += offset.x == 0 ? (right ? Vector2i.right : -Vector2i.right) :
                                                  (right ? -Vector2i.up : Vector2i.up);
            }
            else if (jellyBehaviour == JellyBehaviour.Magic)
            {
                touchingMagic = true;
                magicJellyPosition = jelly.Position;
            }
        }
        jellyControllerCollector.ReleaseJellyControllers();
    }

    /// <summary>
    /// Clears per-frame flags that contacts set again each frame; collisionState is zeroed, so the
    /// Foot flag must be set anew by OnCollide.
    /// </summary>
    void ResetStates()
    {
        shouldTeleport = false;
        pendingAction = new CharacterAction();
        didBounce = false;
        steppedOnGrass = false;
        // A greeting stays queued only while the character is off screen; a visible one had its
        // chance this frame.
        shouldGreet = !IsVisible() && shouldGreet;
        if (jellyWasRemovedNearby > 0)
        {
            jellyWasRemovedNearby--;
        }
        isStuck = false;
        wasTeleported = false;
        touchingMagic = false;
        touchingDance = false;
        conveyorVector = Vector2i.zero;
        collisionState = 0;

        // The platform link lapses 0.2 s after the last platform contact.
        if (Time.time - lastOnMovingPlatform > MOVING_PLATFORM_TIMEOUT)
        {
            DetachFromMovingPlatform();
        }
    }

    void UpdateWorldInteractions()
    {
        if (state == CharacterState.Punching)
        {
            if (IsPunchingFirstJelly())
            {
                // Cells ahead in the facing direction at 0.5 and 1.5 above the pivot, the foot and
                // head cells.
                collisionRealm.JellyManager.RemoveJellyAtPosition(Collider.Position + new Vector2(GetCurrentHorizontalDirectionFloat(), 0.5f));
            }
            if (IsPunchingSecondJelly())
            {
                collisionRealm.JellyManager.RemoveJellyAtPosition(Collider.Position + new Vector2(GetCurrentHorizontalDirectionFloat(), 1.5f));
            }
        }

        // Becoming stuck splashes and stops the character; breaking free or trying a new move
        // splashes again.
        if (!wasStuck && isStuck)
        {
            Jellies.Particles.FireEffect(ref Jellies.Particles.StuckSplat, Collider.Position);
            Collider.Velocity = Vector2.zero;
        }
        else if ((wasStuck && !isStuck) || (isStuck && IsNewMoveRequested()))
        {
            Jellies.Particles.FireEffect(ref Jellies.Particles.StuckSplat, Collider.Position);
        }
        if (!wasTouchingMagic && touchingMagic)
        {
            Jellies.MagicManager.StartMagic(magicJellyPosition);
        }
    }

    /// <summary>
    /// Snapshots this frame's values for the next frame's edge checks (landing, fall start, water
    /// entry, sticky, magic, new move).
    /// </summary>
    void RecordPreviousStates()
    {
        wasInWater = isInWater;
        wasStuck = isStuck;
        lastAction = pendingAction;
        wasTouchingMagic = touchingMagic;
        previousState = state;
    }

    // Events

    public void MakeCameraFollowThis()
    {
        // Already followed: selection and camera stay as they are.
        if (SingleMasterBehaviour<GameCamera>.Instance.GetFollowedObject() == this) return;

        // Selection moves here only in character control mode, and only when no selected
        // character is being dragged.
        if (Jellies.InputManager.Mode == WorldInputMode.CharacterControl && (Jellies.GuiManager.GetSelectedCharacter() == null || !Jellies.GuiManager.GetSelectedCharacter().IsBeingDragged()))
        {
            Jellies.GuiManager.OnCharacterSelected(this);
        }
        SingleMasterBehaviour<GameCamera>.Instance.SetFollowedObject(this, new Vector2(0, 1));
    }

    public void OnContextActionStopped()
    {
        // Pushing the last stroke 0.4 s back ends the cooldown at once and also makes
        // SwimJumpValid fail, so no stroke is pending.
        lastPerformedSwimTime -= minimumTimeBetweenWaterJumps;
    }

    public CharacterActionType GetContextualActionType()
	{
        CharacterActionType retval = CharacterActionType.None;
        // No action during a swing-up, a punch or the frame a teleport finished.
        if (!(state == CharacterState.SwingingUp || state == CharacterState.Punching || wasTeleported))
        {
            // Priority: climb up, then drop from a wall or ceiling, then swim (after the 0.4 s
            // cooldown), then jump while not falling or within the grace frames.
            if (isOverClimbable && IsClimbableAbove() &&
                !ShouldClimbRoof() && !IsTouchingClimbingCharacter())
			{
				retval = CharacterActionType.ClimbUp;
			}
            else if (state == CharacterState.ClimbingCeiling || state == CharacterState.ClimbingWall)
			{
				retval = CharacterActionType.Drop;
			}
			else if (isInWater)
			{
				var deltaTime = Time.time - lastPerformedSwimTime;
				bool swimIsAvailable = deltaTime > minimumTimeBetweenWaterJumps;
				if (swimIsAvailable)
				{
					retval = CharacterActionType.Swim;
				}
			}
			else if (state != CharacterState.Falling || IsWithinJumpGrace())
			{
                retval = CharacterActionType.Jump;
            }
        }
        return retval;
	}

    /// <summary>
    /// True on the first Normal frame after Falling.
    /// </summary>
    bool LandedThisFrame()
    {
        return state == CharacterState.Normal && previousState == CharacterState.Falling;
	}

    static bool IsJellyGrass(Jelly jelly)
    {
        // Grass counts only when it is the jelly's single filled type.
        return jelly.CompoundType.FilledCount == 1 && jelly.CompoundType.IndexOf(JellyType.Grass) != -1;
    }

    void BounceVertical(bool up, BounceType bounceType)
    {
        bool isSuper = bounceType == BounceType.Super;
        var factor = isSuper ? 1.75f : 1.0f;
        // Particles only when more than 5 frames have passed since the previous bounce.
        if (Time.frameCount - lastBounceFrame > 5)
        {
            if (isSuper)
            {
                Jellies.Particles.FireEffect(ref Jellies.Particles.SuperBoomBounce, (Vector3)Collider.Position - Vector3.forward);
            }
            else
            {
                Jellies.Particles.FireEffect(ref Jellies.Particles.BoomBounce, (Vector3)Collider.Position - Vector3.forward);
            }
        }

        // The up branch pushes down at -10 (super -17.5); a crouching character gets only -0.1.
        if (up)
        {
            Collider.Velocity = new Vector2(0, (state == CharacterState.Crouching ? -0.1f : -10f) * factor);
        }
        else
        {
            // Otherwise the character is thrown forward at 6 and up at 12, or 21 for super bounce,
            // since the factor scales only the vertical part.
            Collider.Velocity = new Vector2(GetCurrentHorizontalDirectionFloat() * 6f, state == CharacterState.Crouching ? -0.1f : (up ? -10f : 12f) * factor);
        }

        BounceCommon(bounceType);
    }

    void BounceHorizontal(IColliderOwner bounceColliderOwner, BounceType bounceType)
    {
        bool isSuper = bounceType == BounceType.Super;
        var factor = isSuper ? 1.75f : 1.0f;
        // Reverses facing before the launch, so the 6 units of sideways speed point away from the
        // bouncy side.
        CurrentHorizontalDirection = (HorizontalDirection) (GetCurrentHorizontalDirectionFloat() * -1.0f);

        // Skips the particle only when a bounce already happened this frame.
        if (Time.frameCount - lastBounceFrame > 0)
        {
            if (isSuper)
            {
                Jellies.Particles.FireEffect(ref Jellies.Particles.SuperBoomBounce, (Vector3)bounceColliderOwner.Collider.Bounds.center - Vector3.forward);
            }
            else
            {
                Jellies.Particles.FireEffect(ref Jellies.Particles.BoomBounce, (Vector3)bounceColliderOwner.Collider.Bounds.center - Vector3.forward);
            }
        }
        // Steering is then disabled for 0.28 s so the launch is not cancelled by held input.
        Collider.Velocity = new Vector2(GetCurrentHorizontalDirectionFloat() * 6f, (state == CharacterState.Crouching ? -0.1f : 12f) * factor);
        disableAirControlTime = Time.time;
        disableAirControlDuration = BOUNCE_DISABLE_AIR_CONTROL_DURATION;

        BounceCommon(bounceType);
    }

    /// <summary>
    /// Marks the bounce for this frame's transitions and next frame's sound, and notifies the
    /// bounced object if one was recorded.
    /// </summary>
    void BounceCommon(BounceType bounceType)
    {
        this.bounceType = bounceType;
        lastBounceFrame = Time.frameCount;
        didBounce = true;
        if (bounceObject != null)
        {
            bounceObject.BounceTrigger();
        }
    }

    /// <summary>
    /// True for 3 frames after an upward teleport exit was blocked.
    /// </summary>
    bool HasExitedTeleportUpwards()
    {
        return Time.frameCount - exitTeleportUpFrame < EXIT_TELEPORT_UP_DURATION;
    }

    void ProcessCollisionWithJellyBehaviour(IColliderOwner collidedWithOwner, JellyBehaviour jellyBehaviour, Vector2 collisionDirection, Vector2 collisionPosition)
    {
        // The code treats direction.y < 0 as contact with something below (OnCollide sets Foot
        // then) and y > 0 as contact above.
        bool up = collisionDirection.y < 0;
        bool down = collisionDirection.y > 0;

        Vector2 posDiff = Collider.Position - collidedWithOwner.Collider.Position;
        var dx = posDiff.x;

        switch (jellyBehaviour)
        {
            case JellyBehaviour.Crumbling:
                if (up)
                {
                    collisionRealm.CrumbleManager.CrumbleAt(collisionPosition);
                }
                break;
            case JellyBehaviour.Transport:
                if (HasExitedTeleportUpwards() && collisionDirection.y < 0)
                {
                    // do nothing: due to the rounding sometimes after coming out of cannon
                    // for one frame character enters the transport from the bottom, and then immediately 
                    // goes back again creating a strange fluffy half-jump
                }
                else
                {
                    shouldTeleport = true;
                    teleportPosition = collisionPosition;
                    teleportDirection = collisionDirection;
                }
                break;
            case JellyBehaviour.Sticky:
                // Sticky holds only when standing on it with the character's horizontal offset
                // from the jelly strictly between 0 and 1.
                if (up && dx > 0 && dx < 1)
                {
                    isStuck = true;
                }
                break;
            case JellyBehaviour.Bouncy:
            case JellyBehaviour.SuperBouncy:
                // Non-object owners leave bounceObject null, which selects the jelly bounce sound.
                bounceObject = collidedWithOwner as JObject;
                var superBouncy = jellyBehaviour == JellyBehaviour.SuperBouncy;
                var bounceType = superBouncy ? BounceType.Super : BounceType.Normal;
                if (!didBounce)
                {
                    // left-right collision should have priority over UpDown, because when bouncing on the corner
                    // of two objects while falling - character should be bounced to go to side, and not up
                    if (collisionDirection.x != 0)
                    {
                        BounceHorizontal(collidedWithOwner, bounceType);
                    }
                    else
                    {
                        BounceVertical(down, bounceType);
                    }
                    if (state != CharacterState.Crouching)
                    {
                        // otherwise character could pop a little in the air
                        collisionState &= ~CollisionState.Foot;
                    }
                }
                break;
            case JellyBehaviour.Magic:
                touchingMagic = true;
                magicJellyPosition = collisionPosition;
                break;
            case JellyBehaviour.ConveyorUL:
            case JellyBehaviour.ConveyorDR:
                if (up)
                {
                    var right = jellyBehaviour == JellyBehaviour.ConveyorDR;
                    conveyorVector += right ? Vector2i.right : -Vector2i.right;
                }
                break;
            case JellyBehaviour.Dance:
                // A dance contact from below, while not stuck last frame, lights the floor cell
                // with two effects at z 1 and -1.
                if (up && !wasStuck)
                {
                    touchingDance = true;
                    var spotLightPosition = collisionPosition + new Vector2(0.5f, 1);
                    Jellies.Particles.FireEffect(ref Jellies.Particles.DanceSpotlight, Vec3.New(spotLightPosition, 1));
                    Jellies.Particles.FireEffect(ref Jellies.Particles.DanceBlockHighlight, Vec3.New(spotLightPosition, -1));
                }
                break;
        }
    }

    // Second OnCollide because IColliderOwner
    public void OnCollide(IColliderOwner owner, Vector2 direction)
    {
        // Collision callback: applies object face behaviours, platform attachment, ground contact,
        // velocity projection and jelly behaviours for one contact.
        var up = direction.y < 0;
        var down = direction.y > 0;

        // Check for object jelly behaviours
        var jObject = owner as JObject;
        if (jObject != null)
        {
            // A face behaviour applies only when the object extends past the character by more
            // than 0.05 on that side and the contact direction matches; an object to the right
            // uses its LeftBehaviour, the face actually touched.
            var epsilon = 0.05f;
            bool jBottom = jObject.Collider.Bounds.yMax > Collider.Bounds.yMax + epsilon && direction.y == 1f;
            bool jTop = jObject.Collider.Bounds.yMin < Collider.Bounds.yMin - epsilon && direction.y == -1f;
            bool jLeft = jObject.Collider.Bounds.xMin < Collider.Bounds.xMin - epsilon && direction.x == -1f;
            bool jRight = jObject.Collider.Bounds.xMax > Collider.Bounds.xMax + epsilon && direction.x == 1f;
            if (jTop && jObject.Blueprint.TopBehaviour != JellyBehaviour.None) 
            {
                ProcessCollisionWithJellyBehaviour(owner, jObject.Blueprint.TopBehaviour, direction, jObject.GridPosition.ToVector2());
            } 
            else if (jBottom && jObject.Blueprint.BottomBehaviour != JellyBehaviour.None) 
            {
                ProcessCollisionWithJellyBehaviour(owner, jObject.Blueprint.BottomBehaviour, direction, jObject.GridPosition.ToVector2());
            } 
            else if (jRight && jObject.Blueprint.LeftBehaviour != JellyBehaviour.None) 
            {
                ProcessCollisionWithJellyBehaviour(owner, jObject.Blueprint.LeftBehaviour, direction, jObject.GridPosition.ToVector2());
            }
            else if (jLeft && jObject.Blueprint.RightBehaviour != JellyBehaviour.None) 
            {
                ProcessCollisionWithJellyBehaviour(owner, jObject.Blueprint.RightBehaviour, direction, jObject.GridPosition.ToVector2());
            }
            // Non-blocking objects only trigger behaviours; no ground contact or velocity change
            // follows.
            if (jObject.Blueprint.ColliderBehaviour != JObjectBlueprint.CollisionBehaviour.Blocking)
            {
                return;
            }
        }

        var movingPlatform = owner as MovingPlatform;
        if (movingPlatform != null)
        {
            if (up)
            {
                var epsilon = 0.05f;
                // Attaches only when the platform lies below the character's bottom by more than
                // 0.05.
                bool jBottom = owner.Collider.Bounds.yMin < Collider.Bounds.yMin - epsilon;
                if (jBottom)
                {
                    AttachToMovingPlatform(movingPlatform);
                }
            }
        }

        var jellyController = owner as JellyController;

        // Normal ground detection
        if (up)
        {
            // After a bounce, ground contact counts only once the character is no longer rising.
            if (!didBounce || (didBounce && Collider.Velocity.y <= 0))
            {
                collisionState = collisionState.SetFlag(CollisionState.Foot, true);
                if (jellyController != null && IsJellyGrass(jellyController.Jelly))
                {
                    steppedOnGrass = true;
                }
            }
        }
        else if (down)
        {
            // A contact above ends the upward jump phase.
            SetJumpingUp(false);
        }

        // Vertical contacts, and side contacts while descending, remove the velocity part pointing
        // into the contact unless a bounce happened this frame. Example: direction (0, -1),
        // velocity (3, -5): dot is 5, result (3, 0).
        if (direction.x == 0 || Collider.Velocity.y < 0)
        {
            if (!didBounce)
            {
                Collider.Velocity -= Math.Max(0, Vector2.Dot(direction, Collider.Velocity)) * direction;
            }
        }

        // Only the first behaviour of the jelly's compound type is applied.
        if (jellyController != null)
        {
            var behaviour = Jelly.GetFirstBehaviour(jellyController.Jelly.CompoundType);
            ProcessCollisionWithJellyBehaviour(owner, behaviour, direction, jellyController.Position);
        }
    }

    public void PerformAction(CharacterAction action)
    {
        Jellies.TutorialManager.SetInteractedWithCharacter();
        // The queued action is kept when it reports higher priority than the new one; otherwise
        // the new one replaces it.
        if (!pendingAction.IsHigherPriorityThan(action))
        {
            pendingAction = action;
        }
    }

    public void TeleportTo(Vector2 pos, Vector2 direction)
    {
        // The object is activated first because Unity coroutines cannot start on an inactive game
        // object.
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        StartCoroutine(TeleportToCR(pos, direction));
    }

    IEnumerator TeleportToCR(Vector2 pos, Vector2 direction)
    {
        // Waits for the end of the frame before re-registering the collider and placing the
        // character.
        yield return new WaitForEndOfFrame();
        collisionRealm.CollisionSystem.AddCharacterCollider(Collider);

        // We need to change character position based on chosen direction to avoid clipping.
        // Characters enter teleporters stopped by foot or head, thus they may step out of them in many incorrect ways.

        var offset = Vector2.zero;
        // A sideways exit moves half a width outward and 0.5 down; a downward exit moves one full
        // height down.
        if (direction.x != 0)
        {
            Rect b = Collider.Bounds;
            offset.x = (b.size.x * 0.5f) * direction.x;
            offset.y = -0.5f;
        }
        else if (direction.y < 0 )
        {
            Rect b = Collider.Bounds;
            offset.y = - b.size.y;
        }

        // An upward exit with free space launches at (facing × 4, 10); a blocked one stamps
        // exitTeleportUpFrame so the crouched character can re-enter the transport.
        if (direction.y >= 1 && !CheckHittingHead())
        {
            Collider.Velocity = new Vector2(GetCurrentHorizontalDirectionFloat() * 4, 10);
        }
        else if (direction.y >= 1)
        {
            exitTeleportUpFrame = Time.frameCount;
        }
        else
        {
            Collider.Velocity = Vector2.zero;
        }

        if (SingleMasterBehaviour<GameCamera>.Instance.GetFollowedObject() == this)
        {
            SingleMasterBehaviour<GameCamera>.Instance.StartFollowAnimation();
        }
        var newPos = pos + offset;
        // Rounds y to a whole cell before placing the collider.
        newPos.y = Mathf.Round(newPos.y);
        Collider.Position = newPos;
        isHidden = false;
        View.Show();
        var posParticle = Collider.Position;
        posParticle.y += Collider.Bounds.size.y * 0.5f;
        Jellies.Particles.FireEffect(ref Jellies.Particles.TeleportEnd, posParticle);
        if (direction.x != 0.0f)
		{
            CurrentHorizontalDirection = direction.x > 0 ? HorizontalDirection.Right : HorizontalDirection.Left;
		}
        // The Teleporting state reads this on the next Tick to finish the teleport.
        wasTeleported = true;
    }

    /// <summary>
    /// The view hides at once; the collider is removed and flags cleared at the end of the frame.
    /// </summary>
    public void MakeInvisible()
    {
        View.Hide();
        StopJump();
        StartCoroutine(HideCo());
    }

    IEnumerator HideCo()
    {
        // Clearing and recording states once makes the next edge checks start from a neutral
        // frame; isHidden then stops simulation and position sync.
        yield return new WaitForEndOfFrame();
        collisionRealm.CollisionSystem.RemoveCharacterCollider(Collider);
        ResetStates();
        RecordPreviousStates();
        isHidden = true;
    }

    /// <summary>
    /// Clears the thrust and moves the jump and step-up request times far into the past so neither
    /// validity check passes.
    /// </summary>
    void StopJump()
    {
        jumpStarted = false;
        jumpStartedTime = 0;
        jumpRemaining = 0;
        lastJumpTime = A_LONG_TIME_AGO;
        lastMiniJumpTime = A_LONG_TIME_AGO;
    }

    public void SayHello()
    {
        shouldGreet = true;
    }

    /// <summary>
    /// Updates only the saved realm id and drops the platform link; the collision realm is switched
    /// separately by MoveToCollisionRealm.
    /// </summary>
    public void MoveToRealm(int realmId)
    {
        DetachFromMovingPlatform();
        movingPlatform = null;
        data.CurrentRealm = realmId;
    }

    /// <summary>
    /// Moves the collider registration from the old realm's collision system to the new one.
    /// </summary>
    public void MoveToCollisionRealm(Realm realm)
    {
        if (collisionRealm == realm) return;
        collisionRealm.CollisionSystem.RemoveCharacterCollider(Collider);
        realm.CollisionSystem.AddCharacterCollider(Collider);
        collisionRealm = realm;
    }

    /// <summary>
    /// Releases the camera, touch receiver and collider registration held for this character.
    /// </summary>
    public override void Destroy()
    {
        if (SingleMasterBehaviour<GameCamera>.Instance.GetFollowedObject() == this)
        {
            SingleMasterBehaviour<GameCamera>.Instance.StopFollowing();
        }
        transporter = null;
        TouchInputSystem.system.RemoveReceiver(touchReceiver);
        collisionRealm.CollisionSystem.RemoveCharacterCollider(Collider);
    }

}
