/*
 * Keeps a sniper enemy near its start point, firing at intervals while the target stays far off.
 * When the target comes within _hideDistance, it hides: it becomes invincible and loses its
 * colliders, light and health bar. ProcessIdle moves Idle to Hide or Attack, and Attack back to
 * Idle after a fixed delay. It moves Hide to Reveal once the minimum hide time has passed and the
 * target is far again or this is the last enemy, and Reveal to Idle when its animation ends. The
 * same radius both triggers hiding and allows revealing, so the minimum hide and reveal times are
 * what stop rapid toggling at that boundary.
 */
using UnityEngine;

public class Idle_SniperHideIfNear : IdleBehaviour
{
    [Tooltip("Once I go in to hiding, what's the minimum time I'll stay there?")]
    public ScalingValue _minimumHideTime;//magic! WARNING: HAS TO BE BIGGER THAN THE TIME THE HIDE ANIMATION TAKES
    [Tooltip("Once I have revealed, what's the minimum time I'll stay there?")]
    public ScalingValue _minimumRevealTime;
    [Tooltip("How long do I wait between shoots?")]
    public ScalingValue _timeBetweenShotsMin;
    /// <summary>
    /// This counts up only during Idle and resets when a reveal finishes, so the sniper stays out
    /// for at least _calculatedMinimumRevealTime before it may hide again.
    /// </summary>
    private float _timeSinceReveal;

    [Space(5)]
    [Header("Debug")]
    [SerializeField] private float _calculatedMinimumHideTime;
    [SerializeField] private float _calculatedMinimumRevealTime;
    [SerializeField] private float _calculatedTimeBetweenShotsMin;

    private Vector2 startPosition;

    /// <summary>
    /// This is the shot interval used while angry. Start sets it to the scaled interval times
    /// _angryTimeBetweenShotsMultiplier, so 2.0 × 0.5 gives 1.0 second.
    /// </summary>
    private float _angryTimeBetweenShotsMin;

    // Distance for hiding
    public float _hideDistance = 400.0f;

    [Tooltip("time Between Shots multiplier to get when angry")]
    [Range(0.0f, 1.0f)]
    public float _angryTimeBetweenShotsMultiplier = 0.5f;//MAGIC NUMBER?

    protected override IdleState State
    {
        get { return _idleState; }
        set
        {
            switch (value)
            {
                case IdleState.IS_Idle:
                    _myEnemy.CanBeInterruptedBySuck = true;
                    _myEnemyAnimationController.IdleMove();
                    _myEnemy.DoNotFire(true);
                    _myEnemy.SwitchColliders(true);
					// Idle steers the sniper back to the spot recorded in Start and restores the
					// colliders that Hide turned off.
					_myEnemy.MoveTargetPosition = startPosition;
                    break;

                case IdleState.IS_Hide:
                    _myEnemyAnimationController.Hide(true);
                    _myEnemy.Invincible(true);
					_myEnemy.CanKnockBack = false;
                    _myEnemy.SwitchColliders(false);
                    _myEnemy.PointLight.enabled = false;
                    // Pins the sniper in place while it is hidden.
                    _myEnemy.MoveTargetPosition = transform.position;
                    _myEnemy.DisableHealthBar(true);
                    AudioManager.Instance.PlayGhostTransformDown(_myEnemy);
                    break;

                case IdleState.IS_Reveal:
                    // This undoes Hide except for the colliders, which come back only when Idle is
                    // entered after the reveal animation.
                    _myEnemyAnimationController.Hide(false);
                    _myEnemy.Invincible(false);
                    _myEnemy.PointLight.enabled = true;
                    _myEnemy.CanKnockBack = true;
                    _myEnemy.DisableHealthBar(false);
                    AudioManager.Instance.PlayGhostTransformUp(_myEnemy);
                    break;

                case IdleState.IS_Attack:
                    // Facing(false) is used when the target lies to the right, the same rule Idle
                    // applies every tick.
                    if (_myEnemy.CurrentTarget.transform.position.x > transform.position.x)
                    {
                        _myEnemyAnimationController.Facing(false);
                    }
                    else
                    {
                        _myEnemyAnimationController.Facing(true);
                    }
                    // Firing is allowed only here. Entering Idle after the attack delay blocks it
                    // again.
                    _myEnemy.DoNotFire(false);
                    AudioManager.Instance.PlayGhostAttack(_myEnemy);
                    break;
            }

            // Assign locally
            base.State = value;
        }
    }


    // Called on start to assists with validity checks.
    protected override void Start()
    {
        base.Start();

        // Scaling
        _calculatedMinimumHideTime = _minimumHideTime.ScaledValue(_myEnemy.Difficulty);
        _calculatedMinimumRevealTime = _minimumRevealTime.ScaledValue(_myEnemy.Difficulty);
        _calculatedTimeBetweenShotsMin = _timeBetweenShotsMin.ScaledValue(_myEnemy.Difficulty);

        _angryTimeBetweenShotsMin = _calculatedTimeBetweenShotsMin * _angryTimeBetweenShotsMultiplier;

        startPosition = _myEnemy.transform.position;
        _myEnemy.MoveTargetPosition = startPosition;
    }

    // Process the idle logic
    public override void ProcessIdle()
    {
        base.ProcessIdle();
      
        switch (State)
        {
            case IdleState.IS_Idle:
                _timeSinceReveal += Time.deltaTime;
                if (_myEnemy.CurrentTarget.transform.position.x > transform.position.x)
                {
                    _myEnemyAnimationController.Facing(false);
                }
                else
                {
                    _myEnemyAnimationController.Facing(true);
                }

                // Can it hide?
                if(Vector2.Distance(transform.position, _myEnemy.CurrentTarget.transform.position) < _hideDistance && _timeSinceReveal > _calculatedMinimumRevealTime && !EnemyManager.Instance.LastEnemy())
                {
                    // Hiding is checked first, so no shot starts on a call where the sniper is
                    // able to hide.
                    State = IdleState.IS_Hide;
                }
                else
                {
                    // Time it shoots
                    if ((_myEnemy.Angry && _stateTimer > _angryTimeBetweenShotsMin) || (!_myEnemy.Angry && _stateTimer > _calculatedTimeBetweenShotsMin))
                    {
                        // If the interval is up but the angle check fails, the state stays Idle
                        // and the check repeats on later calls.
                        if (_myEnemy.IsWithinAcceptableAngleOfTarget())
                        {
                            State = IdleState.IS_Attack;
                        }
                    }
                }
                break;

            case IdleState.IS_Hide:
                // Leaving Hide waits on this timer alone, not on _animationFinished.
                if (_stateTimer > _calculatedMinimumHideTime)
                {
                    // The distance must exceed _hideDistance, the same radius that triggers
                    // hiding.
                    if (Vector2.Distance(transform.position, _myEnemy.CurrentTarget.transform.position) > _hideDistance)
                    {
                        State = IdleState.IS_Reveal;
                    }

                    // Probably not neat - meant to make any hidden Snipers reveal if there's only one ghost left
                    if(EnemyManager.Instance.LastEnemy())
                    {
                        State = IdleState.IS_Reveal;
                    }
                }
                break;

            case IdleState.IS_Reveal:
                if (_animationFinished)
                {
                    // The reveal time is reset only after the reveal animation, so it counts from
                    // the moment the sniper is fully out.
                    _timeSinceReveal = 0.0f;
                    State = IdleState.IS_Idle;
                }
                break;

            case IdleState.IS_Attack:
                // Magic Number!!
                if (_stateTimer > 1.55f)
                {
                    // Attack returns to Idle after a fixed 1.55 seconds, not when an animation
                    // ends.
                    State = IdleState.IS_Idle;
                }
                break;
        }
    }

    // Called when idle process starts
    public override void IdleStarts()
    {
        // No starting state is set here. The sniper stays in whatever state it was already in.
        base.IdleStarts();
    }

    // Called when idle process ends
    public override void IdleEnds()
    {
        base.IdleEnds();
        // Turns the light back on in case idle ends while the sniper is hidden.
        _myEnemy.PointLight.enabled = true;
    }
}
