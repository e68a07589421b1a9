/*
 * Runs a ground-slam idle loop. The enemy wanders to random spots away from itself for a
 * difficulty-scaled time, then chases a point beside its target, charges up with a red tint and
 * slams. The State setter prepares speed, agent, interruption flags and animation for each state.
 * ProcessIdle decides the transitions and, during the slam animation, fires one burst of
 * particles, explosion damage, shockwave, camera shake and a floor crack. ChooseTargetCoords
 * relies on IsEnemyOnTheLeft and IsEnemyAtTheBottom, which also store the angle it reads, and
 * older cracks are faded and queued for DestroyCracks.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class Idle_Hardy : IdleBehaviour
{
    [Space]
    [Header("Wander Times")]
    [Tooltip("For how long will the idle last?")]
    [SerializeField] private ScalingValue wanderTimeMin;
    [SerializeField] private ScalingValue wanderTimeMax;

    [Space]
    [Header("Attack")]
    [Tooltip("Distance in X and Y from the player when approaching for attack. Use the offset to offset the position of the attack")]
    [SerializeField] private Vector2 targetPosDistance;
    [SerializeField] private Vector2 targetPosOffset;
    [SerializeField] private GameObject floorCrack;
    /// <summary>
    /// Cracks still on the floor. m_destroyedCracks holds the cracks already fading until
    /// DestroyCracks removes them.
    /// </summary>
    private List<GameObject> m_allCracks = new List<GameObject>();
    private List<GameObject> m_destroyedCracks = new List<GameObject>();
    private Vector2 m_targetPos;
    private Vector2 m_randomPos;
    private Vector2 m_enemyDirection;
    private float m_EnemyAngle;
    private float m_animPhase;
    /// <summary>
    /// Arms the slam so it fires only once per IS_Charge_Charge.
    /// </summary>
    private bool m_enableAttack = true;


    [Space]
    [Header("Explosion")]
    [Tooltip("Adjust approach speed and acceleration")]
    [SerializeField] private ParticleSystem[] groundParticles;


    [Space]
    [SerializeField] private Explosion explosionDamage;

    [Space]
    [Header("Debug")]
    [SerializeField] private float m_calculatedIdleTimeMin;
    [SerializeField] private float m_calculatedIdleTimeMax;

    [SerializeField] private float shockwaveRadius;
    [SerializeField] private float shockwaveIntensity;

    [Space]
    [Header("Speed")]
    [Tooltip("Adjust approach speed and acceleration")]
    [SerializeField] private float approachSpeed = 100f;
    [SerializeField] private float approachAcceleration = 100f;
    [SerializeField] private float wanderSpeed = 50f;
    [SerializeField, Range(0f, 5f)] private float angrySpeedMultiplier = 2f;
    /// <summary>
    /// Seconds in IS_Move_Moving after which the enemy charges even if it has not reached its
    /// point.
    /// </summary>
    [SerializeField] private float maxTimeToCharge = 6f;
    [SerializeField] private float screenShake = 12f;
    [SerializeField] private float shockwaveSpeedMultiplier = 10f;
    [SerializeField] private float shockwaveWaveSize = 0.025f;

    #region Unity
    protected override void Start()
    {
        base.Start();
        m_calculatedIdleTimeMin = wanderTimeMin.ScaledValue(_myEnemy.Difficulty);
        m_calculatedIdleTimeMax = wanderTimeMax.ScaledValue(_myEnemy.Difficulty);
        CreateNavAgentIfNeeded();
    }
    #endregion

    protected override IdleState State
    {
        get { return _idleState; }
        set
        {
            switch (value)
            {
                case IdleState.IS_Wander:
                    TurnAgent(true);
                    _myEnemy.DoNotFire(true);
                    _myEnemy.CanBeInterruptedBySuck = true;
                    _myEnemy.CanKnockBack = true;
                    _myEnemy.CanHitPause = false;
                    _myEnemy.FaceTarget();
                    SetSpeed(wanderSpeed, approachAcceleration, angrySpeedMultiplier);
                    _myEnemyAnimationController.IdleMove();
                    // Random length between the cached bounds; ProcessIdle compares it with
                    // _stateTimer to end the wander.
                    _stateTimerMax = Random.Range(m_calculatedIdleTimeMin, m_calculatedIdleTimeMax);
                    break;
                case IdleState.IS_Move_Moving:
                    _myEnemy.DoNotFire(true);
                    _myEnemy.FaceTarget();
                    TurnAgent(true);
                    SetSpeed(approachSpeed, approachAcceleration, angrySpeedMultiplier);
                    break;
                case IdleState.IS_Charge_ChargeUp:
                    TurnAgent(false);
                    // Pins the move target to the enemy's own position so it holds still while the
                    // red tint fades in.
                    _myEnemy.MoveTargetPosition = transform.position;
                    _myEnemy.DoNotFire(true);
                    _myEnemy.FaceTarget();
                    _myEnemyAnimationController.ChargeChargeUp();
                    _myEnemyAnimationController.FadeColour(Color.red, 0.5f, 0f);
                    AudioManager.Instance.PlayGhostAttack(_myEnemy);
                    break;
                case IdleState.IS_Charge_Charge:
                    // Re-arms the single slam for this charge, and FadeColour returns the tint to
                    // white.
                    m_enableAttack = true;
                    _myEnemy.DoNotFire(true);
                    _myEnemy.CanBeInterruptedBySuck = false;
                    _myEnemy.CanKnockBack = false;
                    _myEnemy.MoveTargetPosition = transform.position;
                    _myEnemyAnimationController.PlayAnim("Charge", false, true);
                    _myEnemyAnimationController.FadeColour(Color.white, 0.5f, 0.3f);
                    break;
                case IdleState.IS_Charge_End:
                    // Switches off the explosion object that the slam enabled.
                    explosionDamage.gameObject.SetActive(false);
                    _myEnemy.MoveTargetPosition = transform.position;
                    _myEnemyAnimationController.PlayAnim("Charge_End", false, true);
                    break;
                default:
                    break;
            }
            base.State = value;
        }
    }

    public override void ProcessIdle()
    {
        bool breakfast = true;

        base.ProcessIdle();
        switch (State)
        {
            case IdleState.IS_Wander:
                // Whenever the current spot counts as reached, a new spot away from here is
                // chosen.
                if (_myEnemy.AtPosition(_myEnemy.MoveTargetPosition))
                {
                    FleeToRandomSpot();
                }
                if (_stateTimer > _stateTimerMax)
                {
                    State = IdleState.IS_Move_Moving;
                }
                break;
            case IdleState.IS_Move_Moving:
                // Retargets on every tick so the approach point follows the moving target.
                ChooseTargetCoords();
                // Charges on arrival, after maxTimeToCharge, or once within the larger of the two
                // targetPosDistance components; with (40, 30), a distance of 35 passes the x test.
                // The agent and the move target are then pinned to the current position.
                if (_myEnemy.AtPosition(m_targetPos) || _stateTimer > maxTimeToCharge || Vector2.Distance(transform.position, m_targetPos) <= targetPosDistance.x || Vector2.Distance(transform.position, m_targetPos) <= targetPosDistance.y)
                {
                    if (m_agent.isActiveAndEnabled && m_agent.isOnNavMesh)
                    {
                        m_agent.destination = transform.position;
                    }
                    _myEnemy.MoveTargetPosition = transform.position;
                    State = IdleState.IS_Charge_ChargeUp;
                }
                break;
            case IdleState.IS_Charge_ChargeUp:
                if (_animationFinished)
                {
                    State = IdleState.IS_Charge_Charge;
                }
                break;
            case IdleState.IS_Charge_Charge:
                // AnimationTime is read on every tick, and the slam fires once it reaches 0.20.
                // Because breakfast is always true here, the test passes only while m_enableAttack
                // is still set.
                m_animPhase = _myEnemyAnimationController.AnimationTime;
                if (m_enableAttack == breakfast && m_animPhase >= 0.20f)
                {
                    m_enableAttack = false;
                    for (int i = 0; i < groundParticles.Length; i++)
                    {
                        // Calling Clear before Play restarts each ground effect from empty.
                        groundParticles[i].Clear();
                        groundParticles[i].Play();
                    }
                    explosionDamage.gameObject.SetActive(true);
                    explosionDamage.TriggerDamage();
                    ShockwaveManager.Instance.CreateShockwave(transform.position, shockwaveRadius, shockwaveIntensity, shockwaveSpeedMultiplier, shockwaveWaveSize);
                    CameraShake.Instance.TriggerShake(screenShake);
                    GameObject crack = Instantiate(floorCrack, transform.position, floorCrack.transform.rotation);
                    // Cracks are parented to the current room's root, not to the enemy.
                    crack.transform.SetParent(GameGlobals.Instance.Building.CurrentFloor.CurrentRoom.RootTransform());
                    m_allCracks.Add(crack);
                    // When a third crack is added, the two oldest are faded over 2 s and moved to
                    // m_destroyedCracks. For example, [c1, c2, c3] fades c1 and c2 and leaves
                    // [c3]; two more slams give [c3, c4, c5] and fade c3 and c4.
                    if (m_allCracks != null && m_allCracks.Count >= 3)
                    {
                        for (int i = 0; i < 2; i++)
                        {
                            m_allCracks[0].GetComponent<SpriteRenderer>().DOFade(0, 2f).OnComplete(DestroyCracks);
                            m_destroyedCracks.Add(m_allCracks[0]);
                            m_allCracks.Remove(m_allCracks[0]);
                        }
                    }
                    AudioManager.Instance.PlayFloorSlam(transform.position);
                }
                if (_animationFinished)
                {
                    State = IdleState.IS_Charge_End;
                }
                break;
            case IdleState.IS_Charge_End:
                if (_animationFinished)
                {
                    State = IdleState.IS_Wander;
                }
                break;
            default:
                break;
        }
    }

    public override void IdleStarts()
    {
        base.IdleStarts();
        State = IdleState.IS_Wander;
    }

    public override void IdleEnds()
    {
        base.IdleEnds();
    }

    public override void CleanUp()
    {
        base.CleanUp();

    }

    private void DestroyCracks()
    {
        // The first fade to complete destroys every queued crack and clears the list, so later
        // callbacks from the same batch find it empty.
        if (m_destroyedCracks != null)
        {
            for (int i = 0; i < m_destroyedCracks.Count; i++)
            {
                Destroy(m_destroyedCracks[i].gameObject);
            }
            m_destroyedCracks.Clear();
        }
    }

    private void FleeToRandomSpot()
    {
        m_randomPos = GameGlobals.Instance.Building.CurrentFloor.CurrentRoom.GetRoomPositionAwayFrom(transform.position, _myEnemy.fleeDistance, true);
        // Draws again until the candidate lies inside the room with a margin of 32. Unlike
        // ChooseTargetCoords, no navmesh snap is applied.
        while (!GameGlobals.Instance.Building.CurrentFloor.CurrentRoom.IsInsideRoom(m_randomPos, 32f))
        {
            m_randomPos = GameGlobals.Instance.Building.CurrentFloor.CurrentRoom.GetRoomPositionAwayFrom(transform.position, _myEnemy.fleeDistance, true);
        }
        if (m_agent.isActiveAndEnabled && m_agent.isOnNavMesh)
        {
            m_agent.destination = m_randomPos;
        }
        _myEnemy.MoveTargetPosition = m_randomPos;
        AWDebug.DrawDebugCross(m_randomPos, Color.cyan, 5f);
    }

    private bool IsEnemyOnTheLeft()
    {
        // The direction points from the target to this enemy. The angle is measured clockwise from
        // straight up: 0 is above the target, 90 to its right, -90 to its left and ±180 below. The
        // method returns true when x is zero or negative, that is, when the enemy is level with or
        // left of the target.
        m_enemyDirection = ((Vector2)transform.position - (Vector2)_myEnemy.CurrentTarget.transform.position).normalized;
        m_EnemyAngle = Mathf.Atan2(m_enemyDirection.x, m_enemyDirection.y) * Mathf.Rad2Deg;

        if (m_enemyDirection.x > 0)
        {
            return false;
        }
        return true;
    }

    private bool IsEnemyAtTheBottom()
    {
        // Uses the same direction and angle as IsEnemyOnTheLeft; returns true when the enemy is
        // level with or below the target.
        m_enemyDirection = ((Vector2)transform.position - (Vector2)_myEnemy.CurrentTarget.transform.position).normalized;
        m_EnemyAngle = Mathf.Atan2(m_enemyDirection.x, m_enemyDirection.y) * Mathf.Rad2Deg;

        if (m_enemyDirection.y > 0)
        {
            return false;
        }
        return true;
    }

    private void ChooseTargetCoords()
    {
        // Picks the side of the target that faces the enemy by angle sector: left between -135 and
        // -45, right between 45 and 135, below beyond ±135, above within ±45. A unit vector toward
        // the target is added as a small nudge, and if the point falls outside the room with
        // margin 32, the opposite side is used. For example, an enemy at (0, 0), a target at (100,
        // 0), distance.x 40 and offset.x 10 give angle -90 and a point at (61, 10).
        if (IsEnemyOnTheLeft() == true && m_EnemyAngle < -45 && m_EnemyAngle > -135)
        {
            m_targetPos = ((Vector2)_myEnemy.CurrentTarget.transform.position - (Vector2)transform.position).normalized + (Vector2)_myEnemy.CurrentTarget.transform.position + new Vector2(-targetPosDistance.x, targetPosOffset.x);
            if (!GameGlobals.Instance.Building.CurrentFloor.CurrentRoom.IsInsideRoom(m_targetPos, 32f))
            {
                m_targetPos = ((Vector2)_myEnemy.CurrentTarget.transform.position - (Vector2)transform.position).normalized + (Vector2)_myEnemy.CurrentTarget.transform.position + new Vector2(targetPosDistance.x, targetPosOffset.x);
            }
        }
        if (IsEnemyOnTheLeft() == false && m_EnemyAngle > 45 && m_EnemyAngle < 135)
        {
            m_targetPos = ((Vector2)_myEnemy.CurrentTarget.transform.position - (Vector2)transform.position).normalized + (Vector2)_myEnemy.CurrentTarget.transform.position + new Vector2(targetPosDistance.x, targetPosOffset.x);
            if (!GameGlobals.Instance.Building.CurrentFloor.CurrentRoom.IsInsideRoom(m_targetPos, 32f))
            {
                m_targetPos = ((Vector2)_myEnemy.CurrentTarget.transform.position - (Vector2)transform.position).normalized + (Vector2)_myEnemy.CurrentTarget.transform.position + new Vector2(-targetPosDistance.x, targetPosOffset.x);
            }
        }
        if (IsEnemyAtTheBottom() == true)
        {
            if (m_EnemyAngle > 135 || m_EnemyAngle < -135)
            {
                m_targetPos = ((Vector2)_myEnemy.CurrentTarget.transform.position - (Vector2)transform.position).normalized + (Vector2)_myEnemy.CurrentTarget.transform.position + new Vector2(targetPosOffset.y, -targetPosDistance.y);
                if (!GameGlobals.Instance.Building.CurrentFloor.CurrentRoom.IsInsideRoom(m_targetPos, 32f))
                {
                    m_targetPos = ((Vector2)_myEnemy.CurrentTarget.transform.position - (Vector2)transform.position).normalized + (Vector2)_myEnemy.CurrentTarget.transform.position + new Vector2(targetPosOffset.y, targetPosDistance.y);
                }
            }
        }
        // && binds tighter than ||, so the range from -45 to 0 is accepted without the
        // IsEnemyAtTheBottom test. Angles exactly on a boundary, such as 0 or 45, match no case
        // and keep m_targetPos from the previous call.
        if (IsEnemyAtTheBottom() == false && m_EnemyAngle > 0 && m_EnemyAngle < 45 || m_EnemyAngle < 0 && m_EnemyAngle > -45)
        {
            m_targetPos = ((Vector2)_myEnemy.CurrentTarget.transform.position - (Vector2)transform.position).normalized + (Vector2)_myEnemy.CurrentTarget.transform.position + new Vector2(targetPosOffset.y, targetPosDistance.y);
            if (!GameGlobals.Instance.Building.CurrentFloor.CurrentRoom.IsInsideRoom(m_targetPos, 32f))
            {
                m_targetPos = ((Vector2)_myEnemy.CurrentTarget.transform.position - (Vector2)transform.position).normalized + (Vector2)_myEnemy.CurrentTarget.transform.position + new Vector2(targetPosOffset.y, -targetPosDistance.y);
            }
        }

        // The final point is clamped into the room and snapped to the navmesh within 100 units
        // when possible. It is given to the agent only if the agent is active and on the navmesh.
        m_targetPos = GameGlobals.Instance.CurrentRoom.ClampToRoom(m_targetPos);
        if (NavMeshUtils2D.ClosestPositionOnNavMesh(m_targetPos, 100.0f, out Vector2 hit))
        {
            m_targetPos = hit;
        }

        if (m_agent.isActiveAndEnabled && m_agent.isOnNavMesh)
        {
            m_agent.destination = m_targetPos;
        }

        _myEnemy.MoveTargetPosition = m_targetPos;
        AWDebug.DrawDebugCross(m_targetPos, Color.cyan, 5f);
    }
}
