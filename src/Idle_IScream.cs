/*
 * Runs an enemy's idle phase as a loop of wandering near its target and then one of three scoop
 * attacks. The State setter sets up the enemy, its ranged attacks and its animation for each
 * phase. ProcessIdle moves through Idle, Attack_In, Attack and Attack_Out as the wander timer or
 * each animation finishes. The bottom and middle scoops fire through two ranged attacks. The top
 * scoop places floor markers near the target and then raises flake objects at the marked spots.
 * Each frame, Update runs a state machine for every marker slot and flake slot; these share
 * stagger counters and parallel arrays sized in Start from the difficulty-scaled maximum flake
 * count.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Spine.Unity;
using Spine;

public class Idle_IScream : IdleBehaviour
{
    #region VARIABLES	
    /// <summary>
    /// The attack the enemy performs next. ChooseEnemyForNextAttack only draws the first three
    /// values, so No_Scoop comes up only when it is set in the Inspector.
    /// </summary>
    enum EnemyChoice
    {
        Bottom_Scoop,
        Middle_Scoop,
        Top_Scoop,
        No_Scoop
    }

    /// <summary>
    /// Progress of each marker slot, advanced by HandleFloorTargets. Init takes a staggered delay,
    /// Place counts it down and positions the marker, and End waits until the next top scoop resets
    /// the slot.
    /// </summary>
    enum FloorTargetState
    {
        Floor_Init,
        Floor_Place,
        Floor_FadeOut,
        Floor_End
    }

    /// <summary>
    /// Lifecycle of each flake slot, advanced by HandleFlakes: delay, rise, hold, sink, destroy.
    /// End stays idle until the next top scoop's Attack_Out sets the slot back to Flake_Init.
    /// </summary>
    enum FlakeState
    {
        Flake_Init,
        Flake_Up,
        Flake_Wait,
        Flake_Down,
        Flake_Destroy,
        Flake_End,
    }

    [Space]
    [Header("Top Scoop Attack")]
    [Tooltip("Prefab to spawn during the attack")]
    [SerializeField]
    private GameObject flakePrefab;

    [Tooltip("Prefab to spawn when the flake is destroyed")]
    [SerializeField]
    private GameObject onDestroyEffect;

    /// <summary>
    /// Radius around the current target within which PickRandomFlakePosition scatters marker
    /// positions.
    /// </summary>
    [Tooltip("How far from the player will the flakes appear?")]
    [SerializeField]
    private float flakesDistance;

    [Tooltip("For how much time will the flake stay up?")]
    [SerializeField]
    private float minFlakeWaitTime, maxFlakeWaitTime;

    [Tooltip("Min/Max amount of flakes to appear")]
    [SerializeField]
    private ScalingValue minAmountOfFlakes, maxAmountOfFlakes;

    /// <summary>
    /// Choices already used in the current round of the shuffle bag in ChooseEnemyForNextAttack; it
    /// is cleared once it holds three entries.
    /// </summary>
    private readonly List<EnemyChoice> m_spawnedEnemy = new List<EnemyChoice>();
    /// <summary>
    /// Every spawned flake that HandleFlakes has not yet removed. The idle state waits for this
    /// list to be empty before starting another top scoop, and CleanUp destroys whatever is left in
    /// it.
    /// </summary>
    private readonly List<GameObject> m_allFlakes = new List<GameObject>();
    /// <summary>
    /// This array and the per-slot arrays below are allocated in Start with length
    /// RoundToInt(m_calculatedMaxFlakes) and share one index. Slot i of the markers, flake
    /// positions, flakes and cached components all belong together.
    /// </summary>
    private FloorTargetState[] m_floorTargetState;
    private FlakeState[] m_flakeState;
    /// <summary>
    /// Countdowns before each flake rises and before each marker is placed, filled from the two
    /// stagger counters below.
    /// </summary>
    private float[] m_FlakeStartWaitTime;
    private float[] m_FloorTargetStartWaitTime;
    /// <summary>
    /// Remaining hold time of each raised flake, drawn between minFlakeWaitTime and
    /// maxFlakeWaitTime.
    /// </summary>
    private float[] m_randomFlakeWaitTime;
    /// <summary>
    /// Running stagger counters. Each slot entering its Init state takes the current value as its
    /// delay and then adds timeBetweenFlakes, so with the default step the slots get 0, 0.25, 0.5
    /// and so on. Both counters return to 0 when any flake finishes sinking.
    /// </summary>
    private float m_timeBetweenFlakes;
    private float m_timeBetweenFloorTargets;

    [Tooltip("How long to wait before each flake appears?")]
    [SerializeField]
    private float timeBetweenFlakes = 0.25f;

    [Space]
    [Header("Debug")]
    [SerializeField]
    private int m_amountOfFlakes;

    [Space]
    [Header("Movement")]
    [Tooltip("Distance in X and Y from the player when approaching for attack")]
    [SerializeField]
    private float targetPosDistance = 150;

    /// <summary>
    /// Vertical offset that ChooseTargetCoords adds to, or subtracts from, the target's position.
    /// </summary>
    [SerializeField]
    private float targetPosHeight;

    /// <summary>
    /// Angle in degrees from the target to this enemy. IsEnemyOnTheLeft and IsEnemyAtTheBottom
    /// write it and ChooseTargetCoords reads it: 0 is straight above, 90 is right, -90 is left and
    /// ±180 is below.
    /// </summary>
    private float m_EnemyAngle;
    /// <summary>
    /// Seconds until ChooseTargetCoords picks a new wander destination. It starts at 0, so the
    /// first idle frame picks one.
    /// </summary>
    private float m_updateTimer;
    private Vector2 m_targetPos, m_randomPos, m_enemyDirection;

    [Tooltip("Max time I spend wandering between attacks")]
    [SerializeField]
    private ScalingValue wanderTimeMin;
    [SerializeField]
    private ScalingValue wanderTimeMax;

    [Tooltip("Screen shake value for when flakes come up")]
    [SerializeField]
    private float screenShake = 8.0f;

    [Space]
    [Header("Bottom/Middle Scoop Attacks")]
    [Tooltip("Which ranged attack should be enabled?")]
    [SerializeField]
    private RangedAttack[] myRangedAttacks;

    /// <summary>
    /// Where each marker landed; the flake in the same slot spawns at this spot.
    /// </summary>
    private Vector2[] m_flakePosition;
    private FloorTarget[] m_floorTarget;
    private GameObject[] m_Flakes;
    /// <summary>
    /// Components cached per flake in Flake_Init, so later flake states do not search the hierarchy
    /// every frame.
    /// </summary>
    private Spine.AnimationState[] m_spineAnim;
    private CapsuleCollider2D[] m_Collider;
    private Light[] m_Light;
    private EnemyEnvironmentDamage[] m_envDamage;
    private BulletCollision[] m_flakeBulletCollision;

    /// <summary>
    /// Difficulty-scaled copies of the ScalingValue settings, computed once in Start and serialized
    /// so they show in the Inspector.
    /// </summary>
    [Space]
    [SerializeField]
    private float m_calculatedWanderTimeMin;
    [SerializeField]
    private float m_calculatedWanderTimeMax;

    [Space]
    [SerializeField]
    private float m_calculatedMinFlakes;
    [SerializeField]
    private float m_calculatedMaxFlakes;

    [Space]
    [SerializeField]
    private bool m_forceScoopType;

    /// <summary>
    /// The current attack, read by every state branch. Its default, Bottom_Scoop, is the first
    /// attack unless the Inspector sets another.
    /// </summary>
    [SerializeField]
    private EnemyChoice m_EnemyChoice;
    #endregion VARIABLES

    #region START
    protected override void Start()
    {
        base.Start();
        // The ranges are scaled by the enemy's difficulty before any array is sized from them.
        m_calculatedWanderTimeMin = wanderTimeMin.ScaledValue(_myEnemy.Difficulty);
        m_calculatedWanderTimeMax = wanderTimeMax.ScaledValue(_myEnemy.Difficulty);
        m_calculatedMinFlakes = minAmountOfFlakes.ScaledValue(_myEnemy.Difficulty);
        m_calculatedMaxFlakes = maxAmountOfFlakes.ScaledValue(_myEnemy.Difficulty);

        // Every per-slot array uses the rounded maximum, so a count drawn later always fits. For
        // example, a maximum of 5.6 gives 6 slots.
        m_floorTarget = new FloorTarget[Mathf.RoundToInt(m_calculatedMaxFlakes)];
        m_Flakes = new GameObject[Mathf.RoundToInt(m_calculatedMaxFlakes)];
        m_flakePosition = new Vector2[Mathf.RoundToInt(m_calculatedMaxFlakes)];
        m_flakeState = new FlakeState[Mathf.RoundToInt(m_calculatedMaxFlakes)];
        m_floorTargetState = new FloorTargetState[Mathf.RoundToInt(m_calculatedMaxFlakes)];
        m_randomFlakeWaitTime = new float[Mathf.RoundToInt(m_calculatedMaxFlakes)];
        m_FlakeStartWaitTime = new float[Mathf.RoundToInt(m_calculatedMaxFlakes)];
        m_FloorTargetStartWaitTime = new float[Mathf.RoundToInt(m_calculatedMaxFlakes)];
        // Seeds the shuffle bag with Bottom_Scoop, the default first attack, so the first pick
        // comes from the middle and top scoops only.
        m_spawnedEnemy.Add(EnemyChoice.Bottom_Scoop);
        // The marker stagger starts from the flake counter's initial value of 0.
        m_timeBetweenFloorTargets = m_timeBetweenFlakes;

        m_spineAnim = new Spine.AnimationState[Mathf.RoundToInt(m_calculatedMaxFlakes)];
        m_Collider = new CapsuleCollider2D[Mathf.RoundToInt(m_calculatedMaxFlakes)];
        m_Light = new Light[Mathf.RoundToInt(m_calculatedMaxFlakes)];
        m_envDamage = new EnemyEnvironmentDamage[Mathf.RoundToInt(m_calculatedMaxFlakes)];
        m_flakeBulletCollision = new BulletCollision[Mathf.RoundToInt(m_calculatedMaxFlakes)];

        // One marker is created per slot up front and reused by every top scoop. Place moves it on
        // first use, so the spawn position at the origin is replaced.
        for (int i = 0; i < Mathf.RoundToInt(m_calculatedMaxFlakes); i++)
        {
            GameObject fo = Instantiate(EnemyManager.Instance._floorTarget, Vector3.zero, transform.rotation);
            m_floorTarget[i] = fo.GetComponent<FloorTarget>();
            m_floorTarget[i].Enemy = _myEnemy;
            m_floorTarget[i].Setup();
        }

        CreateNavAgentIfNeeded();
    }
    #endregion START

    #region UPDATE
    protected override void Update()
    {
        base.Update();
        // Both slot machines run on each Update of this component, separately from the idle state
        // machine, so flakes keep their own timing across idle phases.
        HandleFlakes();
        HandleFloorTargets();

        // While the enemy is dazed, every marker is told to fade out.
        if (_myEnemy.State == Enemy.EnemyState.ES_dazed)
        {
            for (int i = 0; i < Mathf.RoundToInt(m_calculatedMaxFlakes); i++)
            {
                if (m_floorTarget[i])
                    m_floorTarget[i].FadeOut();
            }
        }
    }
    #endregion UPDATE

    #region STATES
    protected override IdleState State
    {
        get { return _idleState; }
        // Each case sets up the enemy for the phase being entered and starts its animation before
        // base.State stores the value. Setting the same state again reruns this setup, as the
        // blocked bottom scoop does with IS_Idle.
        set
        {
            switch (value)
            {
                case IdleState.IS_Idle:
                    TurnAgent(true);
                    _myEnemy.DoNotFire(true);
                    _myEnemy.CanBeInterruptedBySuck = true;
                    _myEnemy.CanHitPause = false;
                    _myEnemy.CanKnockBack = true;
                    _myEnemy.FaceTarget();
                    _myEnemyAnimationController.IdleMove();
                    // Each start of the idle phase draws a new wander duration between the scaled
                    // min and max.
                    _stateTimerMax = Random.Range(m_calculatedWanderTimeMin, m_calculatedWanderTimeMax);
                    break;
                case IdleState.IS_Attack_In:
                    switch (m_EnemyChoice)
                    {
                        // All three scoop entries stop the nav agent, pin the move target to the
                        // current spot, and turn off suck interruption and knockback, so the
                        // wind-up plays in place.
                        case EnemyChoice.Bottom_Scoop:
                            TurnAgent(false);
                            _myEnemy.MoveTargetPosition = transform.position;
                            _myEnemy.DoNotFire(true);
                            _myEnemy.CanBeInterruptedBySuck = false;
                            _myEnemy.CanKnockBack = false;
                            _myEnemy.FaceTarget();
                            // Only the ranged attack that matches the scoop stays enabled. The
                            // Unity null checks skip slots with nothing assigned.
                            if (myRangedAttacks[1])
                            {
                                myRangedAttacks[1].enabled = false;
                            }
                            if (myRangedAttacks[0])
                            {
                                myRangedAttacks[0].enabled = true;
                                myRangedAttacks[0].Reset();
                            }
                            _myEnemyAnimationController.PlayAnim("Charge_1_Scoop_Pre");
                            break;
                        case EnemyChoice.Middle_Scoop:
                            TurnAgent(false);
                            _myEnemy.MoveTargetPosition = transform.position;
                            _myEnemy.DoNotFire(true);
                            _myEnemy.CanBeInterruptedBySuck = false;
                            _myEnemy.CanKnockBack = false;
                            _myEnemy.FaceTarget();
                            if (myRangedAttacks[0])
                            {
                                myRangedAttacks[0].enabled = false;
                            }
                            if (myRangedAttacks[1])
                            {
                                myRangedAttacks[1].enabled = true;
                                myRangedAttacks[1].Reset();
                            }
                            _myEnemyAnimationController.PlayAnim("Charge_2_Scoop_Pre");
                            break;
                        case EnemyChoice.Top_Scoop:
                            TurnAgent(false);
                            _myEnemy.MoveTargetPosition = transform.position;
                            _myEnemy.DoNotFire(true);
                            _myEnemy.CanBeInterruptedBySuck = false;
                            _myEnemy.CanKnockBack = false;
                            _myEnemy.FaceTarget();
                            // Flake count for this wave. For example, a range of 3.4 to 5.6 gives
                            // 3 to 6 after rounding.
                            m_amountOfFlakes = Mathf.RoundToInt(Random.Range(m_calculatedMinFlakes, m_calculatedMaxFlakes));
                            // Resetting these slots makes HandleFloorTargets schedule and place a
                            // marker for each one while the wind-up plays.
                            for (int i = 0; i < m_amountOfFlakes; i++)
                            {
                                m_floorTargetState[i] = FloorTargetState.Floor_Init;
                            }
                            _myEnemyAnimationController.PlayAnim("Charge_3_Scoop_Pre");
                            break;
                    }
                    // This runs for every choice, including No_Scoop, which has no setup of its
                    // own.
                    AudioManager.Instance.PlayGhostAttack(_myEnemy);
                    break;
                case IdleState.IS_Attack:
                    switch (m_EnemyChoice)
                    {
                        case EnemyChoice.Bottom_Scoop:
                            _myEnemy.DoNotFire(false);
                            _myEnemyAnimationController.PlayAnim("Charge_1_Scoop");
                            break;
                        case EnemyChoice.Middle_Scoop:
                            _myEnemy.DoNotFire(false);
                            _myEnemyAnimationController.PlayAnim("Charge_2_Scoop");
                            break;
                        case EnemyChoice.Top_Scoop:
                            // The top scoop keeps the ranged attacks from firing; its damage comes
                            // from the flakes.
                            _myEnemy.DoNotFire(true);
                            _myEnemyAnimationController.PlayAnim("Charge_3_Scoop");
                            break;
                    }
                    break;
                case IdleState.IS_Attack_Out:
                    switch (m_EnemyChoice)
                    {
                        case EnemyChoice.Bottom_Scoop:
                            _myEnemy.DoNotFire(true);
                            _myEnemyAnimationController.PlayAnim("Charge_1_Scoop_End");
                            break;
                        case EnemyChoice.Middle_Scoop:
                            _myEnemy.DoNotFire(true);
                            _myEnemyAnimationController.PlayAnim("Charge_2_Scoop_End");
                            break;
                        case EnemyChoice.Top_Scoop:
                            _myEnemy.DoNotFire(true);
                            _myEnemyAnimationController.PlayAnim("Charge_3_Scoop_End");
                            // All flakes spawn together at the recorded marker spots, and
                            // HandleFlakes then staggers when each one rises. The screen shake is
                            // triggered once per flake.
                            for (int i = 0; i < m_amountOfFlakes; i++)
                            {
                                CameraShake.Instance.TriggerShake(screenShake);
                                // Parenting under EnemyManager keeps each flake's position
                                // independent of this enemy's movement.
                                m_Flakes[i] = Instantiate(flakePrefab, m_flakePosition[i], flakePrefab.transform.rotation);
                                m_Flakes[i].transform.SetParent(EnemyManager.Instance.transform);
                                // On its next pass, HandleFlakes picks up the new object in
                                // Flake_Init and gives it a delay.
                                m_flakeState[i] = FlakeState.Flake_Init;
                                m_allFlakes.Add(m_Flakes[i]);
                            }
                            break;
                    }
                    break;
            }
            base.State = value;
        }
    }
    #endregion STATES

    #region PROCESSIDLE
    public override void ProcessIdle()
    {
        base.ProcessIdle();
        switch (State)
        {
            case IdleState.IS_Idle:
                // Re-aims the wander destination about once a second, because ChooseTargetCoords
                // resets the timer to 1.
                if (m_updateTimer <= 0)
                    ChooseTargetCoords();
                else
                    m_updateTimer -= Time.deltaTime;


                if (_stateTimer > _stateTimerMax)
                {
                    // When the wander time runs out, each choice decides whether to start its
                    // wind-up. No_Scoop has no branch, so the enemy keeps wandering.
                    if (m_EnemyChoice == EnemyChoice.Top_Scoop)
                    {
                        //if all flakes are done, then we can start a new attack. Otherwise we wait for the flake to be done
                        if (m_allFlakes.Count == 0)
                            State = IdleState.IS_Attack_In;
                    }
                    else if (m_EnemyChoice == EnemyChoice.Middle_Scoop)
                    {
                        State = IdleState.IS_Attack_In;
                    }
                    else if (m_EnemyChoice == EnemyChoice.Bottom_Scoop)
                    {
                        // If the bottom scoop's attack would be blocked, re-entering Idle draws a
                        // new wander duration instead of attacking.
                        if (myRangedAttacks[0].WillBeBlockedFromFiring)
                        {
                            State = IdleState.IS_Idle;
                        }
                        else
                        {
                            State = IdleState.IS_Attack_In;
                        }
                    }
                }


                break;
            case IdleState.IS_Attack_In:
                // The bottom scoop can still fall back to Idle during its wind-up if firing
                // becomes blocked.
                if (m_EnemyChoice == EnemyChoice.Bottom_Scoop)
                {
                    if (myRangedAttacks[0].WillBeBlockedFromFiring)
                    {
                        State = IdleState.IS_Idle;
                    }
                    else if (_animationFinished)
                    {
                        State = IdleState.IS_Attack;
                    }

                }
                // Any choice moves on to the attack once the wind-up animation finishes.
                if (_animationFinished)
                    State = IdleState.IS_Attack;
                break;
            case IdleState.IS_Attack:
                if (_animationFinished)
                    State = IdleState.IS_Attack_Out;
                break;
            case IdleState.IS_Attack_Out:
                if (_animationFinished)
                {
                    // The return value is not used. The call updates m_EnemyChoice, which the next
                    // change to Attack_In reads.
                    ChooseEnemyForNextAttack();
                    State = IdleState.IS_Idle;
                }
                break;
        }
    }
    #endregion PROCESSIDLE

    #region IDLE
    public override void IdleStarts()
    {
        base.IdleStarts();
        // Going through the setter applies the idle setup and draws the wander time.
        State = IdleState.IS_Idle;

    }

    public override void IdleEnds()
    {
        base.IdleEnds();
    }
    #endregion IDLE

    #region CLEANUP
    public override void CleanUp()
    {
        base.CleanUp();
        // Markers belong to this enemy's slots and are destroyed outright.
        for (int i = 0; i < Mathf.RoundToInt(m_calculatedMaxFlakes); i++)
        {
            if (m_floorTarget[i])
                Destroy(m_floorTarget[i].gameObject);
        }
        for (int i = 0; i < m_allFlakes.Count; i++)
        {
            if (m_allFlakes[i])
            {
                //We spawn the destroy effect prior to destroying the object
                GameObject particle = Instantiate(onDestroyEffect);
                particle.transform.SetParent(EnemyManager.Instance.transform);
                // The effect is placed 50 units above the flake's position.
                particle.transform.position = m_allFlakes[i].gameObject.transform.position + new Vector3(0, 50, 0);
                Destroy(m_allFlakes[i].gameObject);
            }
        }
    }
    #endregion CLEANUP

    #region FLOOR/FLAKES
    /// <summary>
    /// Advances each marker slot of the current wave. Floor_Init claims the next staggered delay.
    /// Floor_Place counts that delay down, drops the marker at a random spot near the target and
    /// records the spot. Floor_End waits until Attack_In resets the slot. With a 0.25 step and the
    /// counter at 0, four markers land at 0, 0.25, 0.5 and 0.75 seconds.
    /// </summary>
    private void HandleFloorTargets()
    {
        for (int i = 0; i < m_amountOfFlakes; i++)
        {
            switch (m_floorTargetState[i])
            {
                case FloorTargetState.Floor_Init:
                    m_FloorTargetStartWaitTime[i] = m_timeBetweenFloorTargets;
                    m_timeBetweenFloorTargets += timeBetweenFlakes;
                    m_floorTargetState[i] = FloorTargetState.Floor_Place;
                    break;
                case FloorTargetState.Floor_Place:
                    m_FloorTargetStartWaitTime[i] -= Time.deltaTime;
                    if (m_FloorTargetStartWaitTime[i] <= 0)
                    {
                        m_floorTarget[i].Place(PickRandomFlakePosition(), 1.5f);
                        // Attack_Out later spawns this slot's flake at the recorded position.
                        m_flakePosition[i] = m_floorTarget[i].transform.position;

                        m_floorTargetState[i] = FloorTargetState.Floor_End;
                    }
                    break;
                case FloorTargetState.Floor_End:

                    break;
            }
        }
    }

    /// <summary>
    /// Advances each flake slot of the current wave through rise, hold and sink. Slots in
    /// Flake_Init wait until Attack_Out has put an object in them, so slots left in the default
    /// state do nothing before the first top scoop.
    /// </summary>
    private void HandleFlakes()
    {
        for (int i = 0; i < m_amountOfFlakes; i++)
        {
            switch (m_flakeState[i])
            {
                case FlakeState.Flake_Init:
                    if (m_Flakes[i] != null)
                    {
                        // Slots initialised in the same frame get delays of 0, one step, two steps
                        // and so on from the running counter.
                        m_FlakeStartWaitTime[i] = m_timeBetweenFlakes;
                        m_flakeState[i] = FlakeState.Flake_Up;
                        m_timeBetweenFlakes += timeBetweenFlakes;

                        m_spineAnim[i] = m_Flakes[i].GetComponentInChildren<SkeletonAnimation>(true).state;
                        m_Collider[i] = m_Flakes[i].GetComponentInChildren<CapsuleCollider2D>(true);
                        m_Light[i] = m_Flakes[i].GetComponentInChildren<Light>(true);
                        m_envDamage[i] = m_Flakes[i].GetComponent<EnemyEnvironmentDamage>();
                        m_flakeBulletCollision[i] = m_Flakes[i].GetComponent<BulletCollision>();
                    }

                    break;

                case FlakeState.Flake_Up:
                    // Once the delay runs out, the marker fades and Up is started once; the name
                    // of the current animation on track 0 shows whether it is already playing.
                    m_FlakeStartWaitTime[i] -= Time.deltaTime;
                    if (m_FlakeStartWaitTime[i] <= 0)
                    {
                        m_floorTarget[i].FadeOut();
                        if (m_spineAnim[i].GetCurrent(0).Animation.Name != "Up")
                        {
                            m_spineAnim[i].SetAnimation(0, "Up", false);
                        }
                        //Turning on the collider and the light of the Flake
                        if (m_spineAnim[i].GetCurrent(0).AnimationTime >= 0.8f)
                        {
                            AudioManager.Instance.PlaySFX(m_Flakes[i].transform, "EnemyAttack_Flake");
                            m_Collider[i].enabled = true;
                            m_Light[i].enabled = true;
                        }
                        // When Up completes, the flake deals its environment damage once, loops
                        // Up_Idle and draws how long to stay raised.
                        if (m_spineAnim[i].GetCurrent(0).IsComplete)
                        {
                            m_envDamage[i].CauseDamage();
                            m_spineAnim[i].SetAnimation(0, "Up_Idle", true);
                            m_randomFlakeWaitTime[i] = Random.Range(minFlakeWaitTime, maxFlakeWaitTime);
                            m_flakeState[i] = FlakeState.Flake_Wait;
                        }
                    }

                    break;
                case FlakeState.Flake_Wait:
                    m_randomFlakeWaitTime[i] -= Time.deltaTime;
                    // A flake also sinks early when its BulletCollision health reaches zero.
                    if (m_randomFlakeWaitTime[i] <= 0 || m_flakeBulletCollision[i].m_health <= 0)
                    {
                        m_flakeState[i] = FlakeState.Flake_Down;
                    }

                    break;
                case FlakeState.Flake_Down:
                    // Down is set once here and the slot moves on at once, so the animation is not
                    // restarted every frame.
                    m_spineAnim[i].SetAnimation(0, "Down", false);
                    m_flakeState[i] = FlakeState.Flake_Destroy;
                    break;

                case FlakeState.Flake_Destroy:
                    //Turning off the collider and the light of the Flake
                    if (m_spineAnim[i].GetCurrent(0).AnimationTime >= 0.2f)
                    {
                        m_Collider[i].enabled = false;
                        m_Light[i].enabled = false;
                    }

                    // When Down completes, the object is destroyed and taken out of m_allFlakes.
                    // Destroy takes effect at the end of the frame, so the reference still matches
                    // for Remove.
                    if (m_spineAnim[i].GetCurrent(0).IsComplete)
                    {
                        AudioManager.Instance.StopSFX(m_Flakes[i].transform);
                        Destroy(m_Flakes[i]);
                        m_allFlakes.Remove(m_Flakes[i]);
                        m_flakeState[i] = FlakeState.Flake_End;
                        // Resetting both stagger counters makes the next wave's delays start again
                        // from 0.
                        m_timeBetweenFlakes = 0;
                        m_timeBetweenFloorTargets = 0;
                    }
                    break;
                case FlakeState.Flake_End:

                    break;
            }
        }
    }

    /// <summary>
    /// Picks a uniformly random point within flakesDistance of the current target and clamps it
    /// into the current room. It then moves the point to the nearest nav mesh position within 50
    /// units if one exists; otherwise it keeps the clamped point.
    /// </summary>
    private Vector2 PickRandomFlakePosition()
    {
        Vector2 randomPosInCircle = Random.insideUnitCircle * flakesDistance + (Vector2)_myEnemy.CurrentTarget.transform.position;
        randomPosInCircle = GameGlobals.Instance.CurrentRoom.ClampToRoom(randomPosInCircle, 0, 0, 0, 0);
        Vector2 pos;
        if (NavMeshUtils2D.ClosestPositionOnNavMesh(randomPosInCircle, 50, out pos))
        {
            randomPosInCircle = pos;
        }
        AWDebug.DrawDebugCross(randomPosInCircle, Color.red, 5);
        return randomPosInCircle;
    }
    #endregion FLOOR/FLAKES

    #region MOVEMENT
    /// <summary>
    /// The direction runs from the target to this enemy, so true means this enemy is left of the
    /// target or exactly level with it horizontally (x of 0). Atan2(x, y) measures the angle
    /// clockwise from straight up and stores it in m_EnemyAngle as a side effect.
    /// </summary>
    private bool IsEnemyOnTheLeft()
    {
        m_enemyDirection = ((Vector2)transform.position - (Vector2)_myEnemy.CurrentTarget.transform.position).normalized;
        m_EnemyAngle = Mathf.Atan2(m_enemyDirection.x, m_enemyDirection.y) * Mathf.Rad2Deg;
        if (m_enemyDirection.x > 0)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Uses the same direction and angle; returns true when this enemy is level with or below the
    /// target.
    /// </summary>
    private bool IsEnemyAtTheBottom()
    {
        m_enemyDirection = ((Vector2)transform.position - (Vector2)_myEnemy.CurrentTarget.transform.position).normalized;
        m_EnemyAngle = Mathf.Atan2(m_enemyDirection.x, m_enemyDirection.y) * Mathf.Rad2Deg;
        if (m_enemyDirection.y > 0)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Picks a wander destination beside the target based on which 90-degree sector around it this
    /// enemy is in. If the first candidate is not inside the room with a 32-unit margin, it uses
    /// the mirrored offset instead. Each candidate is the target's position plus a unit vector
    /// toward the target plus the offset. For example, 300 units left of the target the angle is
    /// -90, giving target + (1, 0) + (-targetPosDistance, targetPosHeight). Angles of exactly 0,
    /// ±45 or ±135 match no sector and keep the previous m_targetPos.
    /// </summary>
    private void ChooseTargetCoords()
    {
        if (IsEnemyOnTheLeft() && m_EnemyAngle < -45f && m_EnemyAngle > -135f)
        {
            m_targetPos = ((Vector2)_myEnemy.CurrentTarget.transform.position - (Vector2)transform.position).normalized + (Vector2)_myEnemy.CurrentTarget.transform.position + new Vector2(-targetPosDistance, targetPosHeight);
            if (!GameGlobals.Instance.Building.CurrentFloor.CurrentRoom.IsInsideRoom(m_targetPos, 32))
            {
                m_targetPos = ((Vector2)_myEnemy.CurrentTarget.transform.position - (Vector2)transform.position).normalized + (Vector2)_myEnemy.CurrentTarget.transform.position + new Vector2(targetPosDistance, targetPosHeight);
            }
        }
        // Right sector: stay to the target's right, or to its left if that point is outside the
        // room.
        if (!IsEnemyOnTheLeft() && m_EnemyAngle > 45f && m_EnemyAngle < 135f)
        {
            m_targetPos = ((Vector2)_myEnemy.CurrentTarget.transform.position - (Vector2)transform.position).normalized + (Vector2)_myEnemy.CurrentTarget.transform.position + new Vector2(targetPosDistance, targetPosHeight);
            if (!GameGlobals.Instance.Building.CurrentFloor.CurrentRoom.IsInsideRoom(m_targetPos, 32))
            {
                m_targetPos = ((Vector2)_myEnemy.CurrentTarget.transform.position - (Vector2)transform.position).normalized + (Vector2)_myEnemy.CurrentTarget.transform.position + new Vector2(-targetPosDistance, targetPosHeight);
            }
        }

        // Lower sector: right of and below the target, or right of and above it if that point is
        // outside the room.
        if (IsEnemyAtTheBottom() && (m_EnemyAngle > 135f || m_EnemyAngle < -135f))
        {
            m_targetPos = ((Vector2)_myEnemy.CurrentTarget.transform.position - (Vector2)transform.position).normalized + (Vector2)_myEnemy.CurrentTarget.transform.position + new Vector2(targetPosDistance, -targetPosHeight);
            if (!GameGlobals.Instance.Building.CurrentFloor.CurrentRoom.IsInsideRoom(m_targetPos, 32))
            {
                m_targetPos = ((Vector2)_myEnemy.CurrentTarget.transform.position - (Vector2)transform.position).normalized + (Vector2)_myEnemy.CurrentTarget.transform.position + new Vector2(targetPosDistance, targetPosHeight);
            }
        }
        // Upper sector: right of and above the target, or right of and below it if that point is
        // outside the room. An angle of exactly 0 fails both comparisons.
        if (!IsEnemyAtTheBottom() && (m_EnemyAngle > 0 && m_EnemyAngle < 45f || m_EnemyAngle < 0 && m_EnemyAngle > -45f))
        {
            m_targetPos = ((Vector2)_myEnemy.CurrentTarget.transform.position - (Vector2)transform.position).normalized + (Vector2)_myEnemy.CurrentTarget.transform.position + new Vector2(targetPosDistance, targetPosHeight);
            if (!GameGlobals.Instance.Building.CurrentFloor.CurrentRoom.IsInsideRoom(m_targetPos, 32))
            {
                m_targetPos = ((Vector2)_myEnemy.CurrentTarget.transform.position - (Vector2)transform.position).normalized + (Vector2)_myEnemy.CurrentTarget.transform.position + new Vector2(targetPosDistance, -targetPosHeight);
            }
        }

        // The chosen point is clamped into the room and moved to the nav mesh within 100 units
        // when possible.
        m_targetPos = GameGlobals.Instance.CurrentRoom.ClampToRoom(m_targetPos, 0, 0, 0, 0);

        Vector2 pos;
        if (NavMeshUtils2D.ClosestPositionOnNavMesh(m_targetPos, 100, out pos))
        {
            m_targetPos = pos;
        }
        // The agent gets the destination only when it is active and on the nav mesh;
        // MoveTargetPosition is set either way.
        if (m_agent.isActiveAndEnabled && m_agent.isOnNavMesh)
        {
            m_agent.destination = m_targetPos;
        }
        _myEnemy.MoveTargetPosition = m_targetPos;

        AWDebug.DrawDebugCross(m_targetPos, Color.cyan, 5);
        m_updateTimer = 1;
    }

    /// <summary>
    /// Draws the next attack from a shuffle bag of the three scoops. It retries until it draws a
    /// scoop not yet used this round, and the bag empties after all three. With the bag seeded by
    /// Bottom_Scoop, the next two picks are Middle and Top in random order; then a new round starts
    /// with any scoop, which may repeat the last one.
    /// </summary>
    private EnemyChoice ChooseEnemyForNextAttack()
    {
        if (m_forceScoopType)
            return m_EnemyChoice;
        if (m_spawnedEnemy.Count == 3)
        {
            m_spawnedEnemy.Clear();
        }
        // The integer overload of Random.Range excludes 3, so only the values 0 to 2 are drawn.
        m_EnemyChoice = (EnemyChoice)Random.Range(0, 3);
        while (m_spawnedEnemy.Contains(m_EnemyChoice))
        {
            m_EnemyChoice = (EnemyChoice)Random.Range(0, 3);
        }
        m_spawnedEnemy.Add(m_EnemyChoice);

        return m_EnemyChoice;
    }
    #endregion MOVEMENT
}
