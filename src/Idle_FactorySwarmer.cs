using UnityEngine;

/// <summary>
/// Used in: Enemy_Slimebeast_Large
/// Idle_FactorySwarmer extension of IdleBehaviour
/// This class contains the idling logic of the beast (like a STAB Bug)
/// </summary>
public class Idle_FactorySwarmer : IdleBehaviour
{

    [Space]
    [Header("Slime")]
    public GameObject slimeGenerator;

    Vector2 m_targetPos;
    Vector2 m_randomPos;

    float m_savedEnemyHealth;
    bool m_EnemyWasDazed = false;

    protected override void Start()
    {
        base.Start();
        // This health baseline is what IsEnemyDamaged compares against; any drop below it triggers
        // the charge.
        m_savedEnemyHealth = _myEnemy.Health; //gets enemy health
        CreateNavAgentIfNeeded();
    }

    /// <summary>
    /// This override does not call base.Update, so any per-frame work in the base Update is skipped
    /// here.
    /// </summary>
    protected override void Update()
    {
        // The dazed flag lets the next Wander entry reset the health baseline, so damage taken
        // before it does not retrigger a charge.
        if (_myEnemy.State == Enemy.EnemyState.ES_dazed) //Detects if enemy was attacked, to be used as charge mechanism
        {
            m_EnemyWasDazed = true;
        }
    }

    protected override IdleState State
    {
        get { return _idleState; }
        set
        {
            switch (value)
            {
                case IdleState.IS_Wander: //Moves to random spots
                    TurnAgent(true);
                    _myEnemy.DoNotFire(true);

                    if (m_EnemyWasDazed) //if it was attacked, sets enemy health as default
                    {
                        m_EnemyWasDazed = false;
                        m_savedEnemyHealth = _myEnemy.Health;
                    }

                    _myEnemyAnimationController.IdleMove();
                    break;

                case IdleState.IS_Charge_Charge: //Approach player when attacked
                    // The agent is off while charging, so movement comes only from
                    // MoveTargetPosition heading straight at the player.
                    TurnAgent(false);
                    _myEnemy.DoNotFire(true);
                    m_targetPos = _myEnemy.CurrentTarget.transform.position;
                    _myEnemy.MoveTargetPosition = m_targetPos; //send target pos as player location
                    _myEnemyAnimationController.AttackMove(); 
                    // The slime generator is switched on here and nothing in this class switches
                    // it off.
                    slimeGenerator.gameObject.SetActive(true); //Activates the box containing projectile creation (looking at player)
                    AudioManager.Instance.PlayGhostAttack(_myEnemy);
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

                if (_myEnemy.AtPosition(_myEnemy.MoveTargetPosition)) //reached the position, flee to another spot
                {
                    FleeToRandomSpot();
                }

                // Checked after the wander retarget, so a hit on the same frame still switches to
                // charging.
                if (IsEnemyDamaged()) //Applys charge function when attacked
                {
                    State = IdleState.IS_Charge_Charge;
                }
                break;

            case IdleState.IS_Charge_Charge:
                // Arrival is tested against last frame's player position before it is refreshed
                // below.
                if (_myEnemy.AtPosition(_myEnemy.MoveTargetPosition)) //reached player, kill itself
                {
                    _myEnemy.Die();
                }

                //Always moves to player position
                m_targetPos = _myEnemy.CurrentTarget.transform.position;
                _myEnemy.MoveTargetPosition = m_targetPos;
                AWDebug.DrawDebugCross(_myEnemy.MoveTargetPosition, Color.red, 5.0f);
                break;
        }
    }

    public override void IdleStarts()
    {
        base.IdleStarts();
        State = IdleState.IS_Wander; //Wander around room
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
    /// Checks if enemy health is lower than initial, used to apply charge function
    /// </summary>
    /// <returns></returns>
    bool IsEnemyDamaged()
    {
        if(_myEnemy.Health < m_savedEnemyHealth)
        {
            // The baseline follows current health, so each hit reports damage only once.
            m_savedEnemyHealth = _myEnemy.Health;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Same as Idle_Cloche fleeing function
    /// </summary>
    void FleeToRandomSpot()
    {
        //Chooses random position away from enemy
        m_randomPos = GameGlobals.Instance.Building.CurrentFloor.CurrentRoom.GetRoomPositionAwayFrom(transform.position, _myEnemy.fleeDistance, true);

        //Clamp the position to ensure it's within the room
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
