/*
 * Drives a ranged enemy through idle, wander, lid-open, fire and lid-close in a repeating loop.
 * Start scales the idle-time bounds and the attack length by difficulty and makes sure a nav agent
 * exists; the wander time is used unscaled. The State setter does each state's entry work, such as
 * stopping, picking a destination or enabling firing, before the base stores the value.
 * ProcessIdle advances on timers, on arrival or on finished animations. While the lid opens and
 * while firing, the enemy turns each tick to face its current target.
 */
using UnityEngine;

public class Idle_WanderThenFire : IdleBehaviour
{
    //////////////////////////////////////////////
    // Parameters ////////////////////////////////
    //////////////////////////////////////////////
    #region  Parameters

    [Space(5.0f)]
    [Header("Idle_WanderThenFire")]
    [Tooltip("Time I spend idling between wandering")]
    public ScalingValue _idleTimeMin;
    public ScalingValue _idleTimeMax;
    [Tooltip("Max time I spend wandering between attacks")]
    public float _wanderTimeMax;
    [Tooltip("How long do I attack for?")]
    public ScalingValue _attackLength;


    [Space(5.0f)]
    [Header("Debug")]
    [SerializeField] private float _calculatedIdleTimeMin;
    [SerializeField] private float _calculatedIdleTimeMax;
    [SerializeField] private float _calculatedAttackLength;

    /// <summary>
    /// Holds the last wander destination. UpdateMoveTargetPos also pushes it to the agent and to
    /// MoveTargetPosition.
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
            switch (value)
            {
                case IdleState.IS_Idle:
                    TurnAgent(false);
                    // Switching the agent off and setting the move target to the current position
                    // keep the enemy standing still while idle.
                    _myEnemy.MoveTargetPosition = transform.position;
                    _myEnemy.DoNotFire(true);
                    _myEnemy.CanBeInterruptedBySuck = true;
                    _myEnemy.CanHitPause = true;
                    _myEnemy.CanKnockBack = true;

                    // State here still returns the state being left, because base.State is
                    // assigned after this switch.
                    if (State != IdleState.IS_Charge_Charge)
                    {
                        _myEnemyAnimationController.IdleStill();
                    }

                    // The idle length is drawn fresh each time. For example, bounds of 1 and 4
                    // give any value between them.
                    _stateTimerMax = UnityEngine.Random.Range(_calculatedIdleTimeMin, _calculatedIdleTimeMax);
                    break;

                case IdleState.IS_Wander:
                    TurnAgent(true);
                    _myEnemy.CanBeInterruptedBySuck = true;
                    _myEnemy.CanHitPause = true;
                    _myEnemy.CanKnockBack = true;

                    _myEnemyAnimationController.IdleMove();
                    // Wandering ends on arrival or after this time, whichever comes first.
                    _stateTimerMax = _wanderTimeMax;
                    UpdateMoveTargetPos();
                    AudioManager.Instance.PlayGhostIdle(_myEnemy);
                    break;

                case IdleState.IS_Attack_In:
                    TurnAgent(false);
                    _myEnemy.MoveTargetPosition = transform.position;
                    _myEnemy.CanBeInterruptedBySuck = false;
                    _myEnemy.CanHitPause = false;
                    _myEnemy.CanKnockBack = false;
                    // The ranged attack is reset on every lid-open, before IS_Attack allows firing
                    // again.
                    _myEnemy.RangedAttack.Reset();

                    _myEnemyAnimationController.PlayAnim("Lid_Open", false, true);
                    AudioManager.Instance.PlayGhostAttack(_myEnemy);
                    break;

                case IdleState.IS_Attack:
                    // Firing is enabled only for this state. IS_Idle and IS_Attack_Out switch it
                    // back off.
                    _myEnemy.DoNotFire(false);
                    // The attack duration comes from the difficulty-scaled attack length and
                    // replaces the limit that wandering had set.
                    _stateTimerMax = _calculatedAttackLength;

                    _myEnemyAnimationController.PlayAnim("Fire", true, false);
                    break;

                case IdleState.IS_Attack_Out:
                    _myEnemy.DoNotFire(true);

                    _myEnemyAnimationController.PlayAnim("Lid_Close", false, true);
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

        _calculatedIdleTimeMin = _idleTimeMin.ScaledValue(_myEnemy.Difficulty);
        _calculatedIdleTimeMax = _idleTimeMax.ScaledValue(_myEnemy.Difficulty);
        _calculatedAttackLength = _attackLength.ScaledValue(_myEnemy.Difficulty);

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
            case IdleState.IS_Idle:
                if (_stateTimer > _stateTimerMax)
                {
                    State = IdleState.IS_Wander;
                }
                break;

            case IdleState.IS_Wander:
                // when you reached current destination, attack
                if (_myEnemy.AtPosition(_myEnemy.MoveTargetPosition))
                {
                    State = IdleState.IS_Attack_In;
                }

                //if i've been in this state too long, attack!
                if (_stateTimer > _stateTimerMax)
                {
                    State = IdleState.IS_Attack_In;
                }
                break;

            case IdleState.IS_Attack_In:
                // If animations ends play attack
                // Face the player
                if (_animationFinished)
                {
                    State = IdleState.IS_Attack;
                }

                // Facing is refreshed every tick in both the opening and firing states:
                // Facing(false) when the target is to the right, Facing(true) otherwise.
                if (_myEnemy.CurrentTarget.transform.position.x > transform.position.x)
                {
                    _myEnemyAnimationController.Facing(false);
                }
                else
                {
                    _myEnemyAnimationController.Facing(true);
                }
                break;

            case IdleState.IS_Attack:

                if (_stateTimer > _stateTimerMax)
                {
                    State = IdleState.IS_Attack_Out;
                }

                if (_myEnemy.CurrentTarget.transform.position.x > transform.position.x)
                {
                    _myEnemyAnimationController.Facing(false);
                }
                else
                {
                    _myEnemyAnimationController.Facing(true);
                }
                break;

            case IdleState.IS_Attack_Out:
                // Play closing animation
                if (_animationFinished)
                {
                    // After the lid closes, the loop returns to standing idle rather than going
                    // straight back to wandering.
                    State = IdleState.IS_Idle;
                }
                break;

            default:
                break;
        }
    }

    override public void IdleStarts()
    {
        base.IdleStarts();
        State = IdleState.IS_Wander;
    }

    override public void IdleEnds()
    {
        base.IdleEnds();
    }

    override public void CleanUp()
    {
        base.CleanUp();
    }

    #endregion

    private void UpdateMoveTargetPos()
    {
        // Picks a room point away from the enemy, based on its flee distance. The agent gets it
        // only when enabled and on the nav mesh, while MoveTargetPosition always gets it, so
        // arrival checks still work without the agent.
        m_moveTargetPos = GameGlobals.Instance.Building.CurrentFloor.CurrentRoom.GetRoomPositionAwayFrom(transform.position, _myEnemy.fleeDistance, true);
        if (m_agent.isActiveAndEnabled && m_agent.isOnNavMesh)
            m_agent.destination = m_moveTargetPos;
        _myEnemy.MoveTargetPosition = m_moveTargetPos;
    }
}
