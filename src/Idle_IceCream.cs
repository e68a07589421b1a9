/*
 * Runs a ranged enemy's idle phase as a loop: it wanders near the target in IS_Idle, then steps
 * through IS_Attack_In, IS_Attack and IS_Attack_Out, and returns to IS_Idle. Setting State runs
 * the new step's entry actions before passing the value to the base setter. ProcessIdle, called
 * per tick, picks each transition from the base state timer and _animationFinished, and
 * UpdateMoveTargetPos picks the wander point.
 */
using UnityEngine;

public class Idle_IceCream : IdleBehaviour
{
    [Space(5)]
    [Header("Idle_IceCream")]
    [Tooltip("Max time I spend wandering between attacks")]
    public ScalingValue _wanderTimeMin;
    public ScalingValue _wanderTimeMax;

    private Vector2 m_moveTargetPos = new Vector2();

	private float m_updateTimer = 0.0f;

    [Space(5)]
    [Header("Debug")]
    [SerializeField]
    private float _calculatedWanderTimeMin;

    [SerializeField]
    private float _calculatedWanderTimeMax;

    [Tooltip("How close to it's target does this ghost want to be?")]
    public float MinimumDistance = 32.0f;

    protected override IdleState State 
	{ 
		get
		{
			return _idleState;
		}
		set
		{
			switch(value)
			{
				case IdleState.IS_Idle:
					TurnAgent(true);
                    _myEnemy.DoNotFire();
                    _myEnemy.CanBeInterruptedBySuck = true;
                    _myEnemy.CanHitPause = true;
                    _myEnemy.CanKnockBack = true;
                    _myEnemyAnimationController.IdleMove();

					UpdateMoveTargetPos();

                    _stateTimerMax = Random.Range(_calculatedWanderTimeMin, _calculatedWanderTimeMax);
                    break;

                case IdleState.IS_Attack_In:
                    TurnAgent(false);
                    _myEnemy.DoNotFire();

					// Pins the move target to the current spot so the enemy holds still through
					// the attack; the interrupt, hit-pause and knockback flags below stay off
					// until IS_Idle turns them on again.
					_myEnemy.MoveTargetPosition = (Vector2) this.transform.position;
                    _myEnemy.CanBeInterruptedBySuck = false;
                    _myEnemy.CanHitPause = false;
                    _myEnemy.CanKnockBack = false;

                    _myEnemy.RangedAttack.Reset();

                    _myEnemyAnimationController.PlayAnim("Charge_1_Scoop_Pre", false, true);
                    AudioManager.Instance.PlayGhostAttack(_myEnemy);
                    break;

                case IdleState.IS_Attack:
                    // Firing is allowed only during this step; IS_Attack_Out and IS_Idle turn it
                    // off again.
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
        CreateNavAgentIfNeeded();
    }

	public override void ProcessIdle() 
	{
		base.ProcessIdle();
		switch (State)
        {
            case IdleState.IS_Idle:
				// Recomputes about once a second, since UpdateMoveTargetPos resets m_updateTimer
				// to 1; the timer starts at 0, so the first IS_Idle tick recomputes at once.
				if(m_updateTimer <= 0.0f)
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

				// Attacks only once the random wait has passed and the enemy is within its
				// acceptable angle; a blocked shot instead re-enters IS_Idle, whose setter rolls a
				// new wait and move target.
				if (_stateTimer > _stateTimerMax && _myEnemy.IsWithinAcceptableAngleOfTarget())
                {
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
				// Checked on every wind-up tick, so a shot that becomes blocked cancels the attack
				// before firing is ever allowed.
				if (_myEnemy.RangedAttack.WillBeBlockedFromFiring)
				{
					State = IdleState.IS_Idle;
				}
				else
				{
					if (_animationFinished)
					{
						State = IdleState.IS_Attack;
					}
				}

                // Keeps turning toward the target while the attack plays; Facing(false) is used
                // when the target lies at a larger x.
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

    /// <summary>
    /// Aims 64 units past the target along the line from this enemy through it, e.g. self at (0,0)
    /// and target at (100,0) give (164,0).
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
			// Outside the acceptable angle, x moves only a quarter of the way from here, so the
			// example becomes (41,0) with y unchanged, and the MinimumDistance check is skipped.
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

		// Clamped to the current room, then snapped to the nearest nav mesh point within 100 units
		// when one is found.
		m_moveTargetPos = GameGlobals.Instance.CurrentRoom.ClampToRoom(m_moveTargetPos);

        Vector2 closestPos;
        if (NavMeshUtils2D.ClosestPositionOnNavMesh(m_moveTargetPos, 100f, out closestPos))
        {
            m_moveTargetPos = closestPos;
        }

        m_updateTimer = 1.0f;
    }
}
