/*
 * Drives a candle enemy's idle loop as a state machine: it picks a spot beside the current target,
 * moves there in bursts timed to the walk animation, then plays a three-part attack and rests. The
 * State setter runs each state's entry actions, and ProcessIdle checks each frame whether to
 * advance. Idle durations are computed once in Start from difficulty and are read whenever IS_Idle
 * is entered. Movement goes through both the nav agent, when it is on a nav mesh, and the enemy's
 * MoveTargetPosition.
 */
using UnityEngine;

public class Idle_Candle : IdleBehaviour
{
  private enum EnemyMovement
  {
    Check,
    Moving
  }

  // Public
  [Space]
  [Header("Idle Times")]
  [Tooltip("For how long will the idle last?")]
  [SerializeField] private ScalingValue idleTimeMin;
  [SerializeField] private ScalingValue idleTimeMax;
  [Space]
  [Header("Attack")]
  [Tooltip("Distance in Y from the player that I'll stop to attack")]
  [SerializeField] private float targetPosDistance;
  [Tooltip("Distance in X from the player that I'll try and move to")]
  [SerializeField] private float targetPosOffset;

  // Private
  private EnemyMovement m_enemyMovement;
  /// <summary>
  /// Normalized time of the current animation, copied on each ProcessIdle call and read by
  /// EnableMovement to start and stop movement within a cycle.
  /// </summary>
  private float m_animPhase;
  /// <summary>
  /// Seconds until the charge target is recomputed; ChooseTargetCoords resets it to 2, so while
  /// charging the target is refreshed about every two seconds.
  /// </summary>
  private float m_updateTimer;
  private Vector2 m_targetPos;
  private Vector2 m_randomPos;
  private Vector2 m_enemyDirection;

  // Debug
  [Space]
  [Header("Debug")]
  [SerializeField] private float m_calculatedIdleTimeMin;
  [SerializeField] private float m_calculatedIdleTimeMax;
  [Space]
  [Header("Approach")]
  [Tooltip("Adjust approach speed and acceleration")]
  [SerializeField] private float approachSpeed = 65.0f;
  [SerializeField] private float approachAcceleration = 70.0f;
  /// <summary>
  /// Seconds the charge may last, compared with the inherited state timer, before the attack starts
  /// regardless of position.
  /// </summary>
  [SerializeField] private float maxTimeToCharge = 6.0f;

  protected override void Start()
  {
    base.Start();

    // Calculate scalings

    m_calculatedIdleTimeMin = idleTimeMin.ScaledValue(_myEnemy.Difficulty);
    m_calculatedIdleTimeMax = idleTimeMax.ScaledValue(_myEnemy.Difficulty);

    // Create nav agent if needed

    CreateNavAgentIfNeeded();
  }


  protected override IdleState State
  {
    get
    {
      return _idleState;
    }
    set
    {
      // State Starting

      switch (value)
      {
        case IdleState.IS_Idle:

          TurnAgent(true);
          _myEnemy.FaceTarget();
          _myEnemy.DoNotFire(true);
          _myEnemy.CanBeInterruptedBySuck = true;
          _myEnemy.CanKnockBack = true;
          _myEnemy.CanHitPause = false;
          _myEnemyAnimationController.IdleStill();

          // Random.Range with floats can return either bound, so with a minimum of 1 and a maximum
          // of 3 the rest lasts anywhere from 1 to 3 seconds.
          _stateTimerMax = UnityEngine.Random.Range(m_calculatedIdleTimeMin, m_calculatedIdleTimeMax);
          break;
        case IdleState.IS_Charge_Charge:

          TurnAgent(true);
          SetSpeed(approachSpeed, approachAcceleration, _myEnemy._angrySpeedMultiplier);
          _myEnemy.CanKnockBack = true;
          _myEnemyAnimationController.IdleMove();
          // Picking a target on entry keeps the charge from heading toward a position left over
          // from the previous cycle.
          ChooseTargetCoords();
          break;

        case IdleState.IS_Attack_In:

          TurnAgent(false);
          _myEnemy.DoNotFire(true);
          // Pinning the move target to the current position stops leftover movement while the
          // attack plays.
          _myEnemy.MoveTargetPosition = transform.position;
          _myEnemy.FaceTarget();
          _myEnemyAnimationController.PlayAnim("Charge_Pre", false, true);
          AudioManager.Instance.PlayGhostAttack(_myEnemy);
          break;
        case IdleState.IS_Attack:

          _myEnemy.CanBeInterruptedBySuck = false;
          _myEnemy.CanHitPause = false;
          _myEnemy.DoNotFire(false);
          _myEnemyAnimationController.PlayAnim("Charge", false, true);
          break;
        case IdleState.IS_Attack_Out:

          _myEnemy.DoNotFire(true);
          _myEnemyAnimationController.PlayAnim("Charge_End", false, true);
          break;
      }

      // Entry actions run before the base assignment, so inside this setter the getter still
      // returns the previous state.
      base.State = value;
    }
  }

  public override void ProcessIdle()
  {
    base.ProcessIdle();

    // Update animation phase value

    m_animPhase = _myEnemyAnimationController.AnimationTime;

    // State Updates

    switch (State)
    {
      case IdleState.IS_Idle:

        if (_stateTimer > _stateTimerMax)
          State = IdleState.IS_Charge_Charge;
        break;
      case IdleState.IS_Charge_Charge:

        // Update Target if necessary

        if (m_updateTimer <= 0.0f)
        {
          ChooseTargetCoords();
        }
        else
        {
          m_updateTimer -= Time.deltaTime;
        }

        // Attack if necessary

        EnableMovement();

        // Any one of three conditions ends the charge: reaching the chosen spot, charging longer
        // than maxTimeToCharge, or being within targetPosDistance of the target on the Y axis.
        // With targetPosDistance 20, a candle at y 110 and a target at y 100 attacks at once,
        // wherever it is horizontally.
        if (_myEnemy.AtPosition(m_targetPos) || _stateTimer > maxTimeToCharge || Mathf.Abs(transform.position.y - _myEnemy.CurrentTarget.transform.position.y) <= targetPosDistance)
        {
          // Both the agent destination and the move target are pinned to the current position so
          // the enemy halts before the attack wind-up.
          if (m_agent.isActiveAndEnabled && m_agent.isOnNavMesh)
            m_agent.destination = transform.position;
          _myEnemy.MoveTargetPosition = transform.position;
          State = IdleState.IS_Attack_In;
        }
        break;
      case IdleState.IS_Attack_In:

        if (_animationFinished)
          State = IdleState.IS_Attack;
        break;
      case IdleState.IS_Attack:

        if (_animationFinished)
          State = IdleState.IS_Attack_Out;
        break;
      case IdleState.IS_Attack_Out:

        if (_animationFinished)
          State = IdleState.IS_Idle;
        break;
    }
  }
  
  /// <summary>
  /// Each idle phase begins with a charge and skips the rest in IS_Idle.
  /// </summary>
  public override void IdleStarts()
  {
    base.IdleStarts();

    // Start dashing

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
  /// Moves the enemy in pulses tied to the animation phase. In Check it waits for the phase to fall
  /// in [0.15, 0.70) and then switches to Moving. In Moving it steers toward m_targetPos every
  /// frame until the phase reaches 0.833, then stops in place. The next pulse starts when a later
  /// phase value falls in that window again.
  /// </summary>
  private void EnableMovement()
  {
    switch (m_enemyMovement)
    {
      case EnemyMovement.Check:
        if (m_animPhase >= 0.15 && m_animPhase < 0.70f)
        {
          m_enemyMovement = EnemyMovement.Moving;
          TurnAgent(true);
          SetSpeed(approachSpeed, approachAcceleration, 1.0f);
        }
        break;
      case EnemyMovement.Moving:
        if (m_agent.isActiveAndEnabled && m_agent.isOnNavMesh)
          m_agent.destination = m_targetPos;
        _myEnemy.MoveTargetPosition = m_targetPos;
        if (m_animPhase >= 0.833f)
        {
          m_enemyMovement = EnemyMovement.Check;
          TurnAgent(false);
          _myEnemy.MoveTargetPosition = transform.position;
        }
        break;
    }
  }

  /// <summary>
  /// Returns true when this enemy's X is less than or equal to the current target's X, because the
  /// difference is taken as this enemy minus the target; equal X also yields true.
  /// </summary>
  private bool IsEnemyOnTheLeft()
  {
    Vector2 vectorToEnemy = (Vector2)transform.position - (Vector2)_myEnemy.CurrentTarget.transform.position;
    if (vectorToEnemy.x > 0.0f)
      return false;
    return true;
  }

  /// <summary>
  /// Picks the point targetPosOffset away from the target horizontally at the target's Y, fits it
  /// to the room and nav mesh, and pushes it to both movement channels.
  /// </summary>
  private void ChooseTargetCoords()
  {
    // A value of -1 keeps the point on this enemy's side: with the enemy at x 100, the target at x
    // 300 and an offset of 80, the point is x 220. If that lies outside the room with a 32-unit
    // margin, it flips to x 380.
    float multipierOffsetX = -1.0f;
    if (!IsEnemyOnTheLeft())
      multipierOffsetX = 1.0f;

    m_targetPos = new Vector2(_myEnemy.CurrentTarget.transform.position.x + multipierOffsetX * targetPosOffset, _myEnemy.CurrentTarget.transform.position.y);
    if(!GameGlobals.Instance.CurrentRoom.IsInsideRoom(m_targetPos, 32.0f))
      m_targetPos = new Vector2(_myEnemy.CurrentTarget.transform.position.x + -multipierOffsetX * targetPosOffset, _myEnemy.CurrentTarget.transform.position.y);
    // The flipped point is not rechecked, so this clamp is what keeps it within the room.
    m_targetPos = GameGlobals.Instance.CurrentRoom.ClampToRoom(m_targetPos);

    Vector2 closestPositionOnNavMesh;
    // If no nav mesh point is found within 100 units, the room-clamped point is kept.
    if (NavMeshUtils2D.ClosestPositionOnNavMesh(m_targetPos, 100.0f, out closestPositionOnNavMesh))
      m_targetPos = closestPositionOnNavMesh;

    if (m_agent.isActiveAndEnabled && m_agent.isOnNavMesh)
      m_agent.destination = m_targetPos;
    _myEnemy.MoveTargetPosition = m_targetPos;

    AWDebug.DrawDebugCross(m_targetPos, Color.cyan, 5.0f);

    m_updateTimer = 2.0f;
  }
}
