/*
 * Runs an enemy's idle phase as a loop: approach a point beside the player, play a three-part
 * ranged attack, flee to a distant spot, wait, and repeat. The State setter configures movement,
 * flags and animation on entry to each IdleState before storing it in the base. ProcessIdle checks
 * timers, arrival and _animationFinished each tick to choose the next state. ChooseTargetCoords
 * and FleeToRandomSpot pick destinations, clamp them to the room and snap them to the nav mesh,
 * then pass them to both the agent and the enemy's MoveTargetPosition. m_attackState chooses
 * between fixed diagonal shots and shots that follow the target.
 */
using UnityEngine;

public class Idle_Blinky : IdleBehaviour
{
    [Space, Header("Attack Type"), SerializeField] private AttackState m_attackState;

    [Space, Header("Idle Times")]
    [Tooltip("For how long will the idle last?")]

    [SerializeField] private ScalingValue idleTimeMin;
    [SerializeField] private ScalingValue idleTimeMax;

    [Space, Header("Attack"), Tooltip("Distance in X and Y from the player when approaching for attack")]

    [SerializeField] private Vector2 targetPosDistance;
    [SerializeField] private Vector2 targetPosOffset;
    /// <summary>
    /// Static mode writes indices 0 to 3, so the array needs at least four entries.
    /// </summary>
    [SerializeField] private RangedAttack[] rangedAttack;

    /// <summary>
    /// Idle bounds scaled once in Start by the enemy's Difficulty; they are serialized so they show
    /// in the inspector.
    /// </summary>
    [Space, Header("Debug"), SerializeField] private float m_calculatedIdleTimeMin;
    [SerializeField] private float m_calculatedIdleTimeMax;

    [Space, Header("Approach"), Tooltip("Adjust approach speed and acceleration"), SerializeField] private float approachSpeed = 65;
    [SerializeField] private float approachAcceleration = 70;

    [SerializeField] private float angryMultiplier = 1f;

    [Space, Header("Flee"), Tooltip("Adjust flee speed, acceleration and time when retreating"), SerializeField] private float fleeSpeed = 150;
    [SerializeField] private float fleeAcceleration = 130;
    [SerializeField] private float maxTimeToFlee = 5;
    /// <summary>
    /// Seconds after which Retreat and Charge stop trying to reach their destination and move on.
    /// </summary>
    [SerializeField] private float maxTimeToCharge = 6;

    private float m_EnemyAngle;
    /// <summary>
    /// Countdown that limits ChooseTargetCoords to about once per second while charging.
    /// </summary>
    private float m_updateTimer;

    private Vector2 m_targetPos;
    private Vector2 m_randomPos;
    private Vector2 m_enemyDirection;

    private string m_currentAnimation;

    private enum AttackState
    {
        Static,
        Rotation
    }

    protected override void Start()
    {
        base.Start();

        // Computed once, so a later change in difficulty does not affect the idle duration.
        m_calculatedIdleTimeMin = idleTimeMin.ScaledValue(_myEnemy.Difficulty);
        m_calculatedIdleTimeMax = idleTimeMax.ScaledValue(_myEnemy.Difficulty);

        CreateNavAgentIfNeeded();
    }

    protected override IdleState State
    {
        get => _idleState;

        // Entry actions run before the value is stored through base.State; a value with no case
        // here is stored with no setup.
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
                    // The Idle wait is rolled again on each entry, between the scaled bounds.
                    _stateTimerMax = Random.Range(m_calculatedIdleTimeMin, m_calculatedIdleTimeMax);
                    break;

                case IdleState.IS_Charge_Charge:
                    TurnAgent(true);
                    // Only the approach passes angryMultiplier; the flee speed is set without it.
                    SetSpeed(approachSpeed, approachAcceleration, angryMultiplier);
                    _myEnemy.CanKnockBack = true;
                    _myEnemyAnimationController.IdleMove();
                    break;

                case IdleState.IS_Attack_In:
                    TurnAgent(false);
                    _myEnemy.DoNotFire(true);
                    // Pins the move target to the current position so the enemy stays put while
                    // the attack clips play.
                    _myEnemy.MoveTargetPosition = transform.position;
                    _myEnemyAnimationController.Facing(false);

                    if (m_attackState == AttackState.Static)
                        m_currentAnimation = "Charge_Pre";
                    else
                        m_currentAnimation = "Charge_Rotate_Pre";

                    _myEnemyAnimationController.PlayAnim(m_currentAnimation, false, true);
                    break;

                case IdleState.IS_Attack:
                    _myEnemy.CanBeInterruptedBySuck = false;
                    _myEnemy.CanHitPause = false;
                    _myEnemy.DoNotFire(false);
                    AudioManager.Instance.PlayGhostAttack(_myEnemy);

                    // Static gives each of the four ranged attacks a fixed diagonal; Rotation
                    // makes every attack aim along the target with no fixed direction.
                    if (m_attackState == AttackState.Static)
                    {
                        for (int i = 0; i < rangedAttack.Length; i++)
                        {
                            rangedAttack[i]._followTargetTransformDirection = false;
                        }

                        rangedAttack[0]._projectileDirection = RangedAttack.ProjectileDirection.TopRight;
                        rangedAttack[1]._projectileDirection = RangedAttack.ProjectileDirection.BottomRight;
                        rangedAttack[2]._projectileDirection = RangedAttack.ProjectileDirection.TopLeft;
                        rangedAttack[3]._projectileDirection = RangedAttack.ProjectileDirection.BottomLeft;

                        m_currentAnimation = "Charge";
                    }
                    else
                    {
                        for (int i = 0; i < rangedAttack.Length; i++)
                        {
                            rangedAttack[i]._followTargetTransformDirection = true;
                            rangedAttack[i]._projectileDirection = RangedAttack.ProjectileDirection.None;
                        }

                        m_currentAnimation = "Charge_Rotate";
                    }

                    _myEnemyAnimationController.PlayAnim(m_currentAnimation, false, true);
                    break;

                case IdleState.IS_Attack_Out:
                    _myEnemy.DoNotFire(true);
                    if (m_attackState == AttackState.Static)
                        m_currentAnimation = "Charge_End";
                    else
                        m_currentAnimation = "Charge_Rotate_End";
                    _myEnemyAnimationController.PlayAnim(m_currentAnimation, false, true);
                    break;

                case IdleState.IS_Retreat:
                    TurnAgent(true);
                    SetSpeed(fleeSpeed, fleeAcceleration);
                    _myEnemy.CanBeInterruptedBySuck = true;
                    _myEnemyAnimationController.PlayAnim("Move_Panic", true, false);
                    // The flee destination is chosen on entry, so the arrival check and retreat
                    // timer in ProcessIdle refer to it.
                    FleeToRandomSpot();
                    break;
            }

            base.State = value;
        }
    }

    public override void ProcessIdle()
    {
        base.ProcessIdle();

        switch (State)
        {
            case IdleState.IS_Idle:
                if (_stateTimer > _stateTimerMax)
                    State = IdleState.IS_Charge_Charge;
                break;

            case IdleState.IS_Charge_Charge:
                // At zero the target is recomputed and the countdown reset to one second;
                // otherwise the countdown ticks down, so the approach point follows the player
                // about once per second.
                if (m_updateTimer <= 0)
                    ChooseTargetCoords();
                else
                    m_updateTimer -= Time.deltaTime;

                // Charging ends on arrival, on timeout, or within targetPosDistance.x or .y of the
                // approach point, so the larger value is the real radius: with (5, 3) the charge
                // ends at 5 units. The agent is then stopped at its current position.
                if (_myEnemy.AtPosition(m_targetPos) || _stateTimer > maxTimeToCharge || Vector2.Distance(transform.position, m_targetPos) <= targetPosDistance.x || Vector2.Distance(transform.position, m_targetPos) <= targetPosDistance.y)
                {
                    if (m_agent.isActiveAndEnabled && m_agent.isOnNavMesh)
                        m_agent.destination = transform.position;
                    _myEnemy.MoveTargetPosition = transform.position;
                    State = IdleState.IS_Attack_In;
                }
                break;

            case IdleState.IS_Attack_In:
                // Each attack stage advances only on _animationFinished, so every clip plays to
                // its end.
                if (_animationFinished)
                    State = IdleState.IS_Attack;
                break;

            case IdleState.IS_Attack:
                if (_animationFinished)
                    State = IdleState.IS_Attack_Out;
                break;

            case IdleState.IS_Attack_Out:
                if (_animationFinished)
                    State = IdleState.IS_Retreat;
                break;

            case IdleState.IS_Retreat:
                // Reaching the flee point or passing maxTimeToFlee returns the enemy to Idle,
                // where it waits before charging again.
                if (_myEnemy.AtPosition(_myEnemy.MoveTargetPosition) || _stateTimer > maxTimeToFlee)
                {
                    if (m_agent.isActiveAndEnabled && m_agent.isOnNavMesh)
                        m_agent.destination = transform.position;
                    _myEnemy.MoveTargetPosition = transform.position;
                    State = IdleState.IS_Idle;
                }
                break;
        }
    }

    public override void IdleStarts()
    {
        base.IdleStarts();

        // The idle phase opens with a charge rather than a wait.
        State = IdleState.IS_Charge_Charge;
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
    /// Both side helpers also refresh m_enemyDirection and m_EnemyAngle, which ChooseTargetCoords
    /// reads right after calling them. The direction runs from the target to this enemy, and
    /// Atan2(x, y) measures from straight up, positive toward +x, so 90 means the enemy is on the
    /// target's right.
    /// </summary>
    private bool IsEnemyOnTheLeft()
    {
        m_enemyDirection = ((Vector2)transform.position - (Vector2)_myEnemy.CurrentTarget.transform.position).normalized;

        m_EnemyAngle = Mathf.Atan2(m_enemyDirection.x, m_enemyDirection.y) * Mathf.Rad2Deg;

        if (m_enemyDirection.x > 0) return false;
        else return true;
    }

    private bool IsEnemyAtTheBottom()
    {
        m_enemyDirection = ((Vector2)transform.position - (Vector2)_myEnemy.CurrentTarget.transform.position).normalized;

        m_EnemyAngle = Mathf.Atan2(m_enemyDirection.x, m_enemyDirection.y) * Mathf.Rad2Deg;

        // Also true when y is exactly zero.
        if (m_enemyDirection.y > 0) return false;
        else return true;
    }

    /// <summary>
    /// The four angle bands do not overlap, so at most one branch sets m_targetPos. Each branch
    /// places the point targetPosDistance from the player on the enemy's side, shifts it by
    /// targetPosOffset and one unit toward the target, and mirrors it if it lands outside the room.
    /// On an exact band edge such as 45 degrees, no branch runs and the previous point is kept.
    /// </summary>
    private void ChooseTargetCoords()
    {
        Vector2 targetPosition = _myEnemy.CurrentTarget.transform.position;
        Vector2 towardsTarget = (targetPosition - (Vector2)transform.position).normalized;

        // Example: player at (0,0) and enemy at (-10,1) give an angle of about -84, so this branch
        // runs. With targetPosDistance.x 5 and targetPosOffset.x 2, the point is about (0.995 - 5,
        // -0.0995 + 2) = (-4.005, 1.90).
        if (IsEnemyOnTheLeft() && m_EnemyAngle < -45 && m_EnemyAngle > -135) // Left
        {
            m_targetPos = towardsTarget + targetPosition + new Vector2(-targetPosDistance.x, targetPosOffset.x);

            if (!GameGlobals.Instance.Building.CurrentFloor.CurrentRoom.IsInsideRoom(m_targetPos))
                m_targetPos = towardsTarget + targetPosition + new Vector2(targetPosDistance.x, targetPosOffset.x);
        }

        if (!IsEnemyOnTheLeft() && m_EnemyAngle > 45 && m_EnemyAngle < 135) // Right
        {
            m_targetPos = towardsTarget + targetPosition + new Vector2(targetPosDistance.x, targetPosOffset.x);

            if (!GameGlobals.Instance.Building.CurrentFloor.CurrentRoom.IsInsideRoom(m_targetPos))
                m_targetPos = towardsTarget + targetPosition + new Vector2(-targetPosDistance.x, targetPosOffset.x);
        }

        if (IsEnemyAtTheBottom())
        {
            if (m_EnemyAngle > 135 || m_EnemyAngle < -135) // "Top", but actually bottom
            {
                m_targetPos = towardsTarget + targetPosition + new Vector2(targetPosOffset.y, -targetPosDistance.y);

                if (!GameGlobals.Instance.Building.CurrentFloor.CurrentRoom.IsInsideRoom(m_targetPos))
                    m_targetPos = towardsTarget + targetPosition + new Vector2(targetPosOffset.y, targetPosDistance.y);
            }
        }

        // Because && binds tighter than ||, the bottom check guards only the positive half, but
        // any angle between -45 and 45 already means the enemy is above.
        if (!IsEnemyAtTheBottom() && m_EnemyAngle > 0 && m_EnemyAngle < 45 || m_EnemyAngle < 0 && m_EnemyAngle > -45) // Bottom, but actually top
        {
            m_targetPos = towardsTarget + targetPosition + new Vector2(targetPosOffset.y, targetPosDistance.y);

            if (!GameGlobals.Instance.Building.CurrentFloor.CurrentRoom.IsInsideRoom(m_targetPos))
                m_targetPos = towardsTarget + targetPosition + new Vector2(targetPosOffset.y, -targetPosDistance.y);
        }

        // Clamping and nav-mesh snapping run whichever branch chose the point; if no nav-mesh
        // point lies within 100 units, the clamped point is kept.
        m_targetPos = GameGlobals.Instance.CurrentRoom.ClampToRoom(m_targetPos);

        if (NavMeshUtils2D.ClosestPositionOnNavMesh(m_targetPos, 100f, out Vector2 position))
        {
            m_targetPos = position;
        }

        if (m_agent.isActiveAndEnabled && m_agent.isOnNavMesh)
            m_agent.destination = m_targetPos;
        _myEnemy.MoveTargetPosition = m_targetPos;
        AWDebug.DrawDebugCross(m_targetPos, Color.cyan, 5);

        // Restarts the one-second refresh countdown read in ProcessIdle.
        m_updateTimer = 1;
    }

    private void FleeToRandomSpot()
    {
        // Asks the room for a point fleeDistance away from the current position, then clamps and
        // snaps it the same way as the approach point.
        m_randomPos = GameGlobals.Instance.Building.CurrentFloor.CurrentRoom.GetRoomPositionAwayFrom(transform.position, _myEnemy.fleeDistance, true);

        m_randomPos = GameGlobals.Instance.CurrentRoom.ClampToRoom(m_randomPos);

        if (NavMeshUtils2D.ClosestPositionOnNavMesh(m_randomPos, 100f, out Vector2 position))
        {
            m_randomPos = position;
        }

        if (m_agent.isActiveAndEnabled && m_agent.isOnNavMesh)
            m_agent.destination = m_randomPos;
        _myEnemy.MoveTargetPosition = m_randomPos;
        AWDebug.DrawDebugCross(m_randomPos, Color.cyan, 5);
    }
}
