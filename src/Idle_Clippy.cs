/*
 * Runs a boss enemy's idle behaviour as a state machine that keeps changing form. From its Basic
 * idle it uses the weights to pick Bike, Gun, Atom or Teleport, and each form runs its own chain
 * of states before returning to IS_Idle. The State setter applies the entry effects of each state:
 * animations, a timer length, invincibility, knockback, collision children, movement targets and
 * visibility. ProcessIdle is called every tick and moves on to the next state when _stateTimer
 * passes _stateTimerMax or when _animationFinished is set. Start must run before the first form
 * pick, because it sums the weights that PickNewForm draws from.
 */
using UnityEngine;

public class Idle_Clippy : IdleBehaviour 
{
    [Header("Handles")]
    public GameObject[] _collision = default;
    public RangedAttack _rangedAttack = default;
    public GameObject _atomExplosion = default;
    public ParticleSystem _angryParticles = default;

    [Space(10), Header("State Weights")]
    public int[] _weights = default;

    [Space(5), Header("Debug")]
    [SerializeField] private ClippyForms _currentForm = ClippyForms.Basic;
    /// <summary>
    /// Sum of _weights, computed once in Start and used as the exclusive upper bound of the random
    /// pick.
    /// </summary>
    private int _totalWeights = 0;
    private Color _speechColour = default;
    private SpeechBubble _speechBubble = default;
    /// <summary>
    /// Health restored each time IS_Idle is entered; Start sets it to one eighth of StartHealth.
    /// </summary>
    private float _healthToRegen = 0;
    enum ClippyForms
    {
        Basic,
        Bike,
        Gun,
        Atom,
        Teleport
    }
    [Space(10), Header("Transform Timer")]
    [Tooltip("Time until I decide to transform")]
    public float _transformWaitMin = 1.0f;
    public float _transformWaitMax = 2.0f;

    [Space(10), Header("Bike State")]
    public float _bikeIdleMin = 1.0f;
    public float _bikeIdleMax = 2.0f;
    public float _bikeRideMin = 1.0f;
    public float _bikeRideMax = 2.0f;
    public float _bikeMoveSpeed = 3.0f;

    [Space(10), Header("Gun State")]
    public float _gunIdleMin = 1.0f;
    public float _gunIdleMax = 2.0f;
    public float _gunShootMin = 1.0f;
    public float _gunShootMax = 2.0f;
    public float _gunMoveSpeed = 3.0f;

    [Space(10), Header("Atom State")]
    public float _atomIdleMin = 1.0f;
    public float _atomIdleMax = 2.0f;
    public float _atomChargeMin = 1.0f;
    public float _atomChargeMax = 2.0f;
    public float _atomFlashMin = 1.0f;
    public float _atomFlashMax = 2.0f;
    public float _atomStayHiddenMin = 2.0f;
    public float _atomStayHiddenMax = 3.0f;
    public float _atomMoveSpeed = 3.0f;

    [Space(10), Header("Teleport State")]
    public float _teleportStayHiddenMin = 2.0f;
    public float _teleportStayHiddenMax = 3.0f;

    protected override IdleState State
    {
        get { return _idleState; }
        // All entry effects below run before base.State is assigned. Each state that ProcessIdle
        // later leaves on _animationFinished queues a PlayAnim or AddAnim call that passes true as
        // its third argument.
        set
        {
            switch (value)
            {
                case IdleState.IS_Idle:
                    _myEnemyAnimationController.PlayAnim("Idle_Still", true, false);
                    _stateTimerMax = Random.Range(_transformWaitMin, _transformWaitMax);
                    // Entering IS_Idle undoes what the form states change: it turns the colliders
                    // back on, restores Basic collision, clears invincibility and allows knockback
                    // again.
                    _myEnemy.SwitchColliders(true);
                    _currentForm = ClippyForms.Basic;
                    SwitchCollisionForForm(_currentForm);
                    _myEnemy.Invincible(false);
                    _myEnemy.CanKnockBack = true;
                    // The heal is applied on every return to IS_Idle, so each finished form cycle
                    // regenerates health. With StartHealth 80, each return adds 10.
                    _myEnemy.Heal(_healthToRegen);
                    AudioManager.Instance.PlayGhostIdle(_myEnemy);
                    // A new bubble is spawned on every entry to IS_Idle; its reference is kept so
                    // that IS_Hide and IdleEnds can switch it off.
                    _speechBubble = SpeechBubbleManager.Instance.SpawnBubble(transform, new Vector2(15, 70), SpeechBubble.SpeechType.ST_Clippy, _speechColour);
                    break;
                case IdleState.IS_Clippy_Bike_Idle:
                    _myEnemyAnimationController.PlayAnim("Transform_Clippy_To_Bike", false, false);
                    _myEnemyAnimationController.AddAnim("Bike_Idle", true, false);
                    _stateTimerMax = Random.Range(_bikeIdleMin, _bikeIdleMax);
                    _myEnemy.Speed = _bikeMoveSpeed;
                    _myEnemy.Invincible(true);
                    _myEnemy.CanKnockBack = false;
                    // _currentForm has already been set to Bike by ProcessIdle before this state
                    // is assigned, so the Bike collision child becomes the active one.
                    SwitchCollisionForForm(_currentForm);
                    // The facing is chosen from which side of x = 0 the enemy stands on.
                    // GetBikeTargetPosition sends it toward the side with the opposite sign.
                    if (transform.position.x > 0)
                    {
                        _myEnemyAnimationController.Facing(true);
                    }
                    else
                    {
                        _myEnemyAnimationController.Facing(false);
                    }
                    break;
                case IdleState.IS_Clippy_Bike_Begin_Charge:
                    _myEnemyAnimationController.PlayAnim("Bike_Attack_Start", false, true);
                    _myEnemyAnimationController.AddAnim("Bike_Attack_Mid", true, false);
                    AudioManager.Instance.PlayGhostAttack(_myEnemy);
                    break;
                case IdleState.IS_Clippy_Bike_Charge:
                    // The ride lasts a random time. Within it, ProcessIdle picks a new target
                    // across the room each time the current one is reached, so the bike can charge
                    // back and forth.
                    _stateTimerMax = Random.Range(_bikeRideMin, _bikeRideMax);
                    _myEnemy.MoveTargetPosition = GetBikeTargetPosition();
                    break;
                case IdleState.IS_Clippy_Bike_End:
                    _myEnemyAnimationController.PlayAnim("Bike_Attack_End", false, false);
                    _myEnemyAnimationController.AddAnim("Transform_Bike_To_Clippy", false, true);
                    // Collision switches back to Basic at the start of the return transformation
                    // rather than when IS_Idle is entered.
                    SwitchCollisionForForm(ClippyForms.Basic);
                    // Setting the target to the current position stops the charge movement while
                    // the end animations play.
                    _myEnemy.MoveTargetPosition = transform.position;
                    break;
                case IdleState.IS_Clippy_Gun_Idle:
                    _myEnemyAnimationController.PlayAnim("Transform_Clippy_To_Gun", false, false);
                    _myEnemyAnimationController.AddAnim("Gun_Idle", true, false);
                    _stateTimerMax = Random.Range(_gunIdleMin, _gunIdleMax);
                    _myEnemy.Speed = _gunMoveSpeed;
                    _myEnemy.Invincible(true);
                    _myEnemy.CanKnockBack = false;
                    SwitchCollisionForForm(_currentForm);
                    if (_rangedAttack)
                    {
                        _rangedAttack.Reset();
                    }
                    break;
                case IdleState.IS_Clippy_Gun_Begin_Firing:
                    _myEnemyAnimationController.PlayAnim("Gun_Attack_Start", false, true);
                    _myEnemyAnimationController.AddAnim("Gun_Attack_End", true, false);
                    AudioManager.Instance.PlayGhostAttack(_myEnemy);
                    break;
                case IdleState.IS_Clippy_Gun_Firing:
                    _stateTimerMax = Random.Range(_gunShootMin, _gunShootMax);
                    // Firing is allowed only during this state. Start, IdleStarts and
                    // IS_Clippy_Gun_End all set DoNotFire back to true.
                    _myEnemy.DoNotFire(false);
                    _myEnemy.MoveTargetPosition = GetGunTargetPosition();
                    break;
                case IdleState.IS_Clippy_Gun_End:
                    // Unlike the bike end, this only queues the return transformation after
                    // whatever is playing, without a PlayAnim first.
                    _myEnemyAnimationController.AddAnim("Transform_Gun_To_Clippy", false, true);
                    SwitchCollisionForForm(ClippyForms.Basic);
                    _myEnemy.MoveTargetPosition = transform.position;
                    _myEnemy.DoNotFire(true);
                    break;
                case IdleState.IS_Clippy_Atom_Idle:
                    _myEnemyAnimationController.PlayAnim("Transform_Clippy_To_Atom", false, false);
                    _myEnemyAnimationController.AddAnim("Atom_Idle", true, false);
                    _stateTimerMax = Random.Range(_atomIdleMin, _atomIdleMax);
                    _myEnemy.Speed = _atomMoveSpeed;
                    _myEnemy.Invincible(true);
                    // Unlike the Bike and Gun forms, the Atom form can still be knocked back while
                    // it is invincible.
                    _myEnemy.CanKnockBack = true;
                    SwitchCollisionForForm(_currentForm);
                    break;
                case IdleState.IS_Clippy_Atom_Charge:
                    _myEnemyAnimationController.PlayAnim("Atom_Attack_Start", false, false);
                    _myEnemyAnimationController.AddAnim("Atom_Attack_Mid", true, false);
                    _stateTimerMax = Random.Range(_atomChargeMin, _atomChargeMax);
                    AudioManager.Instance.PlayGhostAttack(_myEnemy);
                    break;
                case IdleState.IS_Clippy_Atom_Flash:
                    // Pinning the target to the current position stops the chase that
                    // IS_Clippy_Atom_Charge kept updating.
                    _myEnemy.MoveTargetPosition = transform.position;
                    _stateTimerMax = Random.Range(_atomFlashMin, _atomFlashMax);
                    AudioManager.Instance.PlayGhostAttack(_myEnemy);
                    break;
                case IdleState.IS_Clippy_Atom_Explode:
                    _myEnemyAnimationController.PlayAnim("Atom_Attack_End", false, true);
                    _myEnemy.PointLight.enabled = false;
                    _myEnemy.MoveTargetPosition = transform.position;
                    _myEnemy.ShowShadow(false);
                    _myEnemy.DisableHealthBar(true);
                    // The explosion is spawned at the enemy's middle point and parented to it, so
                    // it follows this transform.
                    GameObject _thisAtom = Instantiate(_atomExplosion, _myEnemy.midPosition.position, transform.rotation);
                    _thisAtom.transform.SetParent(transform);
                    // All collision children are turned off, Basic included, so nothing can touch
                    // the enemy while it is hidden. IS_Idle restores Basic collision.
                    SwitchOffAllCollision();
                    break;
                case IdleState.IS_Clippy_Atom_Post_Explode:
                    // The enemy now stays invisible until IS_Reveal makes it visible again. The
                    // light, shadow and health bar were already turned off on entering
                    // IS_Clippy_Atom_Explode.
                    _myEnemyAnimationController.Visible(false);
                    _stateTimerMax = Random.Range(_atomStayHiddenMin, _atomStayHiddenMax);
                    break;
                case IdleState.IS_Hide:
                    _myEnemyAnimationController.PlayAnim("Teleport_Start", false, false);
                    _myEnemyAnimationController.AddAnim("Teleport_Mid", true, false);
                    _stateTimerMax = Random.Range(_teleportStayHiddenMin, _teleportStayHiddenMax);
                    _myEnemy.Invincible(true); 
                    _myEnemy.CanKnockBack = false;
                    // The Teleport form goes through IS_Hide. Both it and the Atom path end in
                    // IS_Reveal, which undoes the hiding.
                    _myEnemy.SwitchColliders(false);
                    _myEnemy.PointLight.enabled = false;
                    _myEnemy.ShowShadow(false);
                    _myEnemy.DisableHealthBar(true);
                    if (_myEnemy.Angry)
                    {
                        _angryParticles.Stop();
                    }
                    if (_speechBubble && _speechBubble.gameObject.activeSelf)
                    {
                        _speechBubble.SwitchOff();
                    }
                    break;
                case IdleState.IS_Reveal:
                    // The enemy reappears at a safe position in the current room. The move target
                    // is reset to that spot so it does not walk back to the target it had before
                    // hiding.
                    transform.position = GameGlobals.Instance.Building.CurrentFloor.CurrentRoom.GetSafeRoomPosition();
                    _myEnemy.MoveTargetPosition = transform.position;
                    _myEnemyAnimationController.PlayAnim("Teleport_End", false, true);
                    _myEnemyAnimationController.AddAnim("Idle_Still", true, false);
                    if (_myEnemy.Angry)
                    {
                        _angryParticles.Play();
                    }
                    _myEnemyAnimationController.Visible(true);
                    _myEnemy.PointLight.enabled = true;
                    _myEnemy.ShowShadow(true);
                    _myEnemy.DisableHealthBar(false);
                    break;
            }
            base.State = value;
        }
    }

    protected override void Start()
    {
        base.Start();
        _totalWeights = 0;
        for (int i = 0; i < _weights.Length; i++)
        {
            _totalWeights += _weights[i];
        }
        // With StartHealth 100, _healthToRegen is 12.5.
        _healthToRegen = _myEnemy.StartHealth / 8f;
        _myEnemy.DoNotFire(true);
        // The bubble colour is the main colour moved 65% of the way toward white; for example,
        // pure red (1,0,0) becomes (1,0.65,0.65).
        _speechColour = Color.Lerp(_myEnemy._mainColour, Color.white, 0.65f);
    }

    public override void ProcessIdle()
    {
        base.ProcessIdle();

        switch (State)
        {
            // In Basic form the enemy faces its target until the transform timer runs out, then
            // picks and enters a form. PickNewForm never returns Basic, so one of the four cases
            // always applies.
            case IdleState.IS_Idle:
                _myEnemy.FaceTarget();
                if (_stateTimer > _stateTimerMax)
                {
                    _currentForm = PickNewForm();
                    switch (_currentForm)
                    {
                        case ClippyForms.Bike:
                            State = IdleState.IS_Clippy_Bike_Idle;
                            break;
                        case ClippyForms.Atom:
                            State = IdleState.IS_Clippy_Atom_Idle;
                            break;
                        case ClippyForms.Gun:
                            State = IdleState.IS_Clippy_Gun_Idle;
                            break;
                        case ClippyForms.Teleport:
                            State = IdleState.IS_Hide;
                            break;
                    }
                }
                break;
            case IdleState.IS_Clippy_Bike_Idle:
                if (_stateTimer > _stateTimerMax)
                {
                    State = IdleState.IS_Clippy_Bike_Begin_Charge;
                }
                break;
            case IdleState.IS_Clippy_Bike_Begin_Charge:
                if (_animationFinished)
                {
                    State = IdleState.IS_Clippy_Bike_Charge;
                }
                break;
            case IdleState.IS_Clippy_Bike_Charge:
                // The target is refreshed only after it is reached, so each leg of the charge runs
                // to the far side before turning.
                if (_myEnemy.AtPosition(_myEnemy.MoveTargetPosition))
                {
                    _myEnemy.MoveTargetPosition = GetBikeTargetPosition();
                }
                if (_stateTimer > _stateTimerMax)
                {
                    State = IdleState.IS_Clippy_Bike_End;
                }
                break;
            case IdleState.IS_Clippy_Bike_End:
                if (_animationFinished)
                {
                    State = IdleState.IS_Idle;
                }
                break;
            case IdleState.IS_Clippy_Gun_Idle:
                _myEnemy.FaceTarget();
                if (_stateTimer > _stateTimerMax)
                {
                    State = IdleState.IS_Clippy_Gun_Begin_Firing;
                }
                break;
            case IdleState.IS_Clippy_Gun_Begin_Firing:
                if (_animationFinished)
                {
                    State = IdleState.IS_Clippy_Gun_Firing;
                }
                break;
            case IdleState.IS_Clippy_Gun_Firing:
                _myEnemy.FaceTarget();
                // The gun form keeps facing its target while it moves between vertical extremes,
                // with firing enabled since IS_Clippy_Gun_Firing was entered.
                if (_myEnemy.AtPosition(_myEnemy.MoveTargetPosition))
                {
                    _myEnemy.MoveTargetPosition = GetGunTargetPosition();
                }
                if (_stateTimer > _stateTimerMax)
                {
                    State = IdleState.IS_Clippy_Gun_End;
                }
                break;
            case IdleState.IS_Clippy_Gun_End:
                if (_animationFinished)
                {
                    State = IdleState.IS_Idle;
                }
                break;
            case IdleState.IS_Clippy_Atom_Idle:
                _myEnemy.FaceTarget();
                if (_stateTimer > _stateTimerMax)
                {
                    State = IdleState.IS_Clippy_Atom_Charge;
                }
                break;
            case IdleState.IS_Clippy_Atom_Charge:
                // The target is recomputed every tick to a point 64 units beyond the current
                // target, along the line from this enemy to it. For example, with self at (0,0)
                // and target at (10,0) the move target is (74,0).
                _myEnemy.MoveTargetPosition = ((Vector2)_myEnemy.CurrentTarget.transform.position - (Vector2)transform.position).normalized * 64.0f + (Vector2)_myEnemy.CurrentTarget.transform.position;
                if (_stateTimer > _stateTimerMax)
                {
                    State = IdleState.IS_Clippy_Atom_Flash;
                }
                break;
            case IdleState.IS_Clippy_Atom_Flash:
                if (_stateTimer > _stateTimerMax)
                {
                    State = IdleState.IS_Clippy_Atom_Explode;
                }
                break;
            case IdleState.IS_Clippy_Atom_Explode:
                if (_animationFinished)
                {
                    State = IdleState.IS_Clippy_Atom_Post_Explode;
                }
                break;
            case IdleState.IS_Clippy_Atom_Post_Explode:
                // The Atom path does not return straight to IS_Idle. It waits hidden for the
                // post-explode time and then goes through IS_Reveal.
                if (_stateTimer > _stateTimerMax)
                {
                    State = IdleState.IS_Reveal;
                }
                break;
            case IdleState.IS_Hide:
                if (_stateTimer > _stateTimerMax)
                {
                    State = IdleState.IS_Reveal;
                }
                break;
            case IdleState.IS_Reveal:
                if (_animationFinished)
                {
                    State = IdleState.IS_Idle;
                }
                break;
        }
    }

    public override void IdleStarts()
    {
        // Assigning IS_Idle runs its full entry: colliders, Basic collision, heal and a new speech
        // bubble. Firing is turned off again afterwards.
        State = IdleState.IS_Idle;
        _currentForm = ClippyForms.Basic;
        SwitchCollisionForForm(_currentForm);
        _myEnemy.DoNotFire(true);
    }

    public override void IdleEnds()
    {
        // Leaving idle resets the enemy to Basic collision, shows its shadow again, and hides the
        // ranged attack object and any active bubble.
        base.IdleEnds();
        _currentForm = ClippyForms.Basic;
        SwitchCollisionForForm(_currentForm);
        _myEnemy.ShowShadow(true);
        if (_rangedAttack)
        {
            _rangedAttack.gameObject.SetActive(false);
        }
        if (_speechBubble && _speechBubble.gameObject.activeSelf)
        {
            _speechBubble.SwitchOff();
        }
    }

    public override void CleanUp()
    {
        base.CleanUp();
    }

    private ClippyForms PickNewForm()
    {
        // The int overload of Random.Range excludes the maximum, so pick falls in
        // 0.._totalWeights-1. With weights {2,1,1,0} the total is 4: picks 0 and 1 give Bike, 2
        // gives Gun, 3 gives Atom, and Teleport is never chosen.
        int pick = Random.Range(0, _totalWeights);
        int totalWeight = 0;
        for (int i = 0; i < _weights.Length; i++)
        {
            totalWeight += _weights[i];
            if (pick < totalWeight)
            {
                // we've got the right one! we'll need to add 1 as our first form is ClippyForms.Basic which is, well, our normal form and cannot be chosen
                return (ClippyForms)(i + 1);
            }
        }
        // Bike is returned when no running total exceeds pick, for example when every weight is 0.
        return ClippyForms.Bike;
    }

    private Vector2 GetBikeTargetPosition()
    {
        // Sometimes 0 positions didn't work for target position, this compensates for that
        float fudge = 0.1f;
        if (transform.position.x < -0.05f || transform.position.x > 0.05f)
        {
            fudge = 0.0f;
        }
        // Multiplying by -1000 throws the target far across to the side opposite the current x;
        // for example, x = 2 gives -2000. The clamp then brings it back inside the room with the
        // given margins, keeping the current y.
        Vector2 returnTarget = new Vector2((transform.position.x + fudge) * -1000, transform.position.y);
        returnTarget = GameGlobals.Instance.Building.CurrentFloor.CurrentRoom.ClampToRoom(returnTarget, 30, 0, 30, 0);
        return returnTarget;
    }

    private Vector2 GetGunTargetPosition()
    {
        // Sometimes 0 positions didn't work for target position, this compensates for that
        float fudge = 0.1f;
        if (transform.position.y < -0.05f || transform.position.y > 0.05f)
        {
            fudge = 0.0f;
        }
        // This mirrors the bike target on the y axis: the current x is kept, y is pushed far to
        // the opposite sign, and the clamp then applies a different margin set.
        Vector2 returnTarget = new Vector2(transform.position.x, (transform.position.y + fudge) * -1000);
        returnTarget = GameGlobals.Instance.Building.CurrentFloor.CurrentRoom.ClampToRoom(returnTarget, 0, 0, 0, 30);
        return returnTarget;
    }

    private void SwitchCollisionForForm(ClippyForms TestForm)
    {
        // The active child is the one whose index equals the form's enum value, and every other
        // child is deactivated. If the form's value is not a valid index, all children end up
        // inactive.
        for (int i = 0; i < _collision.Length; i++)
        {
            if(i == (int)TestForm)
            {
                _collision[i].SetActive(true);
            }
            else
            {
                _collision[i].SetActive(false);
            }
        }
    }

    private void SwitchOffAllCollision()
    {
        for (int i = 0; i < _collision.Length; i++)
        {
            _collision[i].SetActive(false);
        }
    }

} // Class end
