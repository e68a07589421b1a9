/*
 * Runs a wandering enemy's idle loop as a state machine. The State setter does each state's
 * one-off setup: agent on or off, firing blocked or allowed, knockback and suck-interrupt flags,
 * animation and timer length. ProcessIdle checks the timers and animation completion to choose the
 * next state. The cycle goes from standing still, through a move-start animation, wandering
 * between flee spots and a move-end animation, into a three-step attack, with random rolls
 * choosing between branches. FleeToRandomSpot gives wandering its destinations, and Start must run
 * before any state is entered because Wander reads the difficulty-scaled times it computes.
 */
using UnityEngine;

public class Idle_Sandy : IdleBehaviour
{
    /// <summary>
    /// These are difficulty-scaled bounds for one Wander stint. Start scales them into the
    /// serialized m_calculatedWanderTime fields so they can be inspected, and every entry into
    /// Wander rolls a length between the two.
    /// </summary>
    [Space]
    [Header("Wander Times")]
    [Tooltip("For how long will the enemy wander before attacking")]
    [SerializeField] private ScalingValue wanderTimeMin;
    [SerializeField] private ScalingValue wanderTimeMax;

    // Private Vars
    private Vector2 m_targetPos;
    private Vector2 m_randomPos;
    private Vector2 m_enemyDirection;

    // Debug
    [Space]
    [Header("Debug")]
    [SerializeField] private float m_calculatedWanderTimeMin;
    [SerializeField] private float m_calculatedWanderTimeMax;

    #region Overrides

    /// <summary>
    /// Both are passed to SetSpeed on every entry into Wander, together with the enemy's own angry
    /// multiplier.
    /// </summary>
    [SerializeField] private float wanderSpeed = 65.0f;
    [SerializeField] private float wanderAcceleration = 70.0f;

    // Called on start
    protected override void Start()
    {
        base.Start();

        // Scaling
        m_calculatedWanderTimeMin = wanderTimeMin.ScaledValue(_myEnemy.Difficulty);
        m_calculatedWanderTimeMax = wanderTimeMax.ScaledValue(_myEnemy.Difficulty);

        // FleeToRandomSpot reads m_agent, so the agent has to exist before the first Wander.
        CreateNavAgentIfNeeded();
    }


    // States
    protected override IdleState State
    {
        get { return _idleState; }
        set
        {
            switch (value)
            {
                case IdleState.IS_Idle:
                    TurnAgent(false);
                    _myEnemy.DoNotFire(true);
                    // With the agent off, pinning the move target to the current spot keeps the
                    // enemy standing in place.
                    _myEnemy.MoveTargetPosition = transform.position;
                    _myEnemy.CanKnockBack = false;
                    _myEnemyAnimationController.IdleStill();
                    // Standing still lasts a random 1 to 2 seconds before ProcessIdle rolls for
                    // wander or attack.
                    _stateTimerMax = UnityEngine.Random.Range(1.0f, 2.0f);
                    break;

                case IdleState.IS_Move_Start:
                    TurnAgent(true);
                    _myEnemy.DoNotFire(true);
                    _myEnemy.CanBeInterruptedBySuck = true;
                    _myEnemy.CanKnockBack = true;
                    _myEnemy.CanHitPause = false;
                    _myEnemyAnimationController.PlayAnim("Idle_Move_Start", false, true);
                    break;

                case IdleState.IS_Wander:
                    TurnAgent(true);
                    _myEnemy.DoNotFire(true);
                    _myEnemy.CanBeInterruptedBySuck = true;
                    _myEnemy.CanKnockBack = true;
                    _myEnemy.CanHitPause = false;
                    _myEnemyAnimationController.IdleMove();
                    SetSpeed(wanderSpeed, wanderAcceleration, _myEnemy._angrySpeedMultiplier);
                    // Re-entering Wander, as ProcessIdle does when the attack would be blocked,
                    // reapplies the speed and rolls a fresh stint length.
                    _stateTimerMax = UnityEngine.Random.Range(m_calculatedWanderTimeMin, m_calculatedWanderTimeMax);
                    break;

                case IdleState.IS_Move_End:
                    TurnAgent(false);
                    _myEnemy.DoNotFire(true);
                    _myEnemy.MoveTargetPosition = transform.position;
                    _myEnemy.CanKnockBack = false;
                    _myEnemyAnimationController.PlayAnim("Idle_Move_End", false, true);
                    break;

                case IdleState.IS_Attack_In:
                    _myEnemy.FaceTarget();
                    _myEnemyAnimationController.PlayAnim("Charge_Pre", false, true);
                    AudioManager.Instance.PlayGhostAttack(_myEnemy);
                    break;

                case IdleState.IS_Attack:
                    _myEnemy.CanBeInterruptedBySuck = false;
                    _myEnemy.CanHitPause = false;
                    // This is the only place the flag is cleared. Attack_Out blocks firing again
                    // once the Charge animation has finished.
                    _myEnemy.DoNotFire(false);
                    _myEnemyAnimationController.PlayAnim("Charge", false, true);
                    break;

                case IdleState.IS_Attack_Out:
                    _myEnemy.DoNotFire(true);
                    _myEnemyAnimationController.PlayAnim("Charge_End", false, true);
                    break;
            }

            // Assign locally
            base.State = value;
        }
    }

    // Process the idle logic
    public override void ProcessIdle()
    {
        base.ProcessIdle();

        // Process state logic
        switch (State)
        {
            case IdleState.IS_Idle:
                if (_stateTimer >= _stateTimerMax)
                {
                    // This is an even coin flip: a roll above 0.5 wanders, otherwise the enemy
                    // attacks straight from standing.
                    if(UnityEngine.Random.value >0.5f)
                    {//wander
                        State = IdleState.IS_Move_Start;
                    }
                    else
                    {//attack
                        State = IdleState.IS_Attack_In;
                    }
                }
                break;

            case IdleState.IS_Move_Start:
                if (_animationFinished)
                {
                    State = IdleState.IS_Wander;
                }
                break;

            case IdleState.IS_Wander:
                // Are we there yet?
                if (_myEnemy.AtPosition(_myEnemy.MoveTargetPosition))
                {
                    // Each time a target is reached a new flee spot is picked, so the enemy keeps
                    // moving for the whole Wander stint.
                    FleeToRandomSpot();
                }

                if (_stateTimer >= _stateTimerMax)
                {
                    // Do not proceed to attack if the attack is blocked
                    if (_myEnemy.RangedAttack.WillBeBlockedFromFiring)
                    {
                        // Assigning Wander again re-runs its setup and rolls a new _stateTimerMax,
                        // so the enemy keeps wandering instead of winding up an attack that could
                        // not fire.
                        State = IdleState.IS_Wander;
                    }
                    else
                    {
                        State = IdleState.IS_Move_End;
                    }
                }
                break;

            case IdleState.IS_Move_End:
                if (_animationFinished)
                {
                    State = IdleState.IS_Attack_In;
                }
                break;

            case IdleState.IS_Attack_In:
                if (_animationFinished)
                {
                    State = IdleState.IS_Attack;
                }
                break;

            case IdleState.IS_Attack:
                if (_animationFinished)
                {
                    State = IdleState.IS_Attack_Out;
                }
                break;

            case IdleState.IS_Attack_Out:
                if (_animationFinished)
                {
                    // Each branch draws its own Random.value, so the odds come out near 33% idle,
                    // 23% wander (0.67 × 0.34) and 44% attack (0.67 × 0.66).
                    if (UnityEngine.Random.value < 0.33f)
                    {//idle
                        State = IdleState.IS_Idle;
                    }
                    else if (UnityEngine.Random.value > 0.66f)
                    {//wander
                        State = IdleState.IS_Move_Start;
                    }
                    else
                    {//attack
                        State = IdleState.IS_Attack_In;
                    }
                }
                break;
        }
    }

    // Called when idle process starts
    public override void IdleStarts()
    {
        base.IdleStarts();
        // Idle behaviour opens with an attack wind-up rather than by standing or wandering.
        State = IdleState.IS_Attack_In;
    }

    // Called when idle process ends
    public override void IdleEnds()
    {
        base.IdleEnds();
    }

    // Cleanup
    public override void CleanUp()
    {
        base.CleanUp();
    }

    #endregion

    // Flee logic
    private void FleeToRandomSpot()
    {
        // Asks the current room for a position away from the enemy, using the enemy's
        // fleeDistance.
        m_randomPos = GameGlobals.Instance.Building.CurrentFloor.CurrentRoom.GetRoomPositionAwayFrom(this.transform.position, _myEnemy.fleeDistance, true);

        // Keep the position inside the room
        m_randomPos = GameGlobals.Instance.CurrentRoom.ClampToRoom(m_randomPos, 0.0f, 0.0f, 0.0f, 0.0f);

        // See if the position is blocked - and then try to move to the nearest navmesh
        Vector2 newPos;
        // If no navmesh point is found within 100 units, the room-clamped spot is kept as it is.
        if (NavMeshUtils2D.ClosestPositionOnNavMesh(m_randomPos, 100.0f, out newPos))
        {
            m_randomPos = newPos;
        }

        // Assign to the agent
        if (m_agent.isActiveAndEnabled && m_agent.isOnNavMesh)
        {
            m_agent.destination = m_randomPos;
        }

        // This is set even when the agent could not take the destination, because Wander's arrival
        // check reads MoveTargetPosition.
        _myEnemy.MoveTargetPosition = m_randomPos;
        AWDebug.DrawDebugCross(m_randomPos, Color.cyan, 5.0f);
    }
}
