using UnityEngine;
using System;

/// <summary>
/// Used in: Enemy Cloche
/// Idle_Cloche extension of IdleBehaviour
/// This class contains the idling logic of the cloche (approaches a position beside the player, attacks, then flees to a random spot)
/// </summary>
public class Idle_Cloche : IdleBehaviour
{

    private enum EnemyMovement
    {
        Check,
        Moving
    }

    [Space]
    [Header("Idle Times")]
    [Tooltip("For how long will the idle last?")]
    [SerializeField]
    ScalingValue idleTimeMin;
    [SerializeField]
    ScalingValue idleTimeMax;

    [Space]
    [Header("Attack")]
    [Tooltip("Distance in X and Y from the player when approaching for attack")]
    [SerializeField]
    Vector2 targetPosDistance;
    [SerializeField]
    Vector2 targetPosOffset;

    EnemyMovement m_enemyMovement = EnemyMovement.Check;
    float m_animPhase = 0;
    float m_EnemyAngle = 90;
    float m_updateTimer = 0;
    Vector2 m_targetPos;
    Vector2 m_randomPos;
    Vector2 m_enemyDirection;

    [Space]
    [Header("Debug")]
    [SerializeField] float m_calculatedIdleTimeMin;
    [SerializeField] float m_calculatedIdleTimeMax;

    [Space]
    [Header("Approach")]
    [Tooltip("Adjust approach speed and acceleration")]
    [SerializeField] float approachSpeed=65f;
    [SerializeField] float approachAcceleration = 70f;

    [Space]
    [Header("Flee")]
    [Tooltip("Adjust flee speed, acceleration and time when retreating")]
    [SerializeField] float fleeSpeed = 150f;
    [SerializeField] float fleeAcceleration=130f;
    [SerializeField] float maxTimeToFlee = 5;
    [SerializeField] float maxTimeToCharge = 6;

    protected override void Start()
    {
        base.Start();
        m_calculatedIdleTimeMin = idleTimeMin.ScaledValue(_myEnemy.Difficulty);
        m_calculatedIdleTimeMax = idleTimeMax.ScaledValue(_myEnemy.Difficulty);
        CreateNavAgentIfNeeded();
    }

    protected override IdleState State
    {
        get { return _idleState; }
        set
        {
            switch (value)
            {
                case IdleState.IS_Idle:
                    TurnAgent(true);
                    _myEnemy.FaceTarget();
                    _myEnemy.DoNotFire(true);
                    _myEnemy.CanBeInterruptedBySuck = true;
                    _myEnemy.CanKnockBack = true;
                    _myEnemy.CanHitPause = false;
                    _myEnemyAnimationController.IdleStill();
                    // Each idle pause lasts a random time between the two difficulty-scaled
                    // bounds; with min 1 and max 3 it waits anywhere from 1 to 3 seconds.
                    _stateTimerMax = UnityEngine.Random.Range(m_calculatedIdleTimeMin, m_calculatedIdleTimeMax);
                    break;

                case IdleState.IS_Charge_Charge: //Approach player
                    TurnAgent(true);
                    SetSpeed(approachSpeed, approachAcceleration, _myEnemy._angrySpeedMultiplier);
                    _myEnemy.CanKnockBack = true;
                    _myEnemyAnimationController.IdleMove();
                    // A fresh approach target is picked on every entry, so a retry after a blocked
                    // shot aims from the enemy's current side of the player.
                    ChooseTargetCoords();
                    break;

                case IdleState.IS_Attack_In://Prepare to Attack
                    TurnAgent(false);
                    _myEnemy.DoNotFire(true);
                    // Pinning the move target to the current position keeps the enemy still
                    // through the windup, since the agent is off.
                    _myEnemy.MoveTargetPosition = transform.position;
                    _myEnemy.FaceTarget();
                    _myEnemyAnimationController.PlayAnim("Charge_Pre", false, true);
                    AudioManager.Instance.PlayGhostAttack(_myEnemy);
                    break;

                case IdleState.IS_Attack://Attack fased
                    _myEnemy.CanBeInterruptedBySuck = false;
                    _myEnemy.CanHitPause = false;
                    _myEnemy.DoNotFire(false);
                    _myEnemyAnimationController.PlayAnim("Charge", false, true);
                    break;

                case IdleState.IS_Attack_Out://ttack has ended
                    _myEnemy.DoNotFire(true);
                    _myEnemyAnimationController.PlayAnim("Charge_End", false, true); ;
                    break;

                case IdleState.IS_Retreat://After attack charge aways from player
                    TurnAgent(true);
                    SetSpeed(fleeSpeed, fleeAcceleration, _myEnemy._angrySpeedMultiplier);
                    _myEnemy.CanBeInterruptedBySuck = true;
                    _myEnemyAnimationController.PlayAnim("Move_Panic", true, false);
                    FleeToRandomSpot();
                    break;
            }
            // The base setter runs after the per-state setup, so anything it does sees the new
            // speed, flags and animation already applied.
            base.State = value;
        }
    }


    public override void ProcessIdle()
    {
        base.ProcessIdle();

        // Sampled once per frame so EnableMovement gates motion on the current animation loop
        // position.
        m_animPhase = _myEnemyAnimationController.AnimationTime;

        switch (State)
        {
            case IdleState.IS_Idle:
                if (_stateTimer > _stateTimerMax)
                {
                    State = IdleState.IS_Charge_Charge; //Charges on movment state to approach player
                }
                break;

            case IdleState.IS_Charge_Charge:
                // The target is refreshed about every 2 seconds, the value ChooseTargetCoords
                // stores, so it follows a moving player.
                if (m_updateTimer <= 0) //After a short periode of time, chooses another target location
                {
                    ChooseTargetCoords();
                }
                else
                {
                    m_updateTimer -= Time.deltaTime;
                }

                EnableMovement();
                // Either axis of targetPosDistance counts as close enough, so the smaller of the
                // two sets the effective stop radius.
                if (_myEnemy.AtPosition(m_targetPos) || _stateTimer > maxTimeToCharge || Vector2.Distance(transform.position, m_targetPos) <= targetPosDistance.x || Vector2.Distance(transform.position, m_targetPos) <= targetPosDistance.y) //if reached target position or if close to player or if taking too long to approach
                {
                    if (m_agent.isActiveAndEnabled && m_agent.isOnNavMesh)
                    {
                        m_agent.destination = transform.position; //Stops moving
                    }
                    _myEnemy.MoveTargetPosition = transform.position;

                    // Re-entering the approach state picks a new target and resets the state
                    // through the setter, so the enemy tries another spot instead of firing into
                    // cover.
                    if (_myEnemy.RangedAttack.WillBeBlockedFromFiring) //In case a corner or obstacle is in the way, it tries again to find another position
                    {
                        State = IdleState.IS_Charge_Charge;
                    }
                    else
                    {
                        State = IdleState.IS_Attack_In;
                    }
                }
                break;

            case IdleState.IS_Attack_In:
                // The shot is checked again during the windup because the player may move behind
                // cover before it ends.
                if (_myEnemy.RangedAttack.WillBeBlockedFromFiring) //In case something is in the way, it tries again to find another position
                {
                    State = IdleState.IS_Charge_Charge;
                }
                else if (_animationFinished) //Finished prep attack animation
                {
                    State = IdleState.IS_Attack;
                }
                break;

            case IdleState.IS_Attack:
                if (_animationFinished) //Finshed attack animation
                {
                    State = IdleState.IS_Attack_Out;
                }

                break;

            case IdleState.IS_Attack_Out:
                if (_animationFinished) //finished attack end animation
                {
                    State = IdleState.IS_Retreat;
                }
                break;

            case IdleState.IS_Retreat:
                EnableMovement();
                // maxTimeToFlee caps the retreat so an unreachable flee spot cannot stall the
                // enemy forever.
                if (_myEnemy.AtPosition(_myEnemy.MoveTargetPosition) || _stateTimer>maxTimeToFlee) //reached escape position or taking too long to retreat 
                {
                    if (m_agent.isActiveAndEnabled && m_agent.isOnNavMesh)
                    {
                        m_agent.destination = transform.position; //Stops moving
                    }
                    _myEnemy.MoveTargetPosition = transform.position;
                    State = IdleState.IS_Idle;
                }
                break;
        }
    }

    public override void IdleStarts()
    {
        base.IdleStarts();
        // Idle begins with an approach rather than a pause, so the first attack comes without
        // waiting.
        State = IdleState.IS_Charge_Charge; //Charges first to approach player
    }

    public override void IdleEnds()
    {
        base.IdleEnds();
    }

    public override void CleanUp()
    {
        base.CleanUp();
    }

    /// <summary>
    /// Enables movement based on animation pahses
    /// </summary>
    void EnableMovement()
    {
        switch (m_enemyMovement)
        {
            case EnemyMovement.Check:
                // Movement only starts inside the 10% to 70% window of the move animation, so the
                // step lines up with the visible stride.
                if (m_animPhase >= 0.10f && m_animPhase < 0.7f) //when animation at 10% to 70%, enemy can move
                {
                    m_enemyMovement = EnemyMovement.Moving;
                    TurnAgent(true);
                    if (State == IdleState.IS_Retreat)
                    {
                        SetSpeed(fleeSpeed, fleeAcceleration, _myEnemy._angrySpeedMultiplier);
                    }
                    else
                    {
                        SetSpeed(approachSpeed, approachAcceleration, _myEnemy._angrySpeedMultiplier);
                    }
                }
                break;

            case EnemyMovement.Moving: 
                Vector2 moveTarget = State == IdleState.IS_Retreat ? m_randomPos : m_targetPos;
                if (m_agent.isActiveAndEnabled && m_agent.isOnNavMesh)
                {
                    m_agent.destination = moveTarget;
                }
                _myEnemy.MoveTargetPosition = moveTarget;


                // The gap between 70% and 86.7% lets an ongoing move finish; from 86.7% on, the
                // agent is off until the next loop reaches 10% again.
                if (m_animPhase >= 0.867f) //When animation at 86.7% to 100%, enemy cannot move until next sequence
                {
                    m_enemyMovement = EnemyMovement.Check;
                    TurnAgent(false);
                    _myEnemy.MoveTargetPosition = transform.position; //makes sure enemy doesnt keep moving during windup animation
                }
                break;
        }
    }

    /// <summary>
    /// Checks if enemy is left or right from player, returns left or right bool
    /// </summary>
    /// <returns></returns>
    bool IsEnemyOnTheLeft()
    {
        m_enemyDirection = ((Vector2)transform.position - (Vector2)_myEnemy.CurrentTarget.transform.position).normalized;
        // Atan2 takes (x, y) here, so 0 degrees is straight above the player, 90 is right, -90 is
        // left and about ±180 is below.
        m_EnemyAngle = Mathf.Atan2(m_enemyDirection.x, m_enemyDirection.y) * Mathf.Rad2Deg; //Gets position based on angle (0 is up from the player)

        if (m_enemyDirection.x > 0) //IS right
        {
            return false;
        }
        return true; //Is left
    }

    /// <summary>
    /// Checks if enemy is up or down from player, returns up or down bool
    /// </summary>
    /// <returns></returns>
    bool IsEnemyAtTheBottom()
    {
        m_enemyDirection = ((Vector2)transform.position - (Vector2)_myEnemy.CurrentTarget.transform.position).normalized;
        m_EnemyAngle = Mathf.Atan2(m_enemyDirection.x, m_enemyDirection.y) * Mathf.Rad2Deg; //Gets position based on angle (0 is up from the player)

        if (m_enemyDirection.y > 0) //Is up
        {
            return false;
        }
        return true; //Is down
    }

    /// <summary>
    /// Selects a target position based on target position and angle transfromation based on enemy position around the player
    /// </summary>
    void ChooseTargetCoords()
    {
        // Each side check recomputes m_EnemyAngle, which the inner range tests read. Later blocks
        // overwrite earlier ones, and if no range matches, the previous target is kept.
        if (IsEnemyOnTheLeft()) //From top left to bottom left
        {
            if (m_EnemyAngle < -45 && m_EnemyAngle > -135)
            {
                // The normalized term adds only one unit toward the player; the offset from
                // targetPosDistance and targetPosOffset sets the real spot.
                m_targetPos = ((Vector2)_myEnemy.CurrentTarget.transform.position - (Vector2)transform.position).normalized + (Vector2)_myEnemy.CurrentTarget.transform.position + new Vector2(-targetPosDistance.x, targetPosOffset.x);
                // A 32-unit margin is passed with the candidate point; if that check fails, the
                // mirrored side of the player is used instead.
                if (!GameGlobals.Instance.Building.CurrentFloor.CurrentRoom.IsInsideRoom(m_targetPos, 32f)) //check if it cannot find a good target position, changes X values to get on the other side of the player
                {
                    m_targetPos = ((Vector2)_myEnemy.CurrentTarget.transform.position - (Vector2)transform.position).normalized + (Vector2)_myEnemy.CurrentTarget.transform.position + new Vector2(targetPosDistance.x, targetPosOffset.x);
                }
            }
        }

        if (!IsEnemyOnTheLeft()) //From top right to bottom right
        {
            if (m_EnemyAngle > 45 && m_EnemyAngle < 135)
            {
                m_targetPos = ((Vector2)_myEnemy.CurrentTarget.transform.position - (Vector2)transform.position).normalized + (Vector2)_myEnemy.CurrentTarget.transform.position + new Vector2(targetPosDistance.x, targetPosOffset.x);
                if (!GameGlobals.Instance.Building.CurrentFloor.CurrentRoom.IsInsideRoom(m_targetPos, 32f))
                {
                    m_targetPos = ((Vector2)_myEnemy.CurrentTarget.transform.position - (Vector2)transform.position).normalized + (Vector2)_myEnemy.CurrentTarget.transform.position + new Vector2(-targetPosDistance.x, targetPosOffset.x);
                }
            }
        }

        if (IsEnemyAtTheBottom()) //From top right all the way to top left (avoid the bottom)
        {
            if (m_EnemyAngle > 135 || m_EnemyAngle < -135)
            {
                // With the enemy below the player, the target sits targetPosDistance.y under the
                // player, and moves above when that spot is outside the room.
                m_targetPos = ((Vector2)_myEnemy.CurrentTarget.transform.position - (Vector2)transform.position).normalized + (Vector2)_myEnemy.CurrentTarget.transform.position + new Vector2(targetPosOffset.y, -targetPosDistance.y);
                if (!GameGlobals.Instance.Building.CurrentFloor.CurrentRoom.IsInsideRoom(m_targetPos, 32f))
                {
                    m_targetPos = ((Vector2)_myEnemy.CurrentTarget.transform.position - (Vector2)transform.position).normalized + (Vector2)_myEnemy.CurrentTarget.transform.position + new Vector2(targetPosOffset.y, targetPosDistance.y);
                }
            }
        }

        if (!IsEnemyAtTheBottom()) //From bottom right all the way to bottom left (avoid the top)
        {
            // Exactly 0 degrees fails both tests, so an enemy straight above keeps its old target.
            if (m_EnemyAngle > 0 && m_EnemyAngle < 45 || m_EnemyAngle < 0 && m_EnemyAngle > -45)
            {
                m_targetPos = ((Vector2)_myEnemy.CurrentTarget.transform.position - (Vector2)transform.position).normalized + (Vector2)_myEnemy.CurrentTarget.transform.position + new Vector2(targetPosOffset.y, targetPosDistance.y);
                if (!GameGlobals.Instance.Building.CurrentFloor.CurrentRoom.IsInsideRoom(m_targetPos, 32f))
                {
                    m_targetPos = ((Vector2)_myEnemy.CurrentTarget.transform.position - (Vector2)transform.position).normalized + (Vector2)_myEnemy.CurrentTarget.transform.position + new Vector2(targetPosOffset.y, -targetPosDistance.y);
                }
            }
        }

        // The point is clamped to the room before the navmesh snap, so the snap starts from a
        // point inside the room.
        m_targetPos = GameGlobals.Instance.CurrentRoom.ClampToRoom(m_targetPos); //clamp target pos so its always insiude the room
        Vector2 closestPos;
        // The search reaches up to 100 units; if nothing is found, the clamped point is used as it
        // is.
        if (NavMeshUtils2D.ClosestPositionOnNavMesh(m_targetPos, 100f, out closestPos)) //snap target pos onto the navmesh
        {
            m_targetPos = closestPos;
        }
        if (m_agent.isActiveAndEnabled && m_agent.isOnNavMesh)
        {
            m_agent.destination = m_targetPos;
        }
        _myEnemy.MoveTargetPosition = m_targetPos;

        AWDebug.DrawDebugCross(m_targetPos, Color.cyan, 5.0f);
        m_updateTimer = 2; //refreshes the target position timer
    }

    /// <summary>
    /// Fleeing code, selects a random spot in the room far away enough from the enemy, used after attacking
    /// </summary>
    void FleeToRandomSpot()
    {

        // The third argument is passed as true; the result is still clamped and snapped, like the
        // approach target.
        m_randomPos = GameGlobals.Instance.Building.CurrentFloor.CurrentRoom.GetRoomPositionAwayFrom(transform.position, _myEnemy.fleeDistance, true);

        m_randomPos = GameGlobals.Instance.CurrentRoom.ClampToRoom(m_randomPos);
        Vector2 closestPos;
        if (NavMeshUtils2D.ClosestPositionOnNavMesh(m_randomPos, 100f, out closestPos))
        {
            m_randomPos = closestPos;
        }
        if (m_agent.isActiveAndEnabled && m_agent.isOnNavMesh)
        {
            m_agent.destination = m_randomPos;
        }
        _myEnemy.MoveTargetPosition = m_randomPos;

        AWDebug.DrawDebugCross(m_randomPos, Color.cyan, 5.0f);
    }

}
