/*
 * Runs an enemy's idle loop that alternates chasing with charge attacks, using up one skin stage
 * per attack until it has to retreat and refill. In IS_Idle it steers the nav agent to a point
 * beside its target, refreshed every 0.25 seconds, and after at least m_minChaseTime at that
 * point, or m_maxChaseTime at most, it enters IS_Attack_In, which stops, faces the target and
 * plays the pre-charge animation. IS_Attack enables firing, and when its animation ends or firing
 * is blocked the skin steps one stage toward Empty. At Empty the enemy retreats from the target
 * for m_retreatTimer seconds, then IS_Recharge restores the Full skin and returns to idle once the
 * refill animation ends.
 */
using UnityEngine;

public class Idle_Waterghouler : IdleBehaviour
{
    /// <summary>
    /// Stages in order. The integer value goes up by one per attack and is clamped at Empty, and
    /// ToString gives the skin name passed to SetSkin.
    /// </summary>
    enum SkinProgression
    {
        Full,
        Two_Thirds,
        One_Third,
        Empty
    }

    float m_shoutTimer;
    /// <summary>
    /// Current chase or retreat destination, copied to both the agent and Enemy.MoveTargetPosition.
    /// </summary>
    Vector2 m_moveTargetPos;
	[Space(10)]
	[Header("State debug")]
    [SerializeField] SkinProgression m_currentSkin;
	/// <summary>
	/// Countdown until the destination is recomputed. It is not reset on a state change, so a new
	/// state can keep the previous target for up to one interval.
	/// </summary>
	[SerializeField] float m_updateTimer;

	[Space(10)]
	[Header("State values")]
    public float m_chaseDistance = 128;
    public float m_maxChaseTime = 10;
    /// <summary>
    /// In IS_Idle an attack begins once the enemy is at its move target after more than this many
    /// seconds, or after m_maxChaseTime seconds whether or not it got there.
    /// </summary>
    public float m_minChaseTime = 3;
    public float m_fleeDistance = 300;
    /// <summary>
    /// Seconds spent retreating before the refill starts, whether or not the flee point was
    /// reached.
    /// </summary>
    public float m_retreatTimer = 5;

    protected override IdleState State
    {
        get
        {
            return _idleState;
        }
        set
        {
            // Entry actions run before base.State, so the timer and animation flag are reset after
            // them; states not listed here only get the base reset.
            switch (value)
            {
                case IdleState.IS_Idle:
                    TurnAgent(true);
                    _myEnemyAnimationController.IdleMove();
					_myEnemy.CanBeInterruptedBySuck = true;
					_myEnemy.CanKnockBack = true;
					_myEnemy.CanHitPause = true;

                    _myEnemy.DoNotFire(true);
                    break;
                case IdleState.IS_Attack_In:
                    TurnAgent(false);
                    // Pins the move target to the current spot while the agent is off, then calls
                    // Facing(false) when the target lies to the right and Facing(true) otherwise.
                    _myEnemy.MoveTargetPosition = transform.position;
                    if (transform.position.x < _myEnemy.CurrentTarget.transform.position.x)
                    {
                        _myEnemyAnimationController.Facing(false);
                    }
                    else
                    {
                        _myEnemyAnimationController.Facing(true);
                    }
                    _myEnemyAnimationController.PlayAnim("Charge_Pre", false, true);
					_myEnemy.CanBeInterruptedBySuck = false;
					_myEnemy.CanKnockBack = false;
					_myEnemy.CanHitPause = false;

                    _myEnemy.DoNotFire(true);
                    // Reset empties the clip counter and cancels the reload wait, so the attack
                    // starts with a fresh clip.
                    _myEnemy.RangedAttack.Reset();
                    AudioManager.Instance.PlayGhostAttack(_myEnemy);
                    break;
                case IdleState.IS_Attack:
                    // Charge plays with Charge_End queued after it; IS_Attack in ProcessIdle waits
                    // for _animationFinished before moving on.
                    _myEnemyAnimationController.PlayAnim("Charge", false, false);
                    _myEnemyAnimationController.AddAnim("Charge_End", false, true);
                    _myEnemy.DoNotFire(false);
                    break;
                case IdleState.IS_Retreat:
					_myEnemy.CanBeInterruptedBySuck = true;
					_myEnemy.CanKnockBack = true;
					_myEnemy.CanHitPause = true;

                    TurnAgent(true);
                    _myEnemyAnimationController.IdleMove();
                    _myEnemy.DoNotFire(true);
                    break;
                case IdleState.IS_Recharge:
                    TurnAgent(false);
                    _myEnemy.MoveTargetPosition = transform.position;
                    // The skin is set back to Full before the refill animation plays.
                    m_currentSkin = SkinProgression.Full;
                    _myEnemyAnimationController.SetSkin(m_currentSkin.ToString());
                    _myEnemyAnimationController.PlayAnim("Refill", false, true);
                    break;
            }

            base.State = value;
        }
    }

    protected override void Start()
    {
        base.Start();
        // An agent is always ensured here because the chase and retreat states read and assign
        // m_agent.
        CreateNavAgentIfNeeded();
        m_currentSkin = SkinProgression.Full;

        // Firing stays off until the IS_Attack entry turns it on; every other state listed in the
        // setter, except IS_Recharge, turns it off again.
        _myEnemy.DoNotFire(true);
    }

    public override void ProcessIdle()
    {
        base.ProcessIdle();

        switch (State)
        {
            case IdleState.IS_Idle:
                // The agent only receives the new destination when it is enabled and on the
                // navmesh, but the enemy's MoveTargetPosition is updated either way.
                if (m_updateTimer <= 0)
                {
                    UpdateChaseMoveTargetPos();
                    if (m_agent.isActiveAndEnabled && m_agent.isOnNavMesh)
                    {
                        m_agent.destination = m_moveTargetPos;
                    }
                    _myEnemy.MoveTargetPosition = m_moveTargetPos;
                }
                else
                {
                    m_updateTimer -= Time.deltaTime;
                }

                // Example with the defaults: reaching the point at 2 s still waits until 3 s;
                // never reaching it forces the check after 10 s.
                if ((_myEnemy.AtPosition(_myEnemy.MoveTargetPosition) && _stateTimer > m_minChaseTime) || _stateTimer > m_maxChaseTime)
                {
                    // Assigning IS_Idle again restarts the state timer, so a blocked attack is
                    // retried only after another chase of at least m_minChaseTime.
                    if (_myEnemy.RangedAttack.WillBeBlockedFromFiring)
                    {
                        State = IdleState.IS_Idle;
                    }
                    else
                    {
                        State = IdleState.IS_Attack_In;
                    }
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
                    // Steps one stage: Full to Two_Thirds, Two_Thirds to One_Third, One_Third to
                    // Empty, and Empty stays at Empty. Reaching Empty sends the enemy to retreat;
                    // any other stage returns it to chasing.
                    int skin = (int)m_currentSkin + 1;
                    if (skin > (int)SkinProgression.Empty)
                    {
                        skin = (int)SkinProgression.Empty;
                    }

                    m_currentSkin = (SkinProgression)skin;

                    _myEnemyAnimationController.SetSkin(m_currentSkin.ToString());
                    
                    if (skin == (int)SkinProgression.Empty)
                    {
                        State = IdleState.IS_Retreat;
                    }
                    else
                    {
                        State = IdleState.IS_Idle;
                    }                    
                }
                else if(_myEnemy.RangedAttack.WillBeBlockedFromFiring)
                {
                    int skin = (int)m_currentSkin + 1;
                    if (skin > (int)SkinProgression.Empty)
                    {
                        skin = (int)SkinProgression.Empty;
                    }

                    m_currentSkin = (SkinProgression)skin;

                    _myEnemyAnimationController.SetSkin(m_currentSkin.ToString());

                    if (skin == (int)SkinProgression.Empty)
                    {
                        State = IdleState.IS_Retreat;
                    }
                    else
                    {
                        State = IdleState.IS_Idle;
                    }
                }
                break;
            case IdleState.IS_Retreat:
                if (m_updateTimer <= 0)
                {
                    UpdateRetreatMoveTargetPos();
                    if (m_agent.isActiveAndEnabled && m_agent.isOnNavMesh)
                    {
                        m_agent.destination = m_moveTargetPos;
                    }
                    _myEnemy.MoveTargetPosition = m_moveTargetPos;
                }
                else
                {
                    m_updateTimer -= Time.deltaTime;
                }

                if(_stateTimer > m_retreatTimer)
                {
                    State = IdleState.IS_Recharge;
                }

                break;
            case IdleState.IS_Recharge:
                if(_animationFinished)
                {
                    State = IdleState.IS_Idle;
                }
                break;
        }

        AWDebug.DrawDebugCross(m_moveTargetPos, Color.cyan, 5.0f);

        m_shoutTimer -= Time.deltaTime;
        if (m_shoutTimer <= 0)
        {
            m_shoutTimer = 1.0f;
        }
    }

	public override void IdleStarts()
	{
		base.IdleStarts();
        _myEnemy.DoNotFire(true);
	}

	/// <summary>
	/// Restores the flags that IS_Attack_In turns off, in case idle ends part-way through an
	/// attack.
	/// </summary>
	public override void IdleEnds()
	{
		_myEnemy.CanBeInterruptedBySuck = true;
		_myEnemy.CanKnockBack = true;
		_myEnemy.CanHitPause = true;

		base.IdleEnds();
	}

    /// <summary>
    /// Picks the side from the sign of AimAngle: a negative angle puts the point m_chaseDistance to
    /// the right of the target, otherwise to the left. If IsInsideRoom rejects that point with a
    /// margin of 32, the opposite side is used without another check. The result is then snapped to
    /// the closest navmesh position within 40 units. Example: target x 500, AimAngle -10 and
    /// distance 128 give x 628.
    /// </summary>
    void UpdateChaseMoveTargetPos()
    {
        float sidewaysOffset = -1;
        if(PlayerControls.Instance.AimAngle < 0)
        {
            sidewaysOffset = 1;
        }
        m_moveTargetPos = new Vector2(_myEnemy.CurrentTarget.transform.position.x + (sidewaysOffset*m_chaseDistance), _myEnemy.CurrentTarget.transform.position.y);
        if(!GameGlobals.Instance.CurrentRoom.IsInsideRoom(m_moveTargetPos, 32f))
        {
            m_moveTargetPos = new Vector2(_myEnemy.CurrentTarget.transform.position.x + (-sidewaysOffset*m_chaseDistance), _myEnemy.CurrentTarget.transform.position.y);
        }

        NavMeshUtils2D.ClosestPositionOnNavMesh(m_moveTargetPos, 40.0f, out m_moveTargetPos);
        m_updateTimer = 0.25f;
    }

    /// <summary>
    /// Asks the room for a point m_fleeDistance away from the target, refreshed once a second
    /// rather than every 0.25 seconds as in the chase.
    /// </summary>
    void UpdateRetreatMoveTargetPos()
    {
        m_moveTargetPos = GameGlobals.Instance.Building.CurrentFloor.CurrentRoom.GetRoomPositionAwayFrom(_myEnemy.CurrentTarget.transform.position, m_fleeDistance, true);
        m_updateTimer = 1.0f;
    }
}
