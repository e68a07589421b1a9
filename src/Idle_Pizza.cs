/*
 * Runs a melee ghost's idle loop as a state machine. IdleStarts enters IS_Charge_Charge, where the
 * ghost chases its target's nav-mesh-clamped position, refreshing it every second or on arrival,
 * and roars at random intervals. Once it is inside targetPosDistance on both axes, it stops and
 * steps through IS_Attack_In, IS_Attack and IS_Attack_Out as each animation finishes. It then
 * waits in IS_Idle for a random time before charging again. The State setter does each state's
 * one-off setup before handing the value to the base, and ProcessIdle polls for transitions every
 * frame.
 */
using UnityEngine;


public class Idle_Pizza : IdleBehaviour
{
    #region Serialized Fields

    [Space]
    [Header("Idle Times")]

    [Tooltip( "For how long will the idle last?" )]
	[SerializeField]	private	ScalingValue	idleTimeMin;
	[SerializeField]	private	ScalingValue	idleTimeMax;

	[Space]
	[Header("Attack")]
	[Tooltip( "Distance in X and Y from the player that I'll stop to attack" )]
	[SerializeField]	private	Vector2			targetPosDistance;

	[Space]
	[Header("Roar Animation")]
	[Tooltip( "How often to play the roar animation?" )]
	[SerializeField]	private	ScalingValue	roarDelayMin;
	[SerializeField]	private	ScalingValue	roarDelayMax;

	[Space]
	[Header("Melee Collision")]
	[Tooltip( "Colliders that will be enabled for the hit attack" )]
	[SerializeField]	private	GameObject[]	meleeCollision;

	[Space]
	[Header("Debug")]
	[SerializeField]	private	float			m_calculatedIdleTimeMin;
	[SerializeField]	private	float			m_calculatedIdleTimeMax;
	[SerializeField]	private	float			m_calculatedRoarDelayMin;
	[SerializeField]	private	float			m_calculatedRoarDelayMax;

	#endregion

	private Vector2 m_targetPos;
    private Vector2 m_randomPos;
    private Vector2 m_enemyDirection;
    private float m_EnemyAngle;
	private float   m_roarDelay;
	private float   m_updateTimer;

    /// <summary>
    /// HandleRoarAnimation steps through these in order and wraps from Anim_End back to Anim_Init.
    /// </summary>
    private enum AnimState
    {
        Anim_Init,
        Anim_Roar,
        Anim_IdleMove,
        Anim_End        
    }

    [SerializeField]	private	AnimState   m_animState;

	protected override void Start()
	{
		base.Start();
		m_calculatedIdleTimeMin  = idleTimeMin.ScaledValue( _myEnemy.Difficulty );
		m_calculatedIdleTimeMax  = idleTimeMax.ScaledValue( _myEnemy.Difficulty );
		m_calculatedRoarDelayMin = roarDelayMin.ScaledValue( _myEnemy.Difficulty );
		m_calculatedRoarDelayMax = roarDelayMax.ScaledValue( _myEnemy.Difficulty );

		CreateNavAgentIfNeeded();
	}

	protected override IdleState State
	{
		get { return _idleState; }
		set
		{
			switch( value )
			{
				case IdleState.IS_Idle:
					TurnAgent( true );
					
					_myEnemy.DoNotFire( true );
					_myEnemy.CanBeInterruptedBySuck = true;
					_myEnemy.CanKnockBack = true;
					_myEnemy.CanHitPause = false;
					
					_myEnemyAnimationController.IdleStill();
					_myEnemy.FaceTarget();
					
					// With scaled bounds of 1 and 3, for example, the ghost waits somewhere from 1
					// to 3 seconds before charging again.
					_stateTimerMax = Random.Range( m_calculatedIdleTimeMin, m_calculatedIdleTimeMax );

					// The melee colliders are only switched on in IS_Attack, so turning them off
					// here limits hits to the attack window.
					SetMeleeCollision( false );
					break;

				case IdleState.IS_Charge_Charge:
                    // Restarting at Anim_Init makes the next HandleRoarAnimation call pick a fresh
                    // roar delay for this charge.
                    m_roarDelay = 0.0f;
                    m_animState = AnimState.Anim_Init;

                    TurnAgent( true );
                    _myEnemy.CanKnockBack = false;
                    // Setting the destination immediately gets the agent moving on entry, and it
                    // also restarts the one-second retarget countdown.
                    ChooseTargetCoords();
                    _myEnemyAnimationController.PlayAnim( "Idle_Move", true, false );                    
					break;

				case IdleState.IS_Attack_In:
					TurnAgent( false );
					_myEnemy.MoveTargetPosition = transform.position;
					_myEnemy.DoNotFire(true);
					_myEnemy.FaceTarget();
					_myEnemyAnimationController.PlayAnim( "Charge_Pre", false, true );
					AudioManager.Instance.PlayGhostAttack( _myEnemy );
					break;

				case IdleState.IS_Attack:
					_myEnemy.CanBeInterruptedBySuck = false;
					SetMeleeCollision( true );					
					_myEnemyAnimationController.PlayAnim( "Charge", false, true );
					AudioManager.Instance.PlaySFX(transform, "EnemyAttack_Pizza");
					break;

				case IdleState.IS_Attack_Out:
					_myEnemyAnimationController.PlayAnim( "Charge_End", false, true );
					break;
			}
			// The per-state setup above runs before the base setter receives the new value.
			base.State = value;
		}
	}
	
	public override void ProcessIdle()
	{
		base.ProcessIdle();
		switch( State )
		{
			case IdleState.IS_Idle:
				if ( _stateTimer > _stateTimerMax )
				{
					State = IdleState.IS_Charge_Charge;
				}
				break;

			case IdleState.IS_Charge_Charge:
				// The destination is refreshed when the countdown set by ChooseTargetCoords runs
				// out or the ghost reaches it; otherwise the countdown shrinks by the frame time.
				if ( m_updateTimer <= 0 || _myEnemy.AtPosition( m_targetPos ) )
				{
                    ChooseTargetCoords();
                }
                else
		            m_updateTimer -= Time.deltaTime;

                HandleRoarAnimation();

                // The stop area is a box rather than a circle. With targetPosDistance (100, 50),
                // an offset of (80, 60) passes the X test but fails the Y test, so the charge goes
                // on. CurrentTarget must be set here.
                if (Mathf.Abs(transform.position.x - _myEnemy.CurrentTarget.transform.position.x) <= targetPosDistance.x)//check if in X parameter of target
                {
                    if (Mathf.Abs(transform.position.y - _myEnemy.CurrentTarget.transform.position.y) <= targetPosDistance.y)//check if in Y parameter of target
                    {
                        // The agent is only given a destination while it is active and on the
                        // mesh; MoveTargetPosition is set either way.
                        if (m_agent.isActiveAndEnabled && m_agent.isOnNavMesh)//Stay still if in target area
                        {
                            m_agent.destination = transform.position;
                        }
                        _myEnemy.MoveTargetPosition = transform.position;

                        //state transitions
                        State = IdleState.IS_Attack_In;
                    }
                }
                break;

			case IdleState.IS_Attack_In:
				if ( _animationFinished )
				{
					State = IdleState.IS_Attack;
				}
				break;

			case IdleState.IS_Attack:
				if ( _animationFinished )
				{
					State = IdleState.IS_Attack_Out;
				}
				break;

			case IdleState.IS_Attack_Out:
				if ( _animationFinished )
				{
                    State = IdleState.IS_Idle;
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

    private void HandleRoarAnimation()
    {
        switch (m_animState)
        {
            case AnimState.Anim_Init: // pick a random roar delay between the scaled min and max
                m_roarDelay = Random.Range(m_calculatedRoarDelayMin, m_calculatedRoarDelayMax);
                // Clearing the flag means Anim_IdleMove waits for a finish reported after this
                // point rather than one left over from an earlier animation.
                _animationFinished = false;
                m_animState = AnimState.Anim_Roar;
                break;

            case AnimState.Anim_Roar:
                m_roarDelay -= Time.deltaTime;

                if (m_roarDelay <= 0)
                {
                    // The roar plays once per cycle, after which Anim_IdleMove waits for it to end
                    // before resuming the looping move animation.
                    AudioManager.Instance.PlayGhostAttack(_myEnemy);
                    _myEnemyAnimationController.PlayAnim("Roar", false, true);
                    m_animState = AnimState.Anim_IdleMove;
                }
                break;

            case AnimState.Anim_IdleMove:
                if (_animationFinished)
                {
                    _myEnemyAnimationController.PlayAnim("Idle_Move", true, false);
                    m_animState = AnimState.Anim_End;
                }
                break;

            // Returning to Anim_Init gives each roar cycle a new random delay.
            case AnimState.Anim_End:
                m_animState = AnimState.Anim_Init;
                break;
        }
    }

    //Sets enemy melee collision on or off
	private void SetMeleeCollision( bool bEnable = true)
	{
		if( bEnable )
		{
			// turn collision on
			for( int i = 0; i < meleeCollision.Length; i++ )
			{
				meleeCollision[i].SetActive( true );
			}
		}
		else
		{
			// turn collision off
			for( int i = 0; i < meleeCollision.Length; i++ )
			{
				meleeCollision[i].SetActive( false );
			}
		}
	}
    
    //Find target and set target pos
    private void ChooseTargetCoords()
    {
        // The chase target is the target's own position with no offset, and CurrentTarget must not
        // be null.
        m_targetPos = _myEnemy.CurrentTarget.transform.position;

        // Clamp it to the nav mesh if it's not on it.
        Vector2 navMeshpoint;
        // If no nav-mesh point is found within the 100 radius, the raw target position is kept.
        if(NavMeshUtils2D.ClosestPositionOnNavMesh( m_targetPos, 100.0f, out navMeshpoint ) )
		{
			m_targetPos = navMeshpoint;
		}

		// Check if the agent's active, because this might get called during our location transition animation.
		if( m_agent.isActiveAndEnabled && m_agent.isOnNavMesh)
		{
			m_agent.destination = m_targetPos;
		}
		_myEnemy.MoveTargetPosition = m_targetPos;
		AWDebug.DrawDebugCross( m_targetPos, Color.cyan, 5.0f );
		// Resets the countdown that ProcessIdle's IS_Charge_Charge case decrements before
		// retargeting.
		m_updateTimer = 1.0f;
    }
}
