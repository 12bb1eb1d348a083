/*
 * Animates one jelly eye as a timed state machine. Setting CurrentState plays that state's clip,
 * arms transitionTimer and picks nextState. UpdateAnimations, driven by Tick, switches to
 * nextState once the timer has run out and no clip is playing. From Idle, the next state is drawn
 * from weighted tables that drift toward sleepy choices the longer the eye goes without
 * interaction. Assigning FingerPosition marks the eye as moving, which makes the pupil track that
 * point and pulls the eye back to Idle.
 */
using UnityEngine;

public class JellyEye : MasterBehaviour, IReusable
{
    public enum State
    {
        FollowingFinger,
        Idle,
        Nervous,
        SuspiciousStart,
        Suspicious,
        SuspiciousEnd,
        SleepyStart,
        Sleepy,
        SleepyEnd,
        FallingAsleep,
        Asleep,
        WakingUp,
        FollowCharacter,
    }

    /// <summary>
    /// Seconds without interaction after which SleepyProgress reaches 1; blink timing and Idle's
    /// next-state weights both scale with it.
    /// </summary>
    private const float lastInteractionMaxTime = 5f;
    public Transform EyeRootTrans;
    public Transform EyeLidUpperTrans;
    public Transform EyeLidLowerTrans;
    public Transform PupilTrans;
    private float transitionTimer;
    private float blinkTimer;
    private float lastInteractionTime;
    private State nextState;
    private Animation animation;
    private bool moving;
    private Vector3 parentPosition;
    private Vector2 fingerPosition;

    [HideInInspector] public Vector3 LocalPosition;

    /// <summary>
    /// Each weight table lines up index by index with transitionStates and sums to 1.0; Idle blends
    /// the two tables by SleepyProgress.
    /// </summary>
    private float[] transitionProbabilitiesStoked = new float[]
    {
        0.1f, 0.25f, 0.3f, 0.1f, 0.2f, 0.05f
    };

    private float[] transitionProbabilitiesSleepy = new float[]
    {
        0.1f, 0.1f, 0.05f, 0.05f, 0.5f, 0.2f
    };

    private State[] transitionStates = new State[]
    {
        State.Idle, State.FollowingFinger, State.Nervous, State.SuspiciousStart, State.FallingAsleep, State.SleepyStart
    };

    private int currentLayer = -1;
    private JCharacterId followCharacterId = JCharacterId.NONE;
    /// <summary>
    /// The initializer bypasses the setter, so nextState starts at the enum's first value,
    /// FollowingFinger, and transitionTimer starts at zero. The first Tick that is not moving and
    /// has no clip playing therefore switches to FollowingFinger.
    /// </summary>
    private State currentState = State.Asleep;

    public State CurrentState
    {
        get { return currentState; }
        set
        {
            currentState = value;
            // States that play a clip but set no timer keep the earlier transitionTimer, so they
            // leave as soon as the clip stops if that timer has already run out.
            switch (currentState)
            {
                case State.FollowingFinger:
                    nextState = State.Idle;
                    transitionTimer = Random.Range(2f, 6f);
                    break;
                case State.FollowCharacter:
                    nextState = State.Idle;
                    transitionTimer = Random.Range(4f, 10f);
                    break;
                case State.Nervous:
                    Animation.Play("anim_eyeLookAround");
                    nextState = State.Idle;
                    break;
                case State.SuspiciousStart:
                    Animation.Play("anim_eyeSuspiciousStart");
                    nextState = State.Suspicious;
                    break;
                case State.Suspicious:
                    transitionTimer = Random.Range(1f, 3f);
                    nextState = State.SuspiciousEnd;
                    break;
                case State.SuspiciousEnd:
                    Animation.Play("anim_eyeSuspiciousEnd");
                    nextState = State.Idle;
                    break;
                case State.SleepyStart:
                    Animation.Play("anim_eyeSleepyStart");
                    nextState = State.Sleepy;
                    break;
                case State.Sleepy:
                    transitionTimer = Random.Range(1f, 5f);
                    nextState = State.SleepyEnd;
                    break;
                case State.SleepyEnd:
                    Animation.Play("anim_eyeSleepyEnd");
                    nextState = State.Idle;
                    break;
                case State.FallingAsleep:
                    Animation.Play("anim_eyeDisappear");
                    nextState = State.Asleep;
                    break;
                case State.Asleep:
                    // The eye stays asleep for 20 to 40 seconds per roll and wakes with a 10%
                    // chance; otherwise it re-enters Asleep and rolls again.
                    transitionTimer = Random.Range(20f, 40f);
                    float r = Random.value;
                    nextState = r < 0.1f ? State.WakingUp : State.Asleep;
                    break;
                case State.WakingUp:
                    Animation.Play("anim_eyeAppear");
                    nextState = State.Idle;
                    transitionTimer = 0.5f;
                    break;
                case State.Idle:
                    ResetBlinkTimer();
                    transitionTimer = Random.Range(3, 10f);
                    float randomFloat = Random.value;
                    float probabilityAccumulation = 0.0f;
                    float sleepyProgress = SleepyProgress();
                    // Walks the cumulative blended weights until the random draw falls below the
                    // running sum. With SleepyProgress 0, a draw of 0.3 passes 0.1 and stops at
                    // 0.35 (FollowingFinger). With SleepyProgress 1, it passes 0.1, 0.2, 0.25 and
                    // 0.3 and stops at 0.8 (FallingAsleep). If no entry is chosen, nextState keeps
                    // its previous value.
                    for (int i = 0; i < transitionStates.Length; i++)
                    {
                        probabilityAccumulation +=
                            Mathf.Lerp(transitionProbabilitiesStoked[i], transitionProbabilitiesSleepy[i],
                                sleepyProgress);
                        if (randomFloat < probabilityAccumulation)
                        {
                            nextState = transitionStates[i];
                            break;
                        }
                    }

                    break;
            }
        }
    }

    private Animation Animation
    {
        get
        {
            if (animation == null)
            {
                animation = GetComponent<Animation>();
            }

            return animation;
        }
    }

    public Vector2 FingerPosition
    {
        get { return fingerPosition; }
        set
        {
            fingerPosition = value;
            // The eye counts as moving when the point is more than about 0.032 units (squared
            // distance 0.001) from the eye's unscaled position in XY.
            moving = (fingerPosition - Vec2.New(ParentPosition + LocalPosition)).sqrMagnitude > 0.001f;
        }
    }

    public Vector3 ParentPosition
    {
        get { return parentPosition; }
        set
        {
            parentPosition = value;
            transform.position = ParentPosition + Vec3.UnitaryMul(LocalPosition, DeformScale);
        }
    }

    [HideInInspector] public Vector3 DeformScale = Vector3.one;

    public bool Active
    {
        set
        {
            RecursiveAdditions.PerformActionRecursively(gameObject, (GameObject obj) =>
            {
                Renderer r = obj.GetComponent<Renderer>();
                if (r != null)
                {
                    r.enabled = value;
                }
            }, true);

            // Only turning the eye on changes state, starting the appear clip; turning it off just
            // hides the renderers.
            if (value)
            {
                CurrentState = State.WakingUp;
            }
        }
    }

    public int Layer
    {
        set
        {
            // currentLayer starts at -1, which is never a Unity layer, so the first assignment
            // always applies.
            if (currentLayer == value)
            {
                return;
            }

            currentLayer = value;

            RecursiveGameObjectDelegate d = (GameObject obj) =>
            {
                obj.layer = value;
            };

            RecursiveAdditions.PerformActionRecursively(gameObject, d, true);
        }
    }

    public bool IsDisappearing()
    {
        return CurrentState == State.FallingAsleep || CurrentState == State.Asleep;
    }

	public void Sleep()
	{
		CurrentState = State.FallingAsleep;
	}

    public void FollowCharacter(JCharacterId character)
    {
        followCharacterId = character;
        // Only queues the state; the eye switches once the current state's timer has run out and
        // its clip has finished.
        nextState = State.FollowCharacter;
    }

    private void Blink()
    {
        blinkTimer -= Time.deltaTime;

        if (blinkTimer <= 0)
        {
            Animation.Play("anim_eyeBlink");
            ResetBlinkTimer();
        }
    }

    private void ResetBlinkTimer()
    {
        // Right after an interaction the wait is 0.8 to 2.5 seconds; at full sleepiness it is 1.8
        // to 4.5 seconds.
        blinkTimer = Random.Range(0.8f + SleepyProgress(), 2.5f + 2f * SleepyProgress());
    }

    private float SleepyProgress()
    {
        // Grows linearly from 0 at the last interaction to 1 after lastInteractionMaxTime; 2.5
        // seconds without interaction gives 0.5.
        return Mathf.Clamp01((Time.time - lastInteractionTime) / lastInteractionMaxTime);
    }

    private bool AnimationIsTransitionalState(State state)
    {
        return state == State.SuspiciousEnd ||
               state == State.SleepyEnd ||
               state == State.Nervous ||
               state == State.WakingUp;
    }

    private void LerpDefaultValues()
    {
        // Each frame moves a fraction deltaTime * 10 of the remaining way, so the root and lids
        // ease toward their rest pose, with the lids at +90 and -90 degrees about X.
        float lerpSpeed = 10;

        EyeRootTrans.localRotation = Quaternion.Slerp(EyeRootTrans.localRotation, Quaternion.identity,
            Time.deltaTime * lerpSpeed);
        EyeRootTrans.localPosition = Vector3.Lerp(EyeRootTrans.localPosition, Vector3.zero,
            Time.deltaTime * lerpSpeed);
        EyeRootTrans.localScale = Vector3.Lerp(EyeRootTrans.localScale, Vector3.one, Time.deltaTime * lerpSpeed);

        EyeLidLowerTrans.localRotation = Quaternion.Slerp(EyeLidLowerTrans.localRotation,
            Quaternion.Euler(90, 0, 0), Time.deltaTime * lerpSpeed);

        EyeLidUpperTrans.localRotation = Quaternion.Slerp(EyeLidUpperTrans.localRotation,
            Quaternion.Euler(-90, 0, 0), Time.deltaTime * lerpSpeed);
    }

    private void FollowFingerPosition()
    {
        LerpDefaultValues();

        // Points from the target toward the eye. Each normalized component tilts the pupil by up
        // to 35 degrees: x about the Y axis and y about the X axis.
        Vector2 angle = (Vec2.New(ParentPosition + LocalPosition) - FingerPosition).normalized;

        PupilTrans.localRotation = Quaternion.Slerp(PupilTrans.localRotation,
            Quaternion.Euler(angle.y * 35, angle.x * 35f, 0), Time.deltaTime * 5f);
    }

    private void UpdateAnimations()
    {
        if (!gameObject.activeSelf)
        {
            return;
        }

        transitionTimer -= Time.deltaTime;

        if (!moving)
        {
            if (!Animation.isPlaying && transitionTimer <= 0)
            {
                CurrentState = nextState;
            }

            if (CurrentState == State.Idle)
            {
                LerpDefaultValues();
                Blink();
                PupilTrans.localRotation = Quaternion.Slerp(PupilTrans.localRotation,
                    Quaternion.identity, Time.deltaTime * 5f);
            }
            else if (CurrentState == State.FollowingFinger)
            {
                if (TouchInputSystem.system.HasTouches())
                {
                    // Any layer other than 0 converts the touch with Jellies.GuiManager.Camera;
                    // layer 0 uses the game camera.
                    Camera cameraToUse = gameObject.layer != 0
                        ? Jellies.GuiManager.Camera
                        : SingleMasterBehaviour<GameCamera>.Instance.UnityCamera;
                    FingerPosition = cameraToUse.ScreenToWorldPoint(TouchInputSystem.system.AnyTouch().Position);
                    FollowFingerPosition();
                }
                else
                {
                    // With no touch to follow, zeroing the timer lets the next Tick move on to
                    // nextState as soon as no clip is playing.
                    transitionTimer = 0;
                }
            }
            else if (CurrentState == State.FollowCharacter)
            {
                var cc = Jellies.CharacterManager.GetCharacterController(followCharacterId);
                if (cc != null && cc.View != null && cc.IsVisible())
                {
                    FingerPosition = cc.View.ChestTransform.position;
                    FollowFingerPosition();
                }
                else
                {
                    transitionTimer = 0;
                }
            }
        }
        else
        {
            // Being driven counts as interaction. This resets SleepyProgress, queues Idle and
            // zeroes both timers, so Idle is re-entered as soon as nothing drives the eye and no
            // clip is playing.
            lastInteractionTime = Time.time;
            nextState = State.Idle;
            blinkTimer = 0;
            transitionTimer = 0;
            FollowFingerPosition();
        }
    }
    
    public override void Tick()
    {
        UpdateAnimations();
        // Clearing the flag after UpdateAnimations means FingerPosition assignments made inside
        // UpdateAnimations do not count; only assignments made by other code between Ticks mark
        // the eye as moving.
        moving = false;
        transform.position = ParentPosition + Vec3.UnitaryMul(LocalPosition, DeformScale);
    }

    public void PrepareForReuse()
    {
        // The ParentPosition setter also re-places the transform, so the reused eye starts from
        // these zeroed values.
        LocalPosition = Vector3.zero;
        ParentPosition = Vector3.zero;
    }
}
