using UnityEngine;
using System;

/// <summary>
/// Used in: Enemy_Houdini, Enemy Grab Bug Exploder
/// Idle_FollowPlayer extension of IdleBehaviour
/// This class contains the idling logic of the basic follow player (tries to surround the player)
/// </summary>
public class Idle_FollowPlayer : IdleBehaviour
{
    [Space]
    [Header("Follow")]
    [SerializeField]
    float surroundRadius;

    float m_ChooseCoordsTimer;
    Vector2 m_targetPos;


    [Space]
    [Header("Debug")]
    [SerializeField] float m_randomTime;
    protected override void Start()
    {
        base.Start();
        m_targetPos = _myEnemy.CurrentTarget.transform.position;
        m_randomTime = UnityEngine.Random.Range(0f, 2f);
        CreateNavAgentIfNeeded();
    }

    protected override IdleState State
    {
        get { return _idleState; }
        set
        {
            if(value == IdleState.IS_Charge_Charge) //Follow player state
            {
                TurnAgent(true);
                m_randomTime = UnityEngine.Random.Range(0f, 2f);
                // m_ChooseCoordsTimer is not reset here, so a target picked less than 4 seconds
                // ago is kept.
                ChooseTargetCoords();
                _myEnemyAnimationController.IdleMove();
            }
            base.State = value;
        }
    }


    public override void ProcessIdle()
    {
        base.ProcessIdle();

        switch (State)
        {
            case IdleState.IS_Charge_Charge:
                // On arrival the timer is zeroed so the next ring point is chosen at once for the
                // following approach.
                if (_myEnemy.AtPosition(m_targetPos))
                {
                    if (m_agent.isActiveAndEnabled && m_agent.isOnNavMesh)
                    {
                        m_agent.destination = transform.position; //Stop moving
                    }
                    _myEnemy.MoveTargetPosition = transform.position;

                    _myEnemyAnimationController.IdleStill();
                    m_ChooseCoordsTimer = 0; //forces to choose new target position
                    ChooseTargetCoords();
                    State = IdleState.IS_Charge_End;
                }
                else //Not close to target position
                {
                    // While moving, this only ticks the timer down; the target changes once every
                    // 4 seconds.
                    ChooseTargetCoords(); //checks new target position before going towards player, (priority to player)
                    if (m_agent.isActiveAndEnabled && m_agent.isOnNavMesh)
                    {
                        m_agent.destination = m_targetPos;
                    }
                    _myEnemy.MoveTargetPosition = m_targetPos;
                   
                }
                break;

            case IdleState.IS_Charge_End:
                _myEnemy.FaceTarget(); //always face the player when idling
                // The enemy only moves again once the player is beyond surroundRadius, and only
                // after its random delay of 0 to 2 seconds runs out. The delay is not reset if the
                // player comes back inside the radius.
                if (Vector2.Distance(transform.position, _myEnemy.CurrentTarget.transform.position) > surroundRadius) //only after a cetain distance from player, it will stop idling, until time is 0
                {
                    m_randomTime -= Time.deltaTime;
                    if (m_randomTime <= 0)
                    {
                        if (m_agent.isActiveAndEnabled && m_agent.isOnNavMesh)
                        {
                            m_agent.destination = m_targetPos;
                        }
                        _myEnemy.MoveTargetPosition = m_targetPos;
                        State = IdleState.IS_Charge_Charge;
                    }
                }
                break;
        }
    }

    public override void IdleStarts()
    {
        base.IdleStarts();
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
    /// Chooses target positions around player (stays surroundRadius away from player, so then it can attack with melee attacks)
    /// </summary>
    void ChooseTargetCoords()
    {
        m_ChooseCoordsTimer -= Time.deltaTime;

        if (m_ChooseCoordsTimer <= 0)
        {
            // A random direction scaled to surroundRadius gives a point on the ring; with radius 3
            // and direction (0.6, 0.8), the target is player + (1.8, 2.4). Normalizing a
            // zero-length direction would give the player's own position.
            m_targetPos = UnityEngine.Random.insideUnitCircle.normalized * surroundRadius + (Vector2)_myEnemy.CurrentTarget.transform.position; //normalized returns vector with magnitude 1, so then multiplied by the surround radius to e a distance of X
            m_targetPos = GameGlobals.Instance.CurrentRoom.ClampToRoom(m_targetPos); //clamp in the case the enemy decides to jump into walls
            Vector2 closestPos;
            // The snap search here is only 10 units, much tighter than the other behaviours, so
            // the ring point is not moved far.
            if (NavMeshUtils2D.ClosestPositionOnNavMesh(m_targetPos, 10f, out closestPos))
            {
                m_targetPos = closestPos;
            }

            AWDebug.DrawDebugCross(m_targetPos, Color.cyan, 5.0f);
            m_ChooseCoordsTimer = 4.0f;
        }
    }

}
