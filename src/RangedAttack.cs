/*
 * Fires clips of enemy projectiles from a fire position while the Enemy on the parent object is in
 * ES_idle. The owner calls PerformUpdate each frame: it counts down the reload, can alternate
 * firing and pause windows, and once the fire interval plus the initial spawn delay has passed it
 * fires shots until the clip is spent, then reloads. ShootAtTarget picks an aim point from the
 * facing, an explicit transform, the enemy's target or a fixed direction, then adds inaccuracy,
 * rotates by the spread and optionally pushes the point far out before handing it to
 * EnemyProjectileManager. Trigger contacts count overlaps with layer 17 colliders, which block
 * firing when _switchOffInsideStuff is set, and any enemy state other than ES_idle resets the
 * clip.
 */
using UnityEngine;

public class RangedAttack : MonoBehaviour {
	[Header("Handles")]
	public Transform _firePosition;
	[Tooltip("If this is set I'll target it, otherwise I'll target _enemy.CurrentTarget")]
	public Transform m_TargetTransform;
	[Tooltip("Projectile will shoot into infinity towards the TargetTransform direction")]
	public bool _followTargetTransformDirection = false;
    
    [Space(5)]
    [Header("Projectile values")]
    public EnemyProjectileData m_projectileData;

	[Space(5)]
	[Header("Values")]
	[Tooltip("How accurate is this? 0 = very accurate")]
	public float _rangedAccuracy = 0;
	[Tooltip("the total angle spread of all shots in the clip")]
	public float _spread = 0;
	[Tooltip("With every re-load of a clip it will reverse the spread - helps create a bit of symmetry")]
	public bool reverseSpreadOnReload = false;
	[Tooltip("how many shots in a \"magazine\"?")]
	public ScalingValue _shotsPerClip;
	[Tooltip("rather than aiming at a target, should this just shoot straight ahead (uses the facing direction)")]
	public bool _shootStraightAhead = false;
	public enum ProjectileDirection
	{
		None,
		Top,
		TopRight,
		TopLeft,
		Bottom,
		BottomRight,
		BottomLeft,
		Right,
		Left
	};
	[Tooltip("Rather than aiming at a target, choose which direction the projectile will shoot at. NONE = default")]
	public ProjectileDirection _projectileDirection = ProjectileDirection.None;
	[Tooltip("should I  ignore the Enemy _careAboutTargetAngle setting? (generally only set this is the idle behaviour controls shooting)")]
	public bool _ignoreCareAboutTargetAngle = false;
	[Tooltip("time between individual \"bullets\"")]
	public float _fireTime = 0;
	[Tooltip("how long between \"magazines\"?")]
	public ScalingValue _reloadTime;
	[Tooltip("Allow pause for the below values to work.\nFor how long will it fire and for how long will it pause after? (0 = default)\nHelpful if we want to shoot multiple magazines and then pause.")]
	[SerializeField] bool allowPause = false;
	[SerializeField] float fireDuration = 0;
	[SerializeField] float pauseDuration = 0;
	[Tooltip("How long to stay still after firing?")]
	public float _postFirePause = 0;

	[Tooltip("do shots aim at the exact spot of the target, or an infinite point behind it?")]
	public bool _aimAtInfinity = true;
	[Tooltip("can you move while firing this attack?")]
	public bool _moveWhileFiring = true;
	[Tooltip("should I control attack animations?")]
	public bool _controlAnimation = true;
	[Tooltip("should I face the direction of attack?")]
	public bool _faceAttackDirection = true;
	[Tooltip("should I stop firing when I'm inside something?")]
	public bool _switchOffInsideStuff = true;

	[Space(5)]
	[Header("Timing")]
	[Tooltip("On spawning, I wait a small amount of time before I even start firing")]
	public float _spawnFirePause = 2;
	[Tooltip("reload time multiplier to get when angry")]
	[Range(0.0f, 1.0f)]
	public float _angryReloadMultiplier = 0.5f;
	[Tooltip("post fire pause time multiplier to get when angry")]
	[Range(0.0f, 1.0f)]
	public float _angryPostFirePauseMultiplier = 0.5f;

	[Space(10)]
	[Header("Debug")]
	[SerializeField]
	float _fireTimer;
	[SerializeField]
	float _reloadTimer;
	/// <summary>
	/// BlockMovement reports true while this is positive.
	/// </summary>
	float _noMoveTimer;
	[SerializeField]
	float _returnToIdle;
	[SerializeField]
	float _actualFireTime;
	public int _calculatedShotsPerClip;
    [SerializeField]
    float _calculatedReloadTime;
	/// <summary>
	/// Shots fired in the current clip; Reload sets it back to 0.
	/// </summary>
	int _shot;
	float _spreadPerShot;
	float _currentSpread;
    float m_fireDuration;
    float m_pauseDuration;
    /// <summary>
    /// Position before this frame's snap onto _firePosition, used as the origin for
    /// _followTargetTransformDirection.
    /// </summary>
    Vector2 m_originalTransform;
	private Enemy _enemy;

    public bool BlockMovement
    {
        get
        {
            if (_noMoveTimer > 0)
            {
                return true;
            }

            return false;
        }
    }
	[SerializeField]
	int _insideSomething;
	[SerializeField]
	bool _doNotFire;
	public bool DoNotFire 
	{
		get
		{
			return _doNotFire;
		}
		set
		{
			_doNotFire = value;
		}
	}
	public bool WillBeBlockedFromFiring
	{
		get
		{
			return _switchOffInsideStuff && _insideSomething > 0;
		}
	}

	void Start () {
		// Requires an Enemy on the parent. Shots per clip and reload time are scaled by Difficulty
		// only here, so later Difficulty changes don't affect them.
		_enemy = transform.parent.GetComponent<Enemy>();
		_calculatedShotsPerClip = Mathf.RoundToInt( _shotsPerClip.ScaledValue(_enemy.Difficulty ) );
        _calculatedReloadTime = _reloadTime.ScaledValue(_enemy.Difficulty);
		_reloadTimer = 0;
		_shot = 0;
        m_fireDuration = fireDuration;
        m_pauseDuration = pauseDuration;
		_doNotFire = false;
		ResetFireTimer();
		if( _spread != 0 )
		{
			_spreadPerShot = _spread / (_calculatedShotsPerClip - 1);
			ResetSpread();
		}
		UpdateFireTime();
		if( _switchOffInsideStuff )
		{
			gameObject.layer = 19;
		}

		// In a tutorial room, before anyone has been rescued, the component is disabled for
		// Buzznessman enemies.
		if (GameGlobals.Instance.CurrentRoom.IsTutorial && StatManager.Instance.GetTotalPeopleRescued(false) < 1)
		{
			if (_enemy.TypeData.type == EnemyType.Buzznessman)
			{
				enabled = false;
			}
		}
	}

	void OnTriggerEnter2D(Collider2D coll)
	{
		if (coll.gameObject.layer == 17)
		{
			++_insideSomething;
		}
	}

	void OnTriggerExit2D(Collider2D coll)
	{
		if (coll.gameObject.layer == 17)
		{
			--_insideSomething;
			// The count is clamped at 0 so an exit without a matching enter cannot leave it
			// negative.
			if (_insideSomething < 0)
			{
				Debug.Log("hmmm, is this right?");
				_insideSomething = 0;
			}
		}
	}

	void LateUpdate()
	{
        // Stored before moving, so a follow-direction shot measures from where the object was
        // placed before the snap.
        m_originalTransform = transform.position;
		if (_firePosition && _switchOffInsideStuff)
		{
			transform.position = _firePosition.position;
		}
	}

	/// <summary>
	/// Slowed enemies fire less often: with a slow factor of 0.5, a 0.2 s interval becomes 0.3 s.
	/// Start calls this once.
	/// </summary>
	public void UpdateFireTime()
	{
		_actualFireTime = _fireTime;
		if( _enemy.Slowed)
		{
            _actualFireTime = _fireTime * (2.0f - EnemyManager.Instance.m_slowedFactor);
		}
    }

	public void PerformUpdate () 
	{
        if (!GameGlobals.Instance.IsPlaying())
        {
            return;
        }

        if (_reloadTimer > 0)
		{
			// Clamped to exactly 0 because firing requires _reloadTimer == 0.
			_reloadTimer = Mathf.Max(_reloadTimer - Time.deltaTime, 0);
		}

        // With pausing enabled, this overwrites DoNotFire every frame, so values set from outside
        // only last until the next call.
        if (allowPause) //if we allow pause, check if it needs to pause first
        {
            if (IsFiringPaused()) //check if the duration is up
            {
                _doNotFire = true;
            }
            else
            {
                _doNotFire = false;
            }
        }

		if ( _enemy.State == Enemy.EnemyState.ES_idle )
		{
			if( _insideSomething == 0 || !_switchOffInsideStuff )
			{
                if (!DoNotFire)
                {
                    _fireTimer += Time.deltaTime;
                    // The first volley waits _actualFireTime plus _spawnFirePause; later ones wait
                    // _actualFireTime alone.
                    if (_fireTimer >= _actualFireTime + _spawnFirePause && _reloadTimer == 0)
                    {
                        if (_ignoreCareAboutTargetAngle || _enemy.IsWithinAcceptableAngleOfTarget())
                        {

                            if (_controlAnimation)
                            {
                                _enemy.AnimationController.AttackMove(true);
                            }
                            _spawnFirePause = 0;

                            // ShootAtTarget zeroes _fireTimer, so this fires one shot per call
                            // unless _actualFireTime is 0, in which case the whole clip fires in
                            // one frame.
                            while (_fireTimer >= _actualFireTime && _shot < _calculatedShotsPerClip)
                            {
                                ShootAtTarget();
                            }
                            if (_shot >= _calculatedShotsPerClip)
                            {
                                Reload();
                            }
                        }
                    }
                }
            }
			if( _returnToIdle > 0 )
			{
				_returnToIdle -= Time.deltaTime;
				if( _returnToIdle <= 0 )
				{
					if( _controlAnimation )
					{
						_enemy.AnimationController.IdleMove();
					}
				}
			}
		}
		else
		{
			// Leaving ES_idle empties the clip counter and cancels the reload, so firing restarts
			// cleanly on return.
			Reset();
		}

		if( _noMoveTimer > 0 )
		{
			_noMoveTimer -= Time.deltaTime;
		}
		if( _spawnFirePause > 0 )
		{
			_noMoveTimer -= Time.deltaTime;
		}

	}

	/// <summary>
	/// Reload restores the spread and sets the reload time, which is then cancelled, and
	/// ResetFireTimer lets a shot fire on the next eligible update. With reverseSpreadOnReload,
	/// each call also flips the sweep direction.
	/// </summary>
	public void Reset()
	{
		Reload();
		ResetFireTimer();
		_reloadTimer = 0;
	}

	/// <summary>
	/// Aim precedence: straight-ahead, then m_TargetTransform, then the enemy's target; a fixed
	/// direction overrides all of these, and _followTargetTransformDirection overrides everything
	/// but needs m_TargetTransform.
	/// </summary>
	private void ShootAtTarget()
	{
		Vector2 targetPosition = Vector2.zero;
		if( _shootStraightAhead )
		{
			float ahead = 300;
			if (_enemy.AnimationController.FacingLeft)
			{
				ahead = -300;
			}
			targetPosition = new Vector2(_firePosition.position.x + ahead, _firePosition.position.y);
		}
		else if( m_TargetTransform )
		{
			targetPosition = m_TargetTransform.position;
		}
		else
		{
			targetPosition = _enemy.CurrentTarget.transform.position;
		}

		float dist = 500;
		if( _projectileDirection == ProjectileDirection.Top )
		{
			targetPosition = new Vector2(_firePosition.position.x, _firePosition.position.y + dist);
		}
		else if( _projectileDirection == ProjectileDirection.Right )
		{
			targetPosition = new Vector2(_firePosition.position.x + dist, _firePosition.position.y);
		}
		else if( _projectileDirection == ProjectileDirection.Bottom )
		{
			targetPosition = new Vector2(_firePosition.position.x, _firePosition.position.y - dist);
		}
		else if( _projectileDirection == ProjectileDirection.Left )
		{
			targetPosition = new Vector2(_firePosition.position.x - dist, _firePosition.position.y);
		}
		else if( _projectileDirection == ProjectileDirection.TopRight )
		{
			// Diagonals aim half as far sideways as vertically, e.g. TopRight is 250 right and 500
			// up.
			targetPosition = new Vector2(_firePosition.position.x + dist/2, _firePosition.position.y + dist);
		}
		else if( _projectileDirection == ProjectileDirection.TopLeft )
		{
			targetPosition = new Vector2(_firePosition.position.x - dist/2, _firePosition.position.y + dist);
		}
		else if( _projectileDirection == ProjectileDirection.BottomRight )
		{
			targetPosition = new Vector2(_firePosition.position.x + dist/2, _firePosition.position.y - dist);
		}
		else if( _projectileDirection == ProjectileDirection.BottomLeft )
		{
			targetPosition = new Vector2(_firePosition.position.x - dist/2, _firePosition.position.y - dist);
		}


		if( _followTargetTransformDirection )
		{
			// The point one unit beyond m_TargetTransform, along the line from the stored original
			// position through it.
			targetPosition = ( (Vector2)m_TargetTransform.position - m_originalTransform ).normalized + (Vector2)m_TargetTransform.position;
		}
		
		float accuracy = Mathf.Max(0, _rangedAccuracy  );
		if( accuracy != 0 )
		{
			targetPosition += Random.insideUnitCircle * accuracy;
		}

		if( _spread != 0 )
		{
			// Converts the aim to degrees, adds the current spread and rebuilds the point at the
			// same distance. Example: aim at 0 degrees and 100 units with +15 spread gives about
			// (96.6, 25.9) relative to the fire position.
			float angle = Mathf.Atan2(targetPosition.y - _firePosition.position.y, targetPosition.x - _firePosition.position.x) * 180 / Mathf.PI;
			angle += _currentSpread;
			float distance = (targetPosition - (Vector2)_firePosition.position).magnitude;
			targetPosition = new Vector2( Mathf.Cos(angle*Mathf.PI/180) * distance, Mathf.Sin(angle*Mathf.PI/180) * distance);
			targetPosition += (Vector2)_firePosition.position;

			Debug.DrawLine (_firePosition.position, targetPosition);

			if( reverseSpreadOnReload)
			{
				if( _spread < 0 )
				{
					_currentSpread += _spreadPerShot;
				}
				else
				{
					_currentSpread -= _spreadPerShot;
				}
			}
			else
			{
				_currentSpread -= _spreadPerShot;
			}
		}

		if( _aimAtInfinity )
		{
			// Keeps the direction but moves the point 1000 units from the fire position.
			targetPosition = (Vector2)_firePosition.position + ((targetPosition - (Vector2)_firePosition.position)).normalized * 1000;
		}
        EnemyProjectileManager.Instance.Fire(_firePosition.position, targetPosition, m_projectileData, _enemy);

		//reset values for next shot
		_fireTimer = 0;
		++_shot;
		_returnToIdle = 0.5f;
		if( !_moveWhileFiring )
		{
			_noMoveTimer = _postFirePause;
		}

		// Scales whatever _noMoveTimer holds, including time left over from an earlier shot.
		if (_enemy.Angry)
		{
			_noMoveTimer *= _angryPostFirePauseMultiplier;
		}

		if( _faceAttackDirection )
		{
			// An equal x leaves the facing unchanged.
			if( targetPosition.x < _firePosition.position.x )
			{
				_enemy.AnimationController.Facing (true);
			}
			else if( targetPosition.x > _firePosition.position.x )
			{
				_enemy.AnimationController.Facing (false);
			}
		}

	}

	/// <summary>
	/// Starts the timer at a full interval, so the next shot only waits on the reload and any spawn
	/// delay.
	/// </summary>
	private void ResetFireTimer()
	{
		_fireTimer = _actualFireTime;
		_returnToIdle = 0;
	}

	private void ResetSpread()
	{
		if( _spread == 0 )
		{
			return;
		}
		if( reverseSpreadOnReload)
		{
			_spread = -_spread;
		}

		_currentSpread = _spread / 2;	//start half way up and work down
	}

	private void Reload()
	{
		_shot = 0;
		_reloadTimer = _calculatedReloadTime;
		// The Enemy is looked up again if missing, because Reload can run through Reset before
		// Start has set it.
		if( _enemy == null )
		{
			_enemy = transform.parent.GetComponent<Enemy>();
		}
		// Example: a 2 s reload with the default multiplier of 0.5 becomes 1 s for an angry enemy.
		if( _enemy.Angry  )
		{
			_reloadTimer *= _angryReloadMultiplier;
		}
		ResetSpread();
    }

    /// <summary>
    /// Counts fireDuration down, then pauseDuration, and returns true only during the pause. When
    /// the pause runs out, both restart and false is returned in that same frame. Example: 2 s
    /// firing and 1 s pause give true from roughly 2 s to 3 s.
    /// </summary>
    private bool IsFiringPaused()
    {
        //count the shooting duration
        m_fireDuration -= Time.deltaTime;
        if (m_fireDuration <= 0)
        {
            //count the pause duration
            m_pauseDuration -= Time.deltaTime;

            //once the duration's up, reset both duration
            if (m_pauseDuration <= 0)
            {
                m_fireDuration = fireDuration;
                m_pauseDuration = pauseDuration;
            }
            else //if it's pausing
            {
                return true;
            }
        }

        return false; //if it's allowed to shoot
    }
}
