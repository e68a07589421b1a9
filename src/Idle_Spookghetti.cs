/*
 * Drives an enemy through a repeating cycle: start moving, wander between random room spots, stop,
 * wind up, fire during the charge animation, wind down, then start moving again. Start turns the
 * difficulty-scaled wander bounds into plain floats and makes sure a nav agent exists before any
 * state runs. Each state's entry setup lives in the State setter, which then passes the value to
 * the base. ProcessIdle polls each tick and moves on when the current animation finishes or the
 * wander timer runs out. FleeToRandomSpot is the only place a wander destination is chosen, and it
 * feeds both the nav agent and the enemy's MoveTargetPosition.
 */
using UnityEngine;

public class Idle_Spookghetti : IdleBehaviour
{
    ////////////////////////////////////////////////////////////////////////
    // Parameters
    ////////////////////////////////////////////////////////////////////////
    #region Parameters

    [Space]
    [Header("Wander Times")]
    [Tooltip("For how long will the enemy wander before attacking")]
    [SerializeField] private ScalingValue wanderTimeMin;
    [SerializeField] private ScalingValue wanderTimeMax;

    private Vector2 m_targetPos;
    private Vector2 m_randomPos;
    private Vector2 m_enemyDirection;

    [Space]
    [Header("Debug")]
    [SerializeField] private float m_calculatedWanderTimeMin;
    [SerializeField] private float m_calculatedWanderTimeMax;
    /// <summary>
    /// Passed to SetSpeed, together with the enemy's angry multiplier, whenever wandering begins.
    /// </summary>
    [SerializeField] private float wanderSpeed = 65;
    [SerializeField] private float wanderAcceleration = 70;

    #endregion Parameters

    ////////////////////////////////////////////////////////////////////////
    // Initialisation
    ////////////////////////////////////////////////////////////////////////
    #region Initialisation

    override protected void Start()
    {
        base.Start();

        // Difficulty is read only once here, so a later change to it doesn't alter this enemy's
        // wander lengths.
        m_calculatedWanderTimeMin = wanderTimeMin.ScaledValue(_myEnemy.Difficulty);
        m_calculatedWanderTimeMax = wanderTimeMax.ScaledValue(_myEnemy.Difficulty);

        CreateNavAgentIfNeeded();

    }

    #endregion Initialisation

    ////////////////////////////////////////////////////////////////////////
    // State Machine
    ////////////////////////////////////////////////////////////////////////
    #region State Machine

    override protected IdleState State
    {
        get
        {
            return _idleState;
        }

        set
        {
            // Each case sets the enemy's flags and animation for the state being entered. A state
            // that is entered again, as IS_Wander can be, runs its setup again.
            switch (value)
            {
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
                    // A fresh duration is drawn on every entry. For example, bounds of 2 and 5
                    // give this wander any length from 2 to 5.
                    _stateTimerMax = UnityEngine.Random.Range(m_calculatedWanderTimeMin, m_calculatedWanderTimeMax);
                    break;

                case IdleState.IS_Move_End:
                    TurnAgent(false);
                    _myEnemy.DoNotFire(true);
                    // Pointing the move target at the current position halts the enemy in place
                    // for the wind-up and the attack.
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
                    // Firing is allowed only while the Charge animation plays. IS_Move_Start,
                    // IS_Wander, IS_Move_End and IS_Attack_Out all switch it back off.
                    _myEnemy.DoNotFire(false);
                    _myEnemyAnimationController.PlayAnim("Charge", false, true);
                    break;

                case IdleState.IS_Attack_Out:
                    _myEnemy.DoNotFire(true);
                    _myEnemyAnimationController.PlayAnim("Charge_End", false, true);
                    break;

                default:
                    break;
            }

            base.State = value;
        }
    }

    override public void ProcessIdle()
    {
        base.ProcessIdle();

        switch (State)
        {
            case IdleState.IS_Move_Start:
                // when animation is finished we decide what to do with our state
                if (_animationFinished)
                {
                    State = IdleState.IS_Wander;
                }
                break;

            case IdleState.IS_Wander:
                // if it reaches it position set on start, find another position and go there
                if (_myEnemy.AtPosition(_myEnemy.MoveTargetPosition))
                {
                    FleeToRandomSpot();
                }

                // The check uses >=. With a drawn duration of 3, the wander ends on the first tick
                // the timer reads 3 or more.
                if (_stateTimer >= _stateTimerMax)
                {
                    // If firing would be blocked, wandering restarts with a newly drawn duration
                    // instead of stopping to attack. This repeats for as long as the block holds.
                    if (_myEnemy.RangedAttack.WillBeBlockedFromFiring)
                    {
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
                    // This closes the loop: the enemy starts moving again rather than going back
                    // to a still idle.
                    State = IdleState.IS_Move_Start;
                }
                break;
        }
    }

    override public void IdleStarts()
    {
        base.IdleStarts();
        // Every idle spell opens with the move-start animation. No wander destination is picked
        // until IS_Wander.
        State = IdleState.IS_Move_Start;
    }

    override public void IdleEnds()
    {
        base.IdleEnds();
    }

    override public void CleanUp()
    {
        base.CleanUp();
    }

    // this function is called when we need to find a new position to flee to
    // Find random room position
    // Set it as destination for our agent
    // Debugging uses a cross to show where it thinks it's heading to

    private void FleeToRandomSpot()
    {
        // Asks the current room for a position away from the enemy, based on its flee distance.
        m_randomPos = GameGlobals.Instance.Building.CurrentFloor.CurrentRoom.GetRoomPositionAwayFrom(transform.position, _myEnemy.fleeDistance, true);
        // Clamping with all-zero margins keeps the point inside the room bounds.
        m_randomPos = GameGlobals.Instance.CurrentRoom.ClampToRoom(m_randomPos, 0f, 0f, 0f, 0f);

        Vector2 posOnNavMesh;

        // Snaps the point to the nearest nav-mesh position within a search distance of 100. If
        // none is found, the clamped point is kept as it is.
        if (NavMeshUtils2D.ClosestPositionOnNavMesh(m_randomPos, 100, out posOnNavMesh))
        {
            m_randomPos = posOnNavMesh;
        }

        // The agent gets a destination only when it is enabled and on the nav mesh.
        // MoveTargetPosition is set either way, so the arrival check in IS_Wander still works.
        if (m_agent.isActiveAndEnabled && m_agent.isOnNavMesh)
            m_agent.destination = m_randomPos;

        _myEnemy.MoveTargetPosition = m_randomPos;

        AWDebug.DrawDebugCross(m_randomPos, Color.cyan, 5.0f);
    }

    #endregion State Machine
}
