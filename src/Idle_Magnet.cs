/*
 * Drives a magnet enemy's idle behaviour as a loop of five states. It wanders beside its target
 * for a random, difficulty-scaled time, then charges to a point next to the target and plays a
 * wind-up. It then pulls the player toward itself for a fixed time, winds down and wanders again.
 * ProcessIdle decides each frame when to change state, and the State setter applies each state's
 * one-time setup before handing the value to the base class. ChooseTargetCoords runs about once a
 * second during Wander and Charge_Charge, and its approach point feeds both the NavMeshAgent and
 * the enemy; Update and CleanUp switch off the attack effects when the enemy is dazed or removed.
 */
using UnityEngine;
using UnityEngine.AI;

public class Idle_Magnet : IdleBehaviour
{
    [Space]
    [Header("Wander Times")]
    [Tooltip("For how long will the Magnet wander before attacking")]
    [SerializeField] private ScalingValue wanderTimeMin;
    [SerializeField] private ScalingValue wanderTimeMax;

    [Space]
    [Header("Attack")]
    [Tooltip("Distance in X and Y from the player when approaching for attack")]
    [SerializeField] Vector2 targetPosDistance;
    /// <summary>
    /// X shifts the point vertically for side approaches; Y shifts it horizontally for approaches
    /// from above or below.
    /// </summary>
    [SerializeField] Vector2 targetPosOffset;
    [Tooltip("Used for sucking up debris")]
    [SerializeField] private GameObject suckCollider;
    [SerializeField] GameObject magnetParticles;

    /// <summary>
    /// Current approach point, rebuilt by ChooseTargetCoords and tested by Charge_Charge to decide
    /// when to stop.
    /// </summary>
    private Vector2 m_targetPos;
    private Vector2 m_enemyDirection;
    /// <summary>
    /// Written as a side effect of IsEnemyOnTheLeft and IsEnemyAtTheBottom, so ChooseTargetCoords
    /// reads it only right after calling one of them.
    /// </summary>
    private float m_EnemyAngle;
    /// <summary>
    /// Seconds until the next retarget; ChooseTargetCoords resets it to 1, and it counts down only
    /// while above zero.
    /// </summary>
    private float m_updateTimer;
    private ParticleSystem m_playerParticles;
    /// <summary>
    /// Its transform is moved directly during IS_Attack to drag the player.
    /// </summary>
    private GameObject m_playerTarget;
    
    [Space]

    [Header("Debug")]
    [SerializeField] private float m_calculatedIdleTimeMin;
    [SerializeField] private float m_calculatedIdleTimeMax;

    [Space]
    [Header("Speed")]
    [Tooltip("Adjust approach speed and acceleration")]
    [SerializeField] private float wanderSpeed = 50;
    [SerializeField] private float chargeSpeed = 50;
    [SerializeField, Range(0, 5)] private float angrySpeedMultiplier = 2f;
    /// <summary>
    /// Seconds after which the charge ends even if the point is never reached.
    /// </summary>
    [SerializeField] private float maxTimeToCharge = 6f;
    [SerializeField] private float attackDuration = 3;

    [Space]
    [SerializeField] private float suckSpeed = 5f;

    protected override void Start()
    {
        base.Start();

        // Computed once here, so a later change of difficulty does not alter the wander bounds.
        m_calculatedIdleTimeMin = wanderTimeMin.ScaledValue(_myEnemy.Difficulty);
        m_calculatedIdleTimeMax = wanderTimeMax.ScaledValue(_myEnemy.Difficulty);

        CreateNavAgentIfNeeded();

        m_playerParticles = GameObject.Find("MagnetAttraction").GetComponent<ParticleSystem>();
        if (m_playerParticles == null)
        {
            Debug.LogWarning("Missing MagnetAttraction from player");
        }
        m_playerTarget = PlayerControls.Instance.gameObject;
    }

    protected override void Update()
    {
        base.Update();

        // While dazed, the pull effects and sound are switched off every frame; the isPlaying and
        // activeSelf checks skip calls on effects that are already off.
        if (_myEnemy.State == Enemy.EnemyState.ES_dazed)
        {
            if (m_playerParticles && m_playerParticles.isPlaying)
            {
                m_playerParticles.Stop();
            }
            if (magnetParticles && magnetParticles.activeSelf)
            {
                magnetParticles.SetActive(false);
            }
            AudioManager.Instance.StopSFX(transform);
        }
    }

    #region State Functions

    protected override IdleState State
    {
        get { return _idleState; }
        set
        {
            // Each case applies one-time setup for the state being entered, and base.State is
            // assigned only after that setup.
            switch (value)
            {
                case IdleState.IS_Wander:
                    TurnAgent(true);
                    _myEnemy.DoNotFire(true);
                    _myEnemy.CanBeInterruptedBySuck = true;
                    _myEnemy.CanKnockBack = true;
                    _myEnemy.CanHitPause = false;
                    // Passing the agent's own acceleration keeps it unchanged while only the speed
                    // switches to wanderSpeed.
                    SetSpeed(wanderSpeed, m_agent.acceleration, angrySpeedMultiplier);
                    _myEnemyAnimationController.IdleMove();
                    // A fresh length is rolled on every entry, e.g. bounds 2 and 5 give any value
                    // from 2 to 5 seconds.
                    _stateTimerMax = UnityEngine.Random.Range(m_calculatedIdleTimeMin, m_calculatedIdleTimeMax);
                    break;

                case IdleState.IS_Charge_Charge:
                    TurnAgent(true);
                    SetSpeed(chargeSpeed, m_agent.acceleration, angrySpeedMultiplier);
                    _myEnemy.CanKnockBack = true;
                    _myEnemyAnimationController.IdleMove();
                    break;

                case IdleState.IS_Attack_In:
                    // Turning the agent off and pinning MoveTargetPosition to the current spot
                    // holds the enemy still for the wind-up.
                    TurnAgent(false);
                    _myEnemy.DoNotFire(true);
                    _myEnemy.MoveTargetPosition = transform.position;
                    _myEnemy.FaceTarget();
                    _myEnemyAnimationController.PlayAnim("Charge_Pre", false, true);
                    AudioManager.Instance.PlayGhostAttack(_myEnemy);
                    break;

                case IdleState.IS_Attack:
                    // The suck collider, both particle effects and the magnet sound all start
                    // here, and IS_Attack_Out turns each of them off again.
                    _myEnemy.CanBeInterruptedBySuck = false;
                    _myEnemy.CanHitPause = false;
                    _myEnemy.DoNotFire(true);
                    _myEnemyAnimationController.PlayAnim("Charge", true, true);
                    suckCollider.SetActive(true);
                    m_playerParticles.Play();
                    magnetParticles.SetActive(true);
                    AudioManager.Instance.PlaySFX(transform, "EnemyAttack_Magnet");
                    break;

                case IdleState.IS_Attack_Out:
                    _myEnemy.DoNotFire(true);
                    _myEnemyAnimationController.PlayAnim("Charge_End", false, true);
                    suckCollider.SetActive(false);
                    m_playerParticles.Stop();
                    magnetParticles.SetActive(false);
                    AudioManager.Instance.StopSFX(transform);
                    break;
            }
            base.State = value;
        }
    }

    #endregion

    public override void ProcessIdle()
    {
        base.ProcessIdle();

        // The cycle is Wander, Charge_Charge, Attack_In, Attack, Attack_Out, then Wander; only the
        // first two cases retarget the enemy.
        switch (State)
        {
            #region Wander
            case Idle_Magnet.IdleState.IS_Wander:
                if(m_updateTimer <= 0)
                {
                    // Retargets when the countdown is spent, otherwise counts down; since
                    // ChooseTargetCoords resets it to 1, the point follows the target about once a
                    // second.
                    ChooseTargetCoords();
                }
                else
                {
                    m_updateTimer-= Time.deltaTime;
                }
                //once timer has expired, 
                if (_stateTimer >= _stateTimerMax)
                {
                    //change to charge charge state
                    State = IdleState.IS_Charge_Charge;
                }
                break;
            #endregion

            #region Charge_Charge
            case Idle_Magnet.IdleState.IS_Charge_Charge:
                if (m_updateTimer <= 0)
                {
                    ChooseTargetCoords();
                }
                else
                {
                    m_updateTimer -= Time.deltaTime;
                }
                //if the ghost is at the target position
                if (_myEnemy.AtPosition(m_targetPos) || _stateTimer > maxTimeToCharge
                    || Vector2.Distance(transform.position, m_targetPos) <= targetPosDistance.x || Vector2.Distance(transform.position, m_targetPos) <= targetPosDistance.y)
                {
                    //stop the navMesh agent in place, change to IS_Attack_In
                    if(m_agent.isActiveAndEnabled && m_agent.isOnNavMesh)
                        m_agent.destination = (Vector2)transform.position;
                    // Reached when the enemy is at the point, has charged longer than
                    // maxTimeToCharge, or is within either targetPosDistance component of it; with
                    // (4, 2) the larger value decides, so the charge ends 4 units out. The agent
                    // destination and MoveTargetPosition are both set to the current spot so the
                    // enemy halts before the wind-up.
                    _myEnemy.MoveTargetPosition = transform.position;
                    State = IdleState.IS_Attack_In;
                }
                break;
            #endregion

            #region Attack_In
            case Idle_Magnet.IdleState.IS_Attack_In:
                //once animation has finished, go into attack
                if (_animationFinished)
                {
                    // Advances once the base reports the animation finished; in this state that is
                    // Charge_Pre, started by the setter.
                    State = IdleState.IS_Attack;
                }
                break;
            #endregion

            #region Charge_Attack
            case Idle_Magnet.IdleState.IS_Attack:
                // MoveTowards never overshoots, so the player moves at most suckSpeed times
                // deltaTime per frame, e.g. 5 at 60 frames per second is about 0.083 units, and
                // stops on the magnet's position.
                m_playerTarget.transform.position = Vector2.MoveTowards(m_playerTarget.transform.position, transform.position, suckSpeed * Time.deltaTime);
                //for attackDuration seconds
                if (_stateTimer > attackDuration)
                {
                    // Ends the pull after attackDuration seconds, which also shuts off the
                    // collider, particles and sound.
                    State = IdleState.IS_Attack_Out;
                }
                break;
            #endregion

            #region Attack_Out
            case Idle_Magnet.IdleState.IS_Attack_Out:
                //once animation has finished, return to IS_Wander
                if (_animationFinished)
                {
                    // Returning to Wander rolls a new wander length.
                    State = IdleState.IS_Wander;
                }
                break;
            #endregion
        }
    }

    #region Enemy functions

    public override void IdleStarts()
    {
        base.IdleStarts();
        // Entering idle always restarts the loop at Wander.
        State = IdleState.IS_Wander;
    }

    public override void IdleEnds()
    {
        base.IdleEnds();
    }

    public override void CleanUp()
    {
        base.CleanUp();
        // Stops the looping magnet sound and the player's particles when this behaviour is cleaned
        // up.
        AudioManager.Instance.StopSFX(transform);
        if(m_playerParticles)
        {
            m_playerParticles.Stop();
        }
    }

    #endregion

    #region Helper functions

    private bool IsEnemyOnTheLeft()
    {
        // The direction runs from the target to the enemy, so a positive x means the enemy is to
        // the right of its target.
        m_enemyDirection = ((Vector2)transform.position - (Vector2)_myEnemy.CurrentTarget.transform.position).normalized;

        // Atan2 gets x first, so the angle is measured clockwise from straight up: 0 above the
        // target, 90 right, -90 left, ±180 below.
        m_EnemyAngle = Mathf.Atan2(m_enemyDirection.x, m_enemyDirection.y) * Mathf.Rad2Deg;

        // An x of exactly 0 counts as left.
        if (m_enemyDirection.x > 0)
            return false;
        return true;
    }

    private bool IsEnemyAtTheBottom()
    {
        m_enemyDirection = ((Vector2)transform.position - (Vector2)_myEnemy.CurrentTarget.transform.position).normalized;

        m_EnemyAngle = Mathf.Atan2(m_enemyDirection.x, m_enemyDirection.y) * Mathf.Rad2Deg;

        // A y of exactly 0 counts as bottom.
        if (m_enemyDirection.y > 0)
            return false;
        return true;
    }

    private void ChooseTargetCoords()
    {
        //if the player is on the left and angle range is in the cardinal right
        if (IsEnemyOnTheLeft() && m_EnemyAngle < -45 && m_EnemyAngle > -135)
        {
            // The one-unit vector from enemy to target plus the side gap sets the point on the
            // enemy's side, e.g. enemy (-3,0), target (0,0), targetPosDistance.x 4 and
            // targetPosOffset.x 1 give angle -90 and point (1,0)+(0,0)+(-4,1) = (-3,1).
            m_targetPos = ((Vector2)_myEnemy.CurrentTarget.transform.position - (Vector2)transform.position).normalized + (Vector2)_myEnemy.CurrentTarget.transform.position + new Vector2(-targetPosDistance.x, targetPosOffset.x);

            // If that point lies outside the current room, the mirror point on the target's other
            // side is used instead.
            if (!GameGlobals.Instance.Building.CurrentFloor.CurrentRoom.IsInsideRoom(m_targetPos))
            {
                m_targetPos = ((Vector2)_myEnemy.CurrentTarget.transform.position - (Vector2)transform.position).normalized + (Vector2)_myEnemy.CurrentTarget.transform.position + new Vector2(targetPosDistance.x, targetPosOffset.x);
            }
        }
        //if player is on the right and not in the right cardinal angle range set
        if (!IsEnemyOnTheLeft() && m_EnemyAngle > 45 && m_EnemyAngle < 135)
        {
            // Counterpart for an enemy to the right, at angles between 45 and 135, preferring the
            // right side and falling back to the left.
            m_targetPos = ((Vector2)_myEnemy.CurrentTarget.transform.position - (Vector2)transform.position).normalized + (Vector2)_myEnemy.CurrentTarget.transform.position + new Vector2(targetPosDistance.x, targetPosOffset.x);

            if (!GameGlobals.Instance.Building.CurrentFloor.CurrentRoom.IsInsideRoom(m_targetPos))
            {
                m_targetPos = ((Vector2)_myEnemy.CurrentTarget.transform.position - (Vector2)transform.position).normalized + (Vector2)_myEnemy.CurrentTarget.transform.position + new Vector2(-targetPosDistance.x, targetPosOffset.x);
            }
        }

        if (IsEnemyAtTheBottom())
        {
            // Beyond ±135 the enemy is below the target, so the point goes below it, or above it
            // if below is outside the room.
            if (m_EnemyAngle > 135 || m_EnemyAngle < -135)
            {
                m_targetPos = ((Vector2)_myEnemy.CurrentTarget.transform.position - (Vector2)transform.position).normalized + (Vector2)_myEnemy.CurrentTarget.transform.position + new Vector2(targetPosOffset.y, -targetPosDistance.y);

                if (!GameGlobals.Instance.Building.CurrentFloor.CurrentRoom.IsInsideRoom(m_targetPos))
                {
                    m_targetPos = ((Vector2)_myEnemy.CurrentTarget.transform.position - (Vector2)transform.position).normalized + (Vector2)_myEnemy.CurrentTarget.transform.position + new Vector2(targetPosOffset.y, targetPosDistance.y);
                }
            }
        }

        // && binds before ||, so this reads as (not bottom and angle in 0..45) or (angle in
        // -45..0); both halves cover the band above the target. The bands are disjoint, so at most
        // one branch sets the point, and an angle exactly on 0, ±45 or ±135 keeps the previous
        // point.
        if (!IsEnemyAtTheBottom() && m_EnemyAngle > 0 && m_EnemyAngle < 45 || m_EnemyAngle < 0 && m_EnemyAngle > -45)
        {
            m_targetPos = ((Vector2)_myEnemy.CurrentTarget.transform.position - (Vector2)transform.position).normalized + (Vector2)_myEnemy.CurrentTarget.transform.position + new Vector2(targetPosOffset.y, targetPosDistance.y);

            if (!GameGlobals.Instance.Building.CurrentFloor.CurrentRoom.IsInsideRoom(m_targetPos))
            {
                m_targetPos = ((Vector2)_myEnemy.CurrentTarget.transform.position - (Vector2)transform.position).normalized + (Vector2)_myEnemy.CurrentTarget.transform.position + new Vector2(targetPosOffset.y, -targetPosDistance.y);
            }
        }

        // The point is clamped to the room, then snapped to the nearest NavMesh position within
        // 100 units; if none is found, the clamped point stays.
        m_targetPos = GameGlobals.Instance.CurrentRoom.ClampToRoom(m_targetPos);

        Vector2 bestPos;
        if (NavMeshUtils2D.ClosestPositionOnNavMesh(m_targetPos, 100.0f, out bestPos))
        {
            m_targetPos = bestPos;
        }

        // The agent destination is set only when the agent can path, while MoveTargetPosition is
        // always updated.
        if (m_agent.isActiveAndEnabled && m_agent.isOnNavMesh)
            m_agent.destination = m_targetPos;
        _myEnemy.MoveTargetPosition = m_targetPos;

        AWDebug.DrawDebugCross(m_targetPos, Color.cyan);

        // Schedules the next retarget one second later.
        m_updateTimer = 1;
    }

    #endregion
}
