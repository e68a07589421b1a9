/*
 * Drives a charging enemy that waits a scaled random time, then dashes past its target along a
 * capped, room-clamped line, marking the spot on the floor first. Start spawns a floor target and
 * a floor chevron from EnemyManager's prefabs and links them to this enemy. The charge-up state
 * places these markers, the charge state fades them, IdleEnds fades them and CleanUp destroys
 * them. The State setter does each state's setup. ProcessIdle moves Idle to ChargeUp when the
 * timer runs out, ChargeUp to Charge when its animation ends, Charge to Charge_End on arrival, and
 * Charge_End back to Idle.
 */
using UnityEngine;

public class Idle_SawSpot : IdleBehaviour
{
    /// <summary>
    /// These are difficulty-scaled bounds for the Idle wait. Start stores the scaled values in the
    /// debug fields below, and every entry into Idle rolls a length between them.
    /// </summary>
    [Space]
    [Header("Idle Times")]
    [Tooltip("For how long will the idle last?")]
    [SerializeField] private ScalingValue idleTimeMin;
    [SerializeField] private ScalingValue idleTimeMax;

    // The target system
    private FloorTarget m_floorTarget;
    private FloorChevron m_floorChevron;

    // The floor vector
    private Vector2 _desiredVector;
    private Vector2 _clampedVector;

    // Debug
    [Space]
    [Header("Debug")]
    [SerializeField] private float m_calculatedIdleTimeMin;
    [SerializeField] private float m_calculatedIdleTimeMax;

    /// <summary>
    /// This caps the length of the enemy-to-charge-point vector in ChargeUp, and it decides whether
    /// the floor marker shows that capped point or the target itself.
    /// </summary>
    [Space]
    [Header("Distance")]
    public float _maxChargeDistance = 550.0f;//Magic Number!Sawspot max charge distance!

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

        
        // Scaling
        m_calculatedIdleTimeMin = idleTimeMin.ScaledValue(_myEnemy.Difficulty);
        m_calculatedIdleTimeMax = idleTimeMax.ScaledValue(_myEnemy.Difficulty);
    }

    // States
    protected override IdleState State
    {
        get { return _idleState; }
        set
        {
            switch (value)
            {
                case IdleState.IS_Idle:
                    _myEnemy.DoNotFire(true);
                    _myEnemy.CanBeInterruptedBySuck = true;
                    _myEnemy.CanKnockBack = true;
                    _myEnemy.CanHitPause = false;
                    _myEnemy.FaceTarget();
                    _myEnemyAnimationController.IdleStill();
                    _stateTimerMax = UnityEngine.Random.Range(m_calculatedIdleTimeMin, m_calculatedIdleTimeMax);
                    break;

                case IdleState.IS_Charge_ChargeUp:
                    // Freezes the enemy where it stands for the wind-up.
                    _myEnemy.MoveTargetPosition = transform.position;
                    _myEnemy.DoNotFire(true);
                    _myEnemy.FaceTarget();
                    _myEnemyAnimationController.ChargeChargeUp();
                    // The charge point lies 128 units beyond the target on the enemy-to-target
                    // line. For example, an enemy at (0,0) with its target at (300,0) gives
                    // (428,0).
                    _storedPosition = ((Vector2)_myEnemy.CurrentTarget.transform.position - (Vector2)transform.position).normalized * 128.0f + (Vector2)_myEnemy.CurrentTarget.transform.position;

                    // Chevron Code
                    _desiredVector = _storedPosition - (Vector2)transform.position;
                    // The run is capped at _maxChargeDistance and then clamped into the room. A
                    // target at (500,0) would overshoot to (628,0), which caps to (550,0).
                    _clampedVector = Vector2.ClampMagnitude(_desiredVector, _maxChargeDistance);
                    _storedPosition = GameGlobals.Instance.CurrentRoom.ClampToRoom(_clampedVector + (Vector2)transform.position);

                    // The two vectors differ only when capping shortened the run, and the marker
                    // then shows the capped point. Otherwise the marker sits on the target, not on
                    // the overshoot point the charge actually runs to.
                    if (_clampedVector != _desiredVector)
                    {
                        m_floorTarget.Place(_storedPosition, 0.9f);//store!
                        m_floorChevron.Place(transform.position, _storedPosition, 0.9f);//store!!
                    }
                    else
                    {
                        m_floorTarget.Place(_myEnemy.CurrentTarget.transform.position, 0.9f);
                        m_floorChevron.Place(transform.position, _myEnemy.CurrentTarget.transform.position, 0.9f);
                    }

                    AudioManager.Instance.PlaySFX(this.transform, "EnemyAttack_Sawspot");
                    break;

                case IdleState.IS_Charge_Charge:
                    _myEnemy.CanBeInterruptedBySuck = false;
                    _myEnemy.CanKnockBack = false;
                    _myEnemyAnimationController.ChargeCharge();
                    // The destination was fixed at charge-up, so the enemy runs to where the
                    // target was then, not to where it is now.
                    _myEnemy.MoveTargetPosition = _storedPosition;
                    m_floorTarget.FadeOut();
                    m_floorChevron.FadeOut();
                    break;

                case IdleState.IS_Charge_End:
                    _myEnemyAnimationController.PlayAnim("Charge_End", false, true);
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
            case IdleState.IS_Idle:
                if (_stateTimer > _stateTimerMax)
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
                // Arrival at the stored point is the only way out of Charge in this state machine.
                if (_myEnemy.AtPosition(_myEnemy.MoveTargetPosition))
                {
                    State = IdleState.IS_Charge_End;
                }
                break;

            case IdleState.IS_Charge_End:
                if (_animationFinished)
                {
                    State = IdleState.IS_Idle;
                }
                break;
        }
    }

    // Called when idle process starts
    public override void IdleStarts()
    {
        base.IdleStarts();
        // Idle behaviour begins straight at the wind-up, skipping the first wait.
        State = IdleState.IS_Charge_ChargeUp;
    }

    // Called when idle process ends
    public override void IdleEnds()
    {
        // The markers are only faded here so they can be placed again at the next charge-up.
        // Unity's object checks skip any marker that no longer exists.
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
            // The markers were instantiated as separate objects, so they must be destroyed
            // explicitly here.
            Destroy(m_floorTarget.gameObject);
        }
        if (m_floorChevron)
        {
            Destroy(m_floorChevron.gameObject);
        }
    }

    #endregion
}
