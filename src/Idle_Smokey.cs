/*
 * Runs a smoke-throwing enemy that wanders between flee spots until it has been hit, then winds up
 * and charges past its target. It switches on a shared smoke cloud as each charge starts. Start
 * spawns the floor markers, makes sure a BlockingSmoke exists and registers with it, scales the
 * timing values and records the health baseline used to detect hits. Update only notes whether the
 * enemy was dazed, and the Wander setup then resets the baseline. ProcessIdle cycles through
 * Wander, ChargeUp, Charge and Charge_End, and once this is the last enemy it charges again as
 * soon as it returns to Wander.
 */
using UnityEngine;


public class Idle_Smokey : IdleBehaviour
{
    /// <summary>
    /// These are difficulty-scaled bounds for how long each Wander stint lasts before a charge is
    /// allowed. Start scales them into m_calculatedIdleTimeMin and m_calculatedIdleTimeMax.
    /// </summary>
    [Space]
    [Header("Wander Times")]
    [Tooltip("For how long will the idle last when in cooldown after an attack?")]
    [SerializeField] private ScalingValue wanderTimeMin;
	[SerializeField] private ScalingValue wanderTimeMax;

    // The decoy
    [Space]
    [Header("Smoke")]
    [SerializeField] private GameObject smoke;
	/// <summary>
	/// These are bounds for the value that is rolled and passed to BlockingSmoke.SwitchOn when a
	/// charge turns the smoke on.
	/// </summary>
	[SerializeField] private ScalingValue waitAmountMin;
	[SerializeField] private ScalingValue waitAmountMax;

	// Private Vars
	private Vector2 m_targetPos;
    private Vector2 m_randomPos;
    private Vector2 m_enemyDirection;
    private float m_EnemyAngle;
    /// <summary>
    /// This is the health baseline. IsEnemyDamaged compares against it and lowers it to each new
    /// value, so every drop is reported only once.
    /// </summary>
    private float m_savedEnemyHealth;

    /// <summary>
    /// Update sets this while the enemy is dazed, and the Wander setup consumes it.
    /// </summary>
    private bool m_EnemyWasDazed;

    // The target system
    private FloorTarget m_floorTarget;
    private FloorChevron m_floorChevron;

    // Debug
    [Space]
    [Header("Debug")]
    [SerializeField] private float m_calculatedIdleTimeMin;
    [SerializeField] private float m_calculatedIdleTimeMax;
    [SerializeField] private float m_calculatedWaitAmountMin;
    [SerializeField] private float m_calculatedWaitAmountMax;


    [Space]
    [Header("Speed")]
	[Tooltip("Adjust approach speed and acceleration")]
	[SerializeField]
	private float wanderSpeed = 50.0f;
	[SerializeField]
	private float chargeSpeed = 50.0f;
	/// <summary>
	/// This multiplier is passed to SetSpeed for both wandering and charging, in place of the
	/// enemy's own angry multiplier.
	/// </summary>
	[SerializeField] 
    [Range(0.0f,5.0f)]
    private float angrySpeedMultiplier = 2.0f;

    #region Overrides

	// Called on start
	protected override void Start()
    {
        base.Start();

        // Create the floor thing
        GameObject newRotationTarget = GameObject.Instantiate(EnemyManager.Instance._floorTarget, Vector3.zero, transform.rotation);
        m_floorTarget = newRotationTarget.GetComponent<FloorTarget>();
        m_floorTarget.Enemy = _myEnemy;
        m_floorTarget.Setup();

        GameObject newFloorChevron = GameObject.Instantiate(EnemyManager.Instance._floorChevron, Vector3.zero, transform.rotation);
        m_floorChevron = newFloorChevron.GetComponent<FloorChevron>();
        m_floorChevron.Enemy = _myEnemy;
        m_floorChevron.Setup();
        

        // RegisterSmokey is called right after this, so the smoke prefab must make itself
        // BlockingSmoke.Instance while it is being instantiated. With several Smokeys, only the
        // first one creates the cloud.
        if (!BlockingSmoke.Instance)
        {// Create the smoke cloud
            GameObject.Instantiate(smoke);
        }
        BlockingSmoke.Instance.RegisterSmokey();

        // Scaling
        m_calculatedIdleTimeMin = wanderTimeMin.ScaledValue(_myEnemy.Difficulty);
        m_calculatedIdleTimeMax = wanderTimeMax.ScaledValue(_myEnemy.Difficulty);
        m_calculatedWaitAmountMin = waitAmountMin.ScaledValue(_myEnemy.Difficulty);
        m_calculatedWaitAmountMax = waitAmountMax.ScaledValue(_myEnemy.Difficulty);

        m_savedEnemyHealth = _myEnemy.Health;

        CreateNavAgentIfNeeded();
    }

    protected override void Update()
    {
        // This is all Update does: it records the daze so the next Wander entry can act on it.
        if (_myEnemy.State == Enemy.EnemyState.ES_dazed)
        {
            m_EnemyWasDazed = true;
        }
    }

    // States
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

                    // Resetting the baseline after a daze means damage taken up to this point
                    // cannot trigger the next charge.
                    if (m_EnemyWasDazed)
                    {
                        m_EnemyWasDazed = false;
                        m_savedEnemyHealth = _myEnemy.Health;
                    }
                    
                    SetSpeed(wanderSpeed, m_agent.acceleration, angrySpeedMultiplier);

                    _myEnemyAnimationController.IdleMove();
                    _stateTimerMax = UnityEngine.Random.Range(m_calculatedIdleTimeMin, m_calculatedIdleTimeMax);
                    break;

                case IdleState.IS_Charge_ChargeUp:
                    TurnAgent(false);
                    _myEnemy.MoveTargetPosition = transform.position;

					// SetSpeed resets the acceleration - this is needed!
					SetSpeed(chargeSpeed, m_agent.acceleration, angrySpeedMultiplier);

					_myEnemy.DoNotFire(true);
                    _myEnemy.FaceTarget();
                    _myEnemyAnimationController.ChargeChargeUp();
                    // The charge point lies 128 units beyond the target, with no distance cap. For
                    // example, a target 200 units to the right of the enemy gives a point 328
                    // units to the right, while the markers below sit on the target itself.
                    m_targetPos = ((Vector2)_myEnemy.CurrentTarget.transform.position - (Vector2)transform.position).normalized * 128.0f + (Vector2)_myEnemy.CurrentTarget.transform.position;
                    
                    // Update the floor target
                    m_floorTarget.Place(_myEnemy.CurrentTarget.transform.position, 0.5f);
                    m_floorChevron.Place(transform.position, _myEnemy.CurrentTarget.transform.position, 0.5f);

                    // Tints the enemy red for the wind-up, and Charge_End fades the tint back
                    // unless this is the last enemy.
                    _myEnemyAnimationController.FadeColour(Color.red, 0.0f, 0.0f);//Magic Numbers!!
                    AudioManager.Instance.PlayGhostAttack(_myEnemy);
                    break;

                case IdleState.IS_Charge_Charge:
                    _myEnemy.CanKnockBack = false;
                    _myEnemyAnimationController.ChargeCharge();
                    _myEnemy.MoveTargetPosition = m_targetPos;
                    // Smoke is switched on only when it is currently off, so a charge while the
                    // cloud is already on leaves the cloud as it is.
                    if (BlockingSmoke.Instance && !BlockingSmoke.Instance.isSmokeEnabled)
                    {
                        AudioManager.Instance.PlaySFX(this.transform, "EnemyAttack_Smoke");
                        BlockingSmoke.Instance.SwitchOn(UnityEngine.Random.Range(m_calculatedWaitAmountMin,m_calculatedWaitAmountMax));
                    }
                    m_floorTarget.FadeOut();
                    m_floorChevron.FadeOut();
                    break;

                case IdleState.IS_Charge_End:
                    _myEnemyAnimationController.PlayAnim("Charge_End", false, true);
                    // The last enemy keeps its red tint, in step with ProcessIdle, which makes it
                    // charge again straight away.
                    if(!EnemyManager.Instance.LastEnemy())
                    {
                        _myEnemyAnimationController.FadeColour(Color.white, 0.5f, 0.0f);//Magic Numbers!!
                    }
                    break;
            }

            // Assign locally
            base.State = value;
        }
    }

    // Process the idle logic
    public override void ProcessIdle()
    {
        base.ProcessIdle();

        // Process state logic
        switch (State)
        {
            case IdleState.IS_Wander:
                // Are we there yet?
                if (_myEnemy.AtPosition(_myEnemy.MoveTargetPosition))
                {
                    FleeToRandomSpot();
                }

                // IsEnemyDamaged runs first and consumes any health drop, even when the other
                // conditions fail. For example, a hit from 100 to 90 while the timer is still
                // short lowers the baseline to 90, so once the timer runs out another hit is
                // needed to charge. Being the last enemy bypasses all three conditions.
                if ((IsEnemyDamaged() && _myEnemy.IsOnScreen() && _stateTimer >= _stateTimerMax) || EnemyManager.Instance.LastEnemy())
                {
                    State = IdleState.IS_Charge_ChargeUp;
                }
                break;

            case IdleState.IS_Charge_ChargeUp:
                if (_animationFinished)
                {
                    State = IdleState.IS_Charge_Charge;
                }
                AWDebug.DrawDebugCross(_myEnemy.MoveTargetPosition, Color.red, 5.0f);
                break;

            case IdleState.IS_Charge_Charge:
                if (_myEnemy.AtPosition(_myEnemy.MoveTargetPosition))
                {
                    State = IdleState.IS_Charge_End;
                }
                break;

            case IdleState.IS_Charge_End:
                if (_animationFinished)
                {
                    // After every charge the enemy goes back to wandering, which re-rolls the
                    // stint length and clears any pending daze.
                    State = IdleState.IS_Wander;
                }
                break;
        }
    }

    // Called when idle process starts
    public override void IdleStarts()
    {
        base.IdleStarts();
        // The enemy starts out wandering, so its first charge needs a hit, a finished timer and
        // being on screen, unless it is already the last enemy.
        State = IdleState.IS_Wander;
    }

    // Called when idle process ends
    public override void IdleEnds()
    {
        base.IdleEnds();

        // Switch off the target
        if (m_floorTarget)
        {
            m_floorTarget.FadeOut();
        }
        if (m_floorChevron)
        {
            m_floorChevron.FadeOut();
        }
    }

    // Cleanup
    public override void CleanUp()
    {
        base.CleanUp();
        if (m_floorTarget)
        {
            Destroy(m_floorTarget.gameObject);
        }
        if (m_floorChevron)
        {
            Destroy(m_floorChevron.gameObject);
        }
        if (BlockingSmoke.Instance)
        {
            // Tells the shared cloud this Smokey is gone, pairing with RegisterSmokey in Start.
            BlockingSmoke.Instance.SmokeyKilled();
        }
    }
    
    #endregion

    #region Health Check

    private bool IsEnemyDamaged()
    {
        // Any drop below the baseline counts once. For example, health falling from 100 to 90
        // returns true and moves the baseline to 90, and later calls return false until health
        // falls again.
        if(_myEnemy.Health < m_savedEnemyHealth)
        {
            m_savedEnemyHealth = _myEnemy.Health;
            return true;
        }
        return false;
    }
    #endregion

    // Flee logic
    private void FleeToRandomSpot()
    {
        // Picks a spot away from the enemy using its fleeDistance, clamps it into the room, then
        // snaps it to the navmesh within 100 units when a point is found there.
        m_randomPos = GameGlobals.Instance.Building.CurrentFloor.CurrentRoom.GetRoomPositionAwayFrom(this.transform.position, _myEnemy.fleeDistance, true);

        // Keep the position inside the room
        m_randomPos = GameGlobals.Instance.CurrentRoom.ClampToRoom(m_randomPos, 0.0f, 0.0f, 0.0f, 0.0f);

        // See if the position is blocked - and then try to move to the nearest navmesh
        Vector2 newPos;
        if (NavMeshUtils2D.ClosestPositionOnNavMesh(m_randomPos, 100.0f, out newPos))
        {
            m_randomPos = newPos;
        }

        // Assign to the agent
        if (m_agent.isActiveAndEnabled && m_agent.isOnNavMesh)
        {
            m_agent.destination = m_randomPos;
        }

        // This is set even when the agent could not take the destination, because Wander's arrival
        // check reads MoveTargetPosition.
        _myEnemy.MoveTargetPosition = m_randomPos;
        AWDebug.DrawDebugCross(m_randomPos, Color.cyan, 5.0f);
    }
}
