/*
 * Runs a charging enemy's idle loop: it rests, then winds up, marks a landing spot on the floor
 * and dashes there in a straight line before resting again. The State setter performs entry
 * actions, and ProcessIdle advances states each frame. It ends a wind-up when its animation
 * finishes and a dash when the enemy reaches the stored position. Start creates one floor target
 * and one chevron per enemy from EnemyManager prefabs; IdleEnds fades them and CleanUp destroys
 * them. Recovery times are scaled by difficulty once in Start, then shortened when angry or on the
 * first rest after IdleStarts.
 */
using UnityEngine;

public class Idle_ChargedRun : IdleBehaviour
{
  //Public
  [Tooltip("Time that it takes me to recover from charging")]
  public ScalingValue _recoverTimeMin;
  public ScalingValue _recoverTimeMax;
  private FloorTarget _floorTarget;
  private FloorChevron _floorChevron;
  /// <summary>
  /// Set by IdleStarts and cleared after it halves the next recovery, so only the first rest of
  /// each idle phase is shortened.
  /// </summary>
  private bool _shortIdle;

  // Debug
  [Space(5)]
  [Header("Debug")]
  [SerializeField] private float _calculatedRecoverTimeMin;
  [SerializeField] private float _calculatedRecoverTimeMax;

  private Vector2 _desiredVector;
  /// <summary>
  /// _desiredVector is the dash before the distance clamp and _clampedVector the dash after it;
  /// comparing the two tells whether the clamp applied.
  /// </summary>
  private Vector2 _clampedVector;

  [Tooltip("recover time multiplier to get when angry")]
  [Range(0, 1)]
  public float _angryRecoverMultiplier = 0.5f;

  /// <summary>
  /// Maximum dash length in world units; a longer dash is shortened along the same direction.
  /// </summary>
  public float _maxChargeDistance = 550f;

  // ------------------------ //

  // State assigner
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

          AudioManager.Instance.PlayGhostIdle(_myEnemy);
          break;

        case IdleState.IS_Charge_Idle:

          _myEnemy.CanBeInterruptedBySuck = true;
          _myEnemy.CanKnockBack = true;

          // The getter still returns the previous state here, so after a dash the ChargeEnd
          // animation started in ProcessIdle is not replaced by the move animation.
          if (State != IdleState.IS_Charge_Charge)
          {
            _myEnemyAnimationController.IdleMove();
          }

          // With recovery bounds of 2 and 4 and a roll of 3, an angry enemy with the default
          // multiplier waits 1.5 seconds, and on the first rest after IdleStarts only 0.75.
          _stateTimerMax = UnityEngine.Random.Range(_calculatedRecoverTimeMin, _calculatedRecoverTimeMax);
          if (_myEnemy.Angry)
          {
            _stateTimerMax *= _angryRecoverMultiplier;
          }
          if (_shortIdle)
          {
            _stateTimerMax *= 0.5f;
            _shortIdle = false;
          }

          AudioManager.Instance.PlayGhostIdle(_myEnemy);

          break;

        case IdleState.IS_Charge_ChargeUp:

          // Important to be not killable during this time

          _myEnemy.CanBeInterruptedBySuck = false;
          _myEnemyAnimationController.ChargeChargeUp();

          // Stop whatever you were doing.

          _myEnemy.MoveTargetPosition = _myEnemy.transform.position;

          // Aims 128 units past the target along the line from this enemy, so the dash overshoots
          // the target rather than stopping on it.
          _storedPosition = ((Vector2)_myEnemy.CurrentTarget.transform.position - (Vector2)transform.position).normalized * 128 + (Vector2)_myEnemy.CurrentTarget.transform.position;
          // clamp charge position
          _desiredVector = _storedPosition - (Vector2)transform.position;
          _clampedVector = Vector2.ClampMagnitude(_desiredVector, _maxChargeDistance);
          _storedPosition = GameGlobals.Instance.CurrentRoom.ClampToRoom(_clampedVector + (Vector2)transform.position);
          // Only the distance clamp selects this branch; a position changed by the room clamp
          // alone still marks the target's own position. Example: an enemy at (0,0) and a target
          // at (500,0) give (628,0), which is clamped to (550,0) and marked there. A target at
          // (400,0) gives (528,0), which is under 550, so the marker goes on the target.
          if (_clampedVector != _desiredVector)
          {
            // Distance clamp happened.
            _floorTarget.Place(_storedPosition, 1.1f);
            _floorChevron.Place(transform.position, _storedPosition, 1.1f);
          }
          else
          {
            // NOT clamped
            _floorTarget.Place(_myEnemy.CurrentTarget.transform.position, 1.1f);
            _floorChevron.Place(transform.position, _myEnemy.CurrentTarget.transform.position, 1.1f);
          }

          // Facing is chosen from the dash end point, not from the target, so it matches the
          // direction of travel.
          if (_storedPosition.x > transform.position.x)
          {
            _myEnemyAnimationController.Facing(false);
          }
          else
          {
            _myEnemyAnimationController.Facing(true);
          }

          AudioManager.Instance.PlayGhostAttack(_myEnemy);
          break;

        case IdleState.IS_Charge_Charge:

          // Important to be not killable during this time
          _myEnemy.CanBeInterruptedBySuck = false;

          _myEnemy.CanKnockBack = false;

          _myEnemyAnimationController.ChargeCharge();

          _myEnemy.MoveTargetPosition = _storedPosition;
          // Restores full speed, since IS_Idle may have left it at a quarter.
          _myEnemy.Speed = _myEnemy.MovementSpeed;

          _floorTarget.FadeOut();
          _floorChevron.FadeOut();
          break;
      }

      base.State = value;
    }
  }

  protected override void Start()
  {
    base.Start();

    // Create floor target.
    GameObject targetHolder = Instantiate(EnemyManager.Instance._floorTarget, Vector3.zero, transform.rotation);
    _floorTarget = targetHolder.GetComponent<FloorTarget>();
    _floorTarget.Enemy = _myEnemy;
    _floorTarget.Setup();

    GameObject chevronHolder = Instantiate(EnemyManager.Instance._floorChevron, Vector3.zero, transform.rotation);
    _floorChevron = chevronHolder.GetComponent<FloorChevron>();
    _floorChevron.Enemy = _myEnemy;
    _floorChevron.Setup();

    // Calculate scalings
    _calculatedRecoverTimeMin = _recoverTimeMin.ScaledValue(_myEnemy.Difficulty);
    _calculatedRecoverTimeMax = _recoverTimeMax.ScaledValue(_myEnemy.Difficulty);
  }

  public override void ProcessIdle()
  {
    base.ProcessIdle(); // Do parent stuff

    switch (State)
    {
      case IdleState.IS_Idle:

        // If we can see the player, charge. Otherwise, wait until we can see the player.
        if (_myEnemy.IsWithinAcceptableAngleOfTarget())
        {
          State = IdleState.IS_Charge_ChargeUp;
        }
        else
        {
          // Update movement to be on top of player's floor
          _myEnemy.MoveTargetPosition = new Vector2(transform.position.x, _myEnemy.CurrentTarget.transform.position.y);
          // While the angle check fails, the enemy keeps its X and drifts toward the target's Y at
          // a quarter of its movement speed.
          _myEnemy.Speed = _myEnemy.MovementSpeed * 0.25f;
        }
        break;

      case IdleState.IS_Charge_Idle:

        if (_stateTimer > _stateTimerMax)
        {
          // After resting, the enemy charges only if the angle check passes; otherwise it falls
          // back to IS_Idle, which re-checks every frame.
          if (_myEnemy.IsWithinAcceptableAngleOfTarget())
          {
            State = IdleState.IS_Charge_ChargeUp;
          }
          else
          {
            State = IdleState.IS_Idle;
          }
        }

        break;

      case IdleState.IS_Charge_ChargeUp:
        // Move to next state after the end of animation
        if (_animationFinished)
        {
          State = IdleState.IS_Charge_Charge;
        }

        AWDebug.DrawDebugCross(_myEnemy.MoveTargetPosition, Color.red, 5.0f);

        break;
      case IdleState.IS_Charge_Charge:

        // The dash ends only on reaching the stored position; no timer is checked here.
        if (_myEnemy.AtPosition(_myEnemy.MoveTargetPosition))
        {
          _myEnemyAnimationController.ChargeEnd();
          State = IdleState.IS_Charge_Idle;
        }

        break;
    }

  }

  public override void IdleStarts()
  {
    base.IdleStarts();
    // Halves the first recovery, which the IS_Charge_Idle entry on the next line applies.
    _shortIdle = true;
    _myEnemy.CanHitPause = false;
    State = IdleState.IS_Charge_Idle;
  }

  public override void IdleEnds()
  {
    base.IdleEnds();

    _myEnemy.CanHitPause = true;

    // Each marker is checked first, because both stay null until Start creates them.
    if(_floorTarget)
      _floorTarget.FadeOut();
    
    if (_floorChevron)
      _floorChevron.FadeOut();
  }

  public override void CleanUp()
  {
    base.CleanUp();

    // The markers are instantiated without a parent in Start, so they are destroyed here on their
    // own.
    if (_floorTarget)
      Destroy(_floorTarget.gameObject);
    if (_floorChevron)
      Destroy(_floorChevron.gameObject);
  }
}
