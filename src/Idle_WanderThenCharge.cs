/*
 * Drives an enemy that wanders between random room points and periodically charges in a straight
 * line at its latest pick. Start spawns a floor target and a chevron marker from EnemyManager's
 * prefabs, scales wander times and charge speed by difficulty, and makes sure a nav agent exists.
 * The State setter does each state's entry work before passing the value to the base. ProcessIdle
 * moves through wander, charge-up and charge, and returns to wander when the charge point is
 * reached. m_moveTargetPos ties them together: wandering fills it, the charge-up clamps it and
 * shows it with the markers, and the charge drives the enemy to it.
 */
using UnityEngine;

public class Idle_WanderThenCharge : IdleBehaviour
{
    //////////////////////////////////////////////
    // Parameters ////////////////////////////////
    //////////////////////////////////////////////
    #region  Parameters

    [Space(5.0f)]
    [Header("Idle_WanderThenCharge")]
    [Tooltip("Time I spend wandering between charges")]
    public ScalingValue _wanderTimeMin;
    public ScalingValue _wanderTimeMax;
    [Tooltip("How fast do I charge?")]
    public ScalingValue _chargeSpeed;
    private float m_updateTimer;

    private Vector2 _desiredVector;
    private Vector2 _clampedVector;

    [Space(5.0f)]
    [Header("Debug")]
    [SerializeField] private float _calculatedWanderTimeMin;
    [SerializeField] private float _calculatedWanderTimeMax;
    [SerializeField] private float _calculatedChargeSpeed;

    /// <summary>
    /// This is the longest distance a charge covers. A farther pick is pulled back along its
    /// direction to this length when the charge-up begins.
    /// </summary>
    public float _maxChargeDistance = 450;

    private FloorTarget _floorTarget;
    private FloorChevron _floorChevron;
    /// <summary>
    /// Set while wandering and reused as the charge destination, so each charge aims at the most
    /// recent wander point.
    /// </summary>
    private Vector2 m_moveTargetPos;

    #endregion Parameters

    //////////////////////////////////////////////
    // State Machine /////////////////////////////
    //////////////////////////////////////////////
    #region State Machine

    override protected IdleState State
    {
        get
        {
            return _idleState;
        }

        set
        {
            // This switch runs before base.State stores the new value, so reading State inside
            // these cases gives the state being left.
            switch (value)
            {
                case IdleState.IS_Idle:
                    break;

                case IdleState.IS_Charge_Idle:
                    TurnAgent(true);
                    _myEnemy.CanBeInterruptedBySuck = true;
                    _myEnemy.CanHitPause = true;
                    _myEnemy.CanKnockBack = true;

                    // When coming out of a charge, skipping IdleMove leaves in place the ChargeEnd
                    // animation that ProcessIdle has just started.
                    if (State != IdleState.IS_Charge_Charge)
                    {
                        _myEnemyAnimationController.IdleMove();
                    }

                    // A new wander duration is drawn between the difficulty-scaled bounds each
                    // time wandering starts.
                    _stateTimerMax = UnityEngine.Random.Range(_calculatedWanderTimeMin, _calculatedWanderTimeMax);
                    UpdateMoveTargetPos();
                    AudioManager.Instance.PlayGhostIdle(_myEnemy);
                    break;

                case IdleState.IS_Charge_ChargeUp:
                    TurnAgent(false);
                    _myEnemy.CanBeInterruptedBySuck = false;
                    _myEnemy.CanHitPause = false;
                    _myEnemyAnimationController.ChargeChargeUp();

                    // stop and fire!
                    _myEnemy.MoveTargetPosition = _myEnemy.transform.position;
                    _myEnemy.Speed = 0;

                    // Worked example: enemy at (0,0), pick at (900,0), max 450. The vector (900,0)
                    // is clamped to (450,0), so the charge ends at (450,0). Picks within 450 are
                    // kept unchanged.
                    _desiredVector = m_moveTargetPos - (Vector2)transform.position;
                    _clampedVector = Vector2.ClampMagnitude(_desiredVector, _maxChargeDistance);
                    m_moveTargetPos = _clampedVector + (Vector2)transform.position;

                    // Calls Facing(false) when the charge point lies to the right, and
                    // Facing(true) otherwise, including when it is straight above or below.
                    if (m_moveTargetPos.x > transform.position.x)
                    {
                        _myEnemyAnimationController.Facing(false);
                    }
                    else
                    {
                        _myEnemyAnimationController.Facing(true);
                    }

                    // Both markers show the clamped end point, and the chevron spans from the
                    // enemy to it.
                    _floorTarget.Place(m_moveTargetPos, 1.2f);
                    _floorChevron.Place(transform.position, m_moveTargetPos, 1.2f);

                    AudioManager.Instance.PlayGhostAttack(_myEnemy);
                    break;

                case IdleState.IS_Charge_Charge:
                    // go faster and move
                    _myEnemy.CanBeInterruptedBySuck = false;
                    _myEnemy.CanHitPause = false;
                    _myEnemy.CanKnockBack = false;
                    _myEnemyAnimationController.ChargeCharge();

                    _myEnemy.MoveTargetPosition = m_moveTargetPos;
                    // The scaled charge speed is applied only here; the wind-up had set speed to
                    // zero.
                    _myEnemy.Speed = _calculatedChargeSpeed;
                    // The markers fade as the charge begins, so they show only during the wind-up.
                    _floorTarget.FadeOut();
                    _floorChevron.FadeOut();

                    break;

                default:
                    break;
            }

            base.State = value;
        }
    }

    #endregion State Machine

    //////////////////////////////////////////////
    // Initialisation /////////////////////////////
    //////////////////////////////////////////////
    #region Initialisation

    override protected void Start()
    {
        base.Start();

        // Each marker is spawned once per behaviour at the origin and positioned later by Place.
        GameObject go = Instantiate(EnemyManager.Instance._floorTarget, Vector3.zero, transform.rotation);
        _floorTarget = go.GetComponent<FloorTarget>();
        _floorTarget.Enemy = _myEnemy;
        _floorTarget.Setup();

        go = Instantiate(EnemyManager.Instance._floorChevron, Vector3.zero, transform.rotation);
        _floorChevron = go.GetComponent<FloorChevron>();
        _floorChevron.Enemy = _myEnemy;
        _floorChevron.Setup();

        // Difficulty is read only once here, so later changes don't rescale these values.
        _calculatedWanderTimeMin = _wanderTimeMin.ScaledValue(_myEnemy.Difficulty);
        _calculatedWanderTimeMax = _wanderTimeMax.ScaledValue(_myEnemy.Difficulty);

        _calculatedChargeSpeed = _chargeSpeed.ScaledValue(_myEnemy.Difficulty);

        CreateNavAgentIfNeeded();

    }

    #endregion Initialisation

    //////////////////////////////////////////////
    // Idle Functions ////////////////////////////
    //////////////////////////////////////////////
    #region Idle Functions

    override public void ProcessIdle()
    {
        base.ProcessIdle();

        switch (State)
        {
            // IS_Idle has no setup of its own and hands over to wandering on the first tick.
            case IdleState.IS_Idle:
                State = IdleState.IS_Charge_Idle;
                break;

            case IdleState.IS_Charge_Idle:
                // when you reached current destination, pick a new one   
                if (_myEnemy.AtPosition(_myEnemy.MoveTargetPosition))
                {
                    // wander further to a new position (and target for charge)
                    UpdateMoveTargetPos();

                    // The agent gets the point only when it is enabled and on the nav mesh.
                    // MoveTargetPosition is set regardless, so the next arrival check works.
                    if (m_agent.isActiveAndEnabled && m_agent.isOnNavMesh)
                        m_agent.destination = m_moveTargetPos;

                    _myEnemy.MoveTargetPosition = m_moveTargetPos;
                }

                //if i've been in this state too long, attack! (time is random)
                if (_stateTimer > _stateTimerMax)
                {
                    // Example: with a drawn duration of 3, the charge starts after 3 if the enemy
                    // is within its acceptable angle of the target, and is forced after 6 either
                    // way.
                    if (_myEnemy.IsWithinAcceptableAngleOfTarget() || _stateTimer > _stateTimerMax * 2)
                    {
                        State = IdleState.IS_Charge_ChargeUp;
                    }
                }
                break;

            case IdleState.IS_Charge_ChargeUp:

                if (_animationFinished)
                {
                    State = IdleState.IS_Charge_Charge;
                }

                AWDebug.DrawDebugCross(_myEnemy.MoveTargetPosition, Color.red, 5.0f);
                break;

            case IdleState.IS_Charge_Charge:

                //when we reach the chosen positon
                if (_myEnemy.AtPosition(_myEnemy.MoveTargetPosition))
                {
                    // ChargeEnd plays before the state change. The Charge_Idle setup then sees
                    // Charge_Charge as the state being left and doesn't override this animation.
                    _myEnemyAnimationController.ChargeEnd();
                    State = IdleState.IS_Charge_Idle;
                }
                break;

            default:
                break;
        }
    }

    override public void IdleStarts()
    {
        base.IdleStarts();
        // Idle starts straight in wandering; IS_Idle only ever passes through.
        State = IdleState.IS_Charge_Idle;
    }

    override public void IdleEnds()
    {
        base.IdleEnds();

        // Unity's object truth test is also false for destroyed markers, so after CleanUp these
        // calls are skipped.
        if (_floorTarget)
        {
            _floorTarget.FadeOut();
        }
        if (_floorChevron)
        {
            _floorChevron.FadeOut();
        }
    }

    override public void CleanUp()
    {
        base.CleanUp();

        if (_floorTarget)
        {
            Destroy(_floorTarget.gameObject);
        }
        if (_floorChevron)
        {
            Destroy(_floorChevron.gameObject);
        }
    }

    #endregion

    /// <summary>
    /// Only picks the point. Callers decide whether to send it to the agent and MoveTargetPosition,
    /// and the Charge_Idle setup doesn't send it.
    /// </summary>
    private void UpdateMoveTargetPos()
    {
        m_moveTargetPos = GameGlobals.Instance.Building.CurrentFloor.CurrentRoom.GetRoomPositionAwayFrom(transform.position, _myEnemy.fleeDistance, true);
    }
}
