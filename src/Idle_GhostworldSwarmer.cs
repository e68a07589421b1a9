/*
 * Makes a swarmer wander to spots away from its own position until it takes damage. From then on
 * it loops between dashing to such a spot and pausing for half a second with its slime dropper
 * switched on. The State setter applies speed, agent and animation setup for each state.
 * ProcessIdle watches for arrival, damage and the pause timer, and Update turns the slime off
 * whenever the enemy is dazed. IsEnemyDamaged and the wander setup share the saved health value.
 */
using UnityEngine;

public class Idle_GhostworldSwarmer : IdleBehaviour
{
    [Space]
    [Header("Slime")]
    [SerializeField] private SlimeDropper slime;

    private Vector2 m_targetPos;
    private Vector2 m_randomPos;
    /// <summary>
    /// Health seen at the last check; a drop below it counts as being hit.
    /// </summary>
    private float m_savedEnemyHealth;
    private bool m_EnemyWasDazed;
    /// <summary>
    /// Pause length in seconds for IS_Charge_End. It is counted down there and reset to 0.5 after
    /// each pause.
    /// </summary>
    private float m_idleTimer = 0.5f;


    [Space]
    [Header("Speed")]
    [Tooltip("Wander speed and die on explosion speed")]
    [SerializeField] private float wanderSpeed = 50f;
    [SerializeField] private float chargeSpeed = 80f;
    [SerializeField, Range(0f, 5f)] private float angrySpeedMultiplier = 2f;

    #region Unity
    protected override void Start()
    {
        base.Start();
        m_savedEnemyHealth = _myEnemy.Health;
        CreateNavAgentIfNeeded();
    }

    protected override void Update()
    {
        // Marks the daze so the next IS_Wander re-reads health. Damage taken while dazed then does
        // not trigger an immediate charge.
        if (_myEnemy.State == Enemy.EnemyState.ES_dazed)
        {
            slime.gameObject.SetActive(false);
            m_EnemyWasDazed = true;
        }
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
                    if (m_EnemyWasDazed)
                    {
                        m_EnemyWasDazed = false;
                        m_savedEnemyHealth = _myEnemy.Health;
                    }
                    TurnAgent(true);
                    _myEnemy.DoNotFire(true);
                    // Keeps the agent's current acceleration and uses the enemy's own angry
                    // multiplier.
                    SetSpeed(wanderSpeed, m_agent.acceleration, _myEnemy._angrySpeedMultiplier);
                    _myEnemyAnimationController.IdleMove();
                    break;
                case IdleState.IS_Charge_Charge:
                    TurnAgent(false);
                    _myEnemy.Speed = chargeSpeed;
                    _myEnemy.DoNotFire(true);
                    FleeToRandomSpot();
                    _myEnemyAnimationController.AttackMove(true);
                    AudioManager.Instance.PlayGhostAttack(_myEnemy);
                    break;
                case IdleState.IS_Charge_End:
                    TurnAgent(false);
                    _myEnemy.Speed = chargeSpeed;
                    _myEnemy.DoNotFire(true);
                    _myEnemyAnimationController.PlayAnim("Recover", false, true);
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
            case IdleState.IS_Wander:
                // Reaching the current spot picks a new one away from here, so the enemy keeps
                // moving while it wanders.
                if (_myEnemy.AtPosition(_myEnemy.MoveTargetPosition))
                {
                    FleeToRandomSpot();
                }
                if (IsEnemyDamaged())
                {
                    State = IdleState.IS_Charge_Charge;
                }
                break;
            case IdleState.IS_Charge_Charge:
                if (_myEnemy.AtPosition(_myEnemy.MoveTargetPosition))
                {
                    State = IdleState.IS_Charge_End;
                    // Slime drops only while the enemy pauses between dashes.
                    slime.gameObject.SetActive(true);
                }
                AWDebug.DrawDebugCross(_myEnemy.MoveTargetPosition, Color.red, 5f);
                break;
            case IdleState.IS_Charge_End:
                m_idleTimer -= Time.deltaTime;
                if (m_idleTimer <= 0)
                {
                    FleeToRandomSpot();
                    slime.gameObject.SetActive(false);
                    m_idleTimer = 0.5f;
                    State = IdleState.IS_Charge_Charge;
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

    private bool IsEnemyDamaged()
    {
        // Updates the saved value whenever it reports a hit, so each drop fires once. For example,
        // saved 10 and health 8 return true and store 8; on the next frame, health 8 returns
        // false.
        if (_myEnemy.Health < m_savedEnemyHealth)
        {
            m_savedEnemyHealth = _myEnemy.Health;
            return true;
        }
        return false;
    }

    private void FleeToRandomSpot()
    {
        // Picks a room position fleeDistance away from where the enemy stands, clamps it into the
        // room and snaps it to the navmesh within 100 units when possible.
        m_randomPos = GameGlobals.Instance.Building.CurrentFloor.CurrentRoom.GetRoomPositionAwayFrom(transform.position, _myEnemy.fleeDistance, true);
        m_randomPos = GameGlobals.Instance.CurrentRoom.ClampToRoom(m_randomPos);

        if (NavMeshUtils2D.ClosestPositionOnNavMesh(m_randomPos, 100.0f, out Vector2 hit))
        {
            m_randomPos = hit;
        }

        if (m_agent.isActiveAndEnabled && m_agent.isOnNavMesh)
        {
            m_agent.destination = m_randomPos;
        }
        _myEnemy.MoveTargetPosition = m_randomPos;
        AWDebug.DrawDebugCross(m_randomPos, Color.cyan, 5f);
    }
}
