/*
 * Runs a ranged enemy's idle phase as a loop: it wanders near the target in IS_Idle, then steps
 * through IS_Attack_In, IS_Attack and IS_Attack_Out, and returns to IS_Idle. Setting State runs
 * each step's entry actions, and ProcessIdle, called per tick, decides the transitions. The attack
 * starts when the random wander time elapses, or when CanEnemyShoot finds none of this enemy's
 * mini-enemy projectiles under the object named EnemyProjectileManager, which Start looks up once.
 * Once started, the attack runs to its end with no angle or blocked-shot check.
 */
using UnityEngine;

public class Idle_IceCreamPink : IdleBehaviour
{
    [Space]
    [Tooltip("Max time I spend wandering between attacks")]
    public ScalingValue _wanderTimeMin;
    public ScalingValue _wanderTimeMax;

    private Vector2 m_moveTargetPos = new Vector2();

    private float m_updateTimer = 0.0f;

    /// <summary>
    /// Found by name in Start and searched by CanEnemyShoot; the array is refilled on each scan.
    /// </summary>
    private GameObject m_projectileManager;
    private EnemyProjectile[] m_enemyProjectile;

    [Space(5)]
    [Header("Debug")]
    [SerializeField]
    private float _calculatedWanderTimeMin;

    [SerializeField]
    private float _calculatedWanderTimeMax;

    [Space]
    [Tooltip("How close to it's target does this ghost want to be?")]
    public float MinimumDistance = 30.0f;

    /// <summary>
    /// Seconds until CanEnemyShoot next scans; it starts at 1, so the first scan comes about a
    /// second into the calls.
    /// </summary>
    private float m_CheckShootingTimer = 1.0f;

    protected override IdleState State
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
                    TurnAgent(true);
                    _myEnemy.DoNotFire();
                    _myEnemy.CanBeInterruptedBySuck = true;
                    _myEnemy.CanHitPause = true;
                    _myEnemy.CanKnockBack = true;
                    _myEnemyAnimationController.IdleMove();

                    UpdateMoveTargetPos();

                    // Wait in IS_Idle before the timed attack, rolled from the difficulty-scaled
                    // range each time IS_Idle is entered; both bounds are 0 until Start runs.
                    _stateTimerMax = Random.Range(_calculatedWanderTimeMin, _calculatedWanderTimeMax);
                    break;

                case IdleState.IS_Attack_In:
                    TurnAgent(false);
                    _myEnemy.DoNotFire();

                    // Holds the enemy in place through the attack; the interrupt, hit-pause and
                    // knockback flags stay off until IS_Idle restores them.
                    _myEnemy.MoveTargetPosition = (Vector2)this.transform.position;
                    _myEnemy.CanBeInterruptedBySuck = false;
                    _myEnemy.CanHitPause = false;
                    _myEnemy.CanKnockBack = false;

                    _myEnemy.RangedAttack.Reset();

                    _myEnemyAnimationController.PlayAnim("Charge_1_Scoop_Pre", false, true);
                    AudioManager.Instance.PlayGhostAttack(_myEnemy);
                    break;

                case IdleState.IS_Attack:
                    _myEnemy.DoNotFire(false);
                    _myEnemyAnimationController.PlayAnim("Charge_1_Scoop", false, true);
                    break;

                case IdleState.IS_Attack_Out:
                    _myEnemy.DoNotFire();
                    _myEnemyAnimationController.PlayAnim("Charge_1_Scoop_End", false, true);
                    break;
            }

            base.State = value;
        }
    }

    protected override void Start()
    {
        base.Start();
        _calculatedWanderTimeMin = _wanderTimeMin.ScaledValue(_myEnemy.Difficulty);
        _calculatedWanderTimeMax = _wanderTimeMax.ScaledValue(_myEnemy.Difficulty);
        m_projectileManager = GameObject.Find("EnemyProjectileManager");
        CreateNavAgentIfNeeded();
    }

    public override void ProcessIdle()
    {
        base.ProcessIdle();
        switch (State)
        {
            case IdleState.IS_Idle:
                // Recomputes about once a second, because UpdateMoveTargetPos resets m_updateTimer
                // to 1; with the timer starting at 0, the first IS_Idle tick recomputes.
                if (m_updateTimer <= 0.0f)
                {
                    UpdateMoveTargetPos();

                    if (m_agent.isActiveAndEnabled && m_agent.isOnNavMesh)
                        m_agent.destination = m_moveTargetPos;

                    _myEnemy.MoveTargetPosition = m_moveTargetPos;
                }
                else
                {
                    m_updateTimer = m_updateTimer - Time.deltaTime;
                }

                AWDebug.DrawDebugCross(m_moveTargetPos, Color.cyan, 5.0f);

                // The || short-circuits, so CanEnemyShoot runs, and its timer counts down, only on
                // ticks where the wait has not yet passed.
                if (_stateTimer > _stateTimerMax || CanEnemyShoot())
                {
                    State = IdleState.IS_Attack_In;
                }
                break;

            case IdleState.IS_Attack_In:
                if (_animationFinished)
                {
                    State = IdleState.IS_Attack;
                }

                if (_myEnemy.CurrentTarget.transform.position.x > transform.position.x)
                    _myEnemyAnimationController.Facing(false);
                else
                    _myEnemyAnimationController.Facing(true);
                break;

            case IdleState.IS_Attack:
                if (_animationFinished)
                {
                    State = IdleState.IS_Attack_Out;
                }

                if (_myEnemy.CurrentTarget.transform.position.x > transform.position.x)
                    _myEnemyAnimationController.Facing(false);
                else
                    _myEnemyAnimationController.Facing(true);
                break;
            case IdleState.IS_Attack_Out:
                if (_animationFinished)
                {
                    State = IdleState.IS_Idle;
                }
                break;
        }

    }

    public override void IdleStarts()
    {
        base.IdleStarts();
        State = IdleState.IS_Idle;
    }

    public override void IdleEnds()
    {
        base.IdleEnds();
    }

    public override void CleanUp()
    {
        base.CleanUp();
    }

    private bool CanEnemyShoot()
    {
        // Counts down only while being called, so scans happen about once a second of such calls;
        // between scans the method returns false.
        m_CheckShootingTimer -= Time.deltaTime;
        if (m_CheckShootingTimer <= 0.0f)
        {
            m_CheckShootingTimer = 1.0f; // reset timer
            int count = 0;
            // Each scan collects the EnemyProjectile components under the manager object and
            // counts those flagged IsMiniEnemy whose FiringEnemy is this enemy.
            m_enemyProjectile = m_projectileManager.GetComponentsInChildren<EnemyProjectile>();
            foreach (EnemyProjectile enemy in m_enemyProjectile)
            {
                if (enemy.IsMiniEnemy && enemy.FiringEnemy == _myEnemy)
                {
                    count++;
                }
            }
            // Only a count of zero allows the attack, e.g. one live mini-enemy projectile from
            // this enemy keeps it wandering until the next scan.
            if (count <= 0)
                return true;
        }

        return false;          
    }

    /// <summary>
    /// Aims 64 units past the target along the line from this enemy through it: self at (0,0) and
    /// target at (100,0) give (164,0).
    /// </summary>
    private void UpdateMoveTargetPos()
    {
        // move NEAR the enemy
        m_moveTargetPos = ((Vector2)_myEnemy.CurrentTarget.transform.position - (Vector2)this.transform.position).normalized * 64.0f + (Vector2)_myEnemy.CurrentTarget.transform.position;

        // move to one side of the enemy
        bool facingWrongWay = false;
        if (_myEnemy.IsWithinAcceptableAngleOfTarget() == false)
        {
            facingWrongWay = true;
            // Outside the acceptable angle, x moves only a quarter of the way, giving (41,0) in
            // the example, and the MinimumDistance check below is skipped.
            m_moveTargetPos = new Vector2(this.transform.position.x - (this.transform.position.x - m_moveTargetPos.x) * 0.25f, m_moveTargetPos.y);
        }

        if (!facingWrongWay)
        {
            // stay put if too close
            if (Vector2.Distance((Vector2)_myEnemy.CurrentTarget.transform.position, (Vector2)this.transform.position) < MinimumDistance)
            {
                m_moveTargetPos = this.transform.position;
            }
        }

        // Clamped to the room, then snapped to the nearest nav mesh point within 100 units when
        // one exists.
        m_moveTargetPos = GameGlobals.Instance.CurrentRoom.ClampToRoom(m_moveTargetPos);

        Vector2 closestPos;
        if (NavMeshUtils2D.ClosestPositionOnNavMesh(m_moveTargetPos, 100f, out closestPos))
        {
            m_moveTargetPos = closestPos;
        }
        
        m_updateTimer = 1.0f;
    }
}
