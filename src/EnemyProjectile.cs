/*
 * Drives one enemy projectile from launch to removal. Fire caches components through Setup, copies
 * in the shared EnemyProjectileData, clamps the end point to the range and works out arc speeds,
 * then sets State to PS_moving. Every state change goes through the State setter, which switches
 * the collider, the Spine animations and the death effects. FixedUpdate calls Move each physics
 * step to advance the projectile by its movement type, while Update applies the lifetime timeout
 * and the black-hole capture. Hits, range limits, arrival and timeouts lead to Collided, which
 * enters PS_dying; that state either waits for a death animation to complete or calls SwitchOff at
 * once, and SwitchOff marks the projectile inactive and, except for a paused Egg, destroys it.
 */
using UnityEngine;
using DG.Tweening;
using Spine.Unity;
using Spine;

public class EnemyProjectile : MonoBehaviour
{
    /// <summary>
    /// Assigned by Fire and read by almost every branch below, including the PS_moving case of the
    /// State setter, so it must be set before State first becomes PS_moving.
    /// </summary>
    public EnemyProjectileData _data;

    /// <summary>
    /// Child object that is activated when an explosive projectile enters PS_dying.
    /// </summary>
    [Space]
    [SerializeField]
    GameObject explosion;

    /// <summary>
    /// Stages of EPM_follow movement: fly to the end position, then chase the firing enemy's
    /// current target, then FMS_End. Move has no branch for FMS_End, so the projectile stops there,
    /// and that stage also gates the impact sound in Collided.
    /// </summary>
    private enum FollowMovementState
    {
        FMS_Start,
        FMS_Follow,
        FMS_End
    }

    private FollowMovementState eFollow = FollowMovementState.FMS_Start;

    /// <summary>
    /// Two alternating phases of FlashColor. Each one names the colour that is applied when its
    /// countdown runs out: the stored original colour for FCS_Init and white for FCS_White.
    /// </summary>
    private enum FlashColorState
    {
        FCS_Init,
        FCS_White,
    }

    private FlashColorState eFlashColor = FlashColorState.FCS_Init;

    /// <summary>
    /// Lifecycle stages. Assigning State runs the side effects for the new value in the setter
    /// before the value is stored.
    /// </summary>
    public enum ProjectileState
    {
        PS_inactive,
        PS_moving,
        PS_suckedup,
        PS_dying,
        PS_despawning
    }

    /// <summary>
    /// Half-width of the square used by AtPosition. A point counts as reached only when it is
    /// strictly within 2 units on both axes.
    /// </summary>
    const float					ARRIVAL_ACCURACY			= 2.0f;
    /// <summary>
    /// Seconds during which a bounce projectile rebounds instead of dying on a layer 17 hit. It is
    /// also the base of the 20% flash window in Move, which is 2 seconds.
    /// </summary>
    const float					BOUNCE_TIME					= 10.0f;
	/// <summary>
	/// Found lazily by Setup. Fire sets its radius from the data, and the State setter enables it
	/// only on entering PS_moving.
	/// </summary>
	CircleCollider2D			_collider;
	Transform 					m_shadow;					// Shadow scales with the projectile.
	Transform					m_spineTransform;           // Need to update the transform of the spine object to make it turn with direction.

    [Header("Debug")]
    [SerializeField]
    Enemy                       m_enemy;                    // Enemy this projectile belongs to.
    MeshRenderer                m_meshRenderer;             // Used to change properties of spine animation.
    MaterialPropertyBlock       m_materialProperties;       // Same as above.
    SkeletonAnimation           m_skeletonAnimation;        // Same as above.

    [SerializeField]
    ProjectileState				_state						= ProjectileState.PS_inactive;
	/// <summary>
	/// Firing point. The range checks in Move measure squared distance from here.
	/// </summary>
	Vector2						_startPosition;
	Vector2						_endPosition;
	Vector2						_lastFramePosition;

	//Direction Controls
	Vector2						_direction;

	//Vaccum controls
	Transform					_vacuum;
	/// <summary>
	/// Last known vacuum position. It keeps a destination for the suck-up even after _vacuum
	/// becomes null.
	/// </summary>
	Vector2						_lastVacuumPosition;

	//Arc controls
	float						_horizontalSpeed;
	/// <summary>
	/// Arc state: the phase rises from 0 to PI over _travelTime seconds and drives the sine height,
	/// while _horizontalSpeed covers the ground distance in the same time.
	/// </summary>
	[SerializeField]
	float						_currentSinPhase;
	float						_sinPhaseSpeed;

    /// <summary>
    /// The setter calls Setup first, so the components exist even before Fire has run. It then
    /// applies the effects for the incoming state and only afterwards stores it, so code inside the
    /// switch still reads the old state through State.
    /// </summary>
    public ProjectileState State
    {
        get
        {
            return _state;
        }
        set
        {
            Setup();
            switch (value)
            {
                case ProjectileState.PS_inactive:
                    break;

                case ProjectileState.PS_moving:
                    this._collider.enabled = true;

                    // Picks the looping travel animation by projectile type: EP_Default and EP_Egg
                    // loop Fire, and EP_PinkIceCream loops Idle_Move.
                    if (this._data._projectileType == EnemyProjectileData.EnemyProjectile.EP_Default)
                    {
                        m_skeletonAnimation.state.SetAnimation(0, "Fire", true);
                    }
                    else if (this._data._projectileType == EnemyProjectileData.EnemyProjectile.EP_PinkIceCream)
                    {
                        m_skeletonAnimation.state.SetAnimation(0, "Idle_Move", true);
                    }
                    else if (this._data._projectileType == EnemyProjectileData.EnemyProjectile.EP_Egg)
                    {
                        m_skeletonAnimation.state.SetAnimation(0, "Fire", true);
                    }

                    // Set a random time into the animation so if the projectiles are in sync at any point, they get out of sync.
                    m_skeletonAnimation.state.GetCurrent(0).TrackTime = m_skeletonAnimation.state.GetCurrent(0).AnimationEnd * UnityEngine.Random.value;

                    // Bounce projectiles start the ScaleDown/ScaleUp tween loop, which pulses the
                    // scale between 0.7 and 1.0.
                    if (_data._movementType == EnemyProjectileData.EnemyProjectileMovement.EPM_bounce)
                        ScaleDown();
                    break;

                case ProjectileState.PS_suckedup:
                    this._collider.enabled = false;
                    // Half alpha marks a captured projectile, and with the collider off it cannot
                    // hit anything while it is being pulled in.
                    m_skeletonAnimation.skeleton.A = 0.5f;
                    break;

                case ProjectileState.PS_dying:
                    this._collider.enabled = false;

                    // EP_Default plays Hit and switches off only when that one-shot animation
                    // completes, whatever the flags below say.
                    if (this._data._projectileType == EnemyProjectileData.EnemyProjectile.EP_Default)
                    {
                        Spine.TrackEntry exitAnimationTrackEntry = m_skeletonAnimation.state.SetAnimation(0, "Hit", false);
                        exitAnimationTrackEntry.Complete += delegate
                        {
                            SwitchOff();
                        };
                    }
                    else
                    {
                        // For the other types the flags set by Fire are checked independently,
                        // each adding its own effect and completion callback, so when several are
                        // set the last SetAnimation call decides which animation plays.
                        if (IsMiniEnemy)
                        {
                            AudioManager.Instance.PlaySFX(this.transform, "EnemyAttackImpact_" + _data._audioClipOnImpact.ToString());
                            Spine.TrackEntry exitAnimationTrackEntry = m_skeletonAnimation.state.SetAnimation(0, "Death", false);
                            exitAnimationTrackEntry.Complete += delegate
                            {
                                SwitchOff();
                            };
                        }

                        if (IsGrenade)
                        {
                            // Shows any child named onDestroyed before the Egg_Explode animation
                            // starts.
                            foreach (Transform child in transform)
                            {
                                if (child.name == "onDestroyed")
                                {
                                    if (!child.gameObject.activeSelf)
                                        child.gameObject.SetActive(true);
                                }
                            }

                            Spine.TrackEntry exitAnimationTrackEntry = m_skeletonAnimation.state.SetAnimation(0, "Egg_Explode", false);
                            exitAnimationTrackEntry.Complete += delegate
                            {
                                SwitchOff();
                            };

                            // Hides the shadow child once the grenade starts exploding.
                            foreach (Transform child in transform)
                            {
                                if (child.name == "shadow")
                                {
                                    child.gameObject.SetActive(false);
                                }
                            }
                        }

                        if (IsExplosive)
                        {
                            // Shows the explosion child and spawns a shockwave at the projectile's
                            // position before playing Hit.
                            explosion.SetActive(true);
                            ShockwaveManager.Instance.CreateShockwave(transform.position, 0.08f, 5.0f, 25.0f, 0.025f);

                            Spine.TrackEntry exitAnimationTrackEntry = m_skeletonAnimation.state.SetAnimation(0, "Hit", false);
                            exitAnimationTrackEntry.Complete += delegate
                            {
                                SwitchOff();
                            };
                        }

                        // With no death animation to wait for, switch off straight away.
                        if (!IsMiniEnemy && !IsGrenade && !IsExplosive)
                            SwitchOff();
                    }

                    break;

                case ProjectileState.PS_despawning:
                    this._collider.enabled = false;
                    break;

            }
            _state = value;
        }
    }

    /// <summary>
    /// Role flags that Fire sets from the movement or projectile type. The dying branch of the
    /// State setter and Move read them.
    /// </summary>
    public bool IsMiniEnemy { get; private set; }
    public bool IsGrenade { get; private set; }
    public bool IsExplosive { get; private set; }

    /// <summary>
    /// This is used to give the shockwave point the correct position to spawn without clipping into colliders.
    /// </summary>
    public Vector2 GetProjectileEndPosition { get; private set; }

    /// <summary>
    /// The enemy passed to Fire. Follow movement chases its CurrentTarget, and SlimeDropper impacts
    /// are given it.
    /// </summary>
    public Enemy FiringEnemy
    {
        get
        {
            return m_enemy;
        }
    }

    /// <summary>
    /// Countdown for FlashColor. It starts at 0, so the first call swaps the colour immediately and
    /// later swaps come every 0.02 seconds.
    /// </summary>
    float m_FlashDuration;

	//Grace to prevent collisions during movement
	float					m_moveTimer					= 0.0f;
	/// <summary>
	/// Random lifetime picked by Fire when both bounds are positive. A value of 0 turns off the
	/// timeout in Update and is also the divisor in variable-speed sampling.
	/// </summary>
	float					m_calculatedLifetime		= 0.0f;
	/// <summary>
	/// Distance to move this step for linear movement, recomputed on every Move.
	/// </summary>
	float					m_calculatedSpeed			= 0.0f;

	/// <summary>
	/// The _ColorMix value that Setup reads from the material. FlashColor restores it between white
	/// flashes.
	/// </summary>
	Color                   m_oldColour;

    void Start()
    {

    }
    /// <summary>
    /// Only runs gameplay while the game is playing. For a moving projectile it hands over to an
    /// active black hole and applies the lifetime timeout.
    /// </summary>
    void Update()
    {
        if (!GameGlobals.Instance.IsPlaying())
            return;

        switch (this.State)
		{
			case ProjectileState.PS_moving:
			// If we are near a vacuum, get sucked up.
			if (EnemyProjectileManager.Instance.BlackHole != null)
			{

				//Keep this close to the update so it won't teleport around the map
				this._vacuum = EnemyProjectileManager.Instance.BlackHole;
				this._lastVacuumPosition = this._vacuum.position;

				// Switching state here stops the moving branch of Move from the next physics step.
				this.State = ProjectileState.PS_suckedup;
			}

			//Grace to prevent collisions during movement
			m_moveTimer += Time.deltaTime;

			// A lifetime of 0 disables the timeout. Collided acts only while State is still
			// PS_moving, so a projectile captured just above is not killed here. For example, with
			// a lifetime of 3.2 the projectile collides on the first unpaused frame that takes
			// m_moveTimer to 3.2 or more.
			if (m_calculatedLifetime > 0)
			{
				if (m_moveTimer >= m_calculatedLifetime)
				{
					this.Collided(null);
				}
			}
		break;

		case ProjectileState.PS_dying:
			break;
		}
    }

    /// <summary>
    /// Movement runs in the physics step, and Time.deltaTime read inside FixedUpdate returns the
    /// fixed timestep, so Move's per-second speeds stay correct.
    /// </summary>
    void FixedUpdate()
    {
        Move();
    }

    /// <summary>
    /// Follow projectiles end on contact with layers 14, 16 or 21 and return early for any other
    /// layer, so they never reach the layer 17 check. The other movement types go straight to that
    /// check, where the Collision2D contact is passed on.
    /// </summary>
    void OnCollisionEnter2D(Collision2D Coll)
    {
        // Collisions with Follow-movement Projectiles are different because they are moving super fast
        // and are more likely to collide with other projectiles and bullets. In those cases, we just have them
        // destroy themselves as if they collided with something else.
        if (this._data._movementType == EnemyProjectileData.EnemyProjectileMovement.EPM_follow)
        {
            if (Coll.gameObject.layer != 14 && Coll.gameObject.layer != 16 && Coll.gameObject.layer != 21)
                return;
            else
            {
                // Collided runs first, so this projectile is already dying before the player
                // projectile is told to collide as well.
                this.Collided(null);

                if (Coll.gameObject.layer == 16) // Player Projectile layer
                    Coll.gameObject.GetComponent<PlayerProjectile>().Collided(Coll.gameObject, null, true);
            }
        }

        //Check for a direct hit (first pass)
        if (Coll.gameObject.layer == 17)
        {
            //Bounce mode
            if (_data._movementType == EnemyProjectileData.EnemyProjectileMovement.EPM_bounce)
                this.CollidedBouncy(Coll.gameObject, Coll);
            //Regular mode
            else
                this.Collided(Coll);
        }
    }

    /// <summary>
    /// Trigger counterpart of OnCollisionEnter2D. Because no Collision2D exists here, Collided and
    /// CollidedBouncy receive null, so no contact normal is used and a bouncy hit keeps its current
    /// direction. It also checks for the vacuum.
    /// </summary>
    void OnTriggerEnter2D(Collider2D Coll)
	{
		if (this._data._movementType == EnemyProjectileData.EnemyProjectileMovement.EPM_follow)
		{
			if (Coll.gameObject.layer != 14 && Coll.gameObject.layer != 16 && Coll.gameObject.layer != 21)
				return;
			else
			{
				this.Collided(null);

				if (Coll.gameObject.layer == 16) // Player Projectile layer
					Coll.gameObject.GetComponent<PlayerProjectile>().Collided(Coll.gameObject, null, true);
			}
		}

		//Check for the vacuum
		CheckForVacuumCollision(Coll);
	
		//Check for a direct hit (first pass)
		if (Coll.gameObject.layer == 17) 
		{
			//Bounce mode
			if (_data._movementType == EnemyProjectileData.EnemyProjectileMovement.EPM_bounce)
				this.CollidedBouncy (Coll.gameObject, null);
			//Regular mode
			else
				this.Collided (null);
		}
	}

	/// <summary>
	/// Repeats the follow and vacuum checks on every physics step while overlapping, so capture
	/// still happens when VacuumPowerMultiplier rises above 1 during an existing overlap. The layer
	/// 17 hit is not repeated here.
	/// </summary>
	void OnTriggerStay2D(Collider2D Coll)
	{
		if (this._data._movementType == EnemyProjectileData.EnemyProjectileMovement.EPM_follow)
		{
			if (Coll.gameObject.layer != 14 && Coll.gameObject.layer != 16 && Coll.gameObject.layer != 21)
				return;
			else
			{
				this.Collided(null);

				if (Coll.gameObject.layer == 16) // Player Projectile layer
					Coll.gameObject.GetComponent<PlayerProjectile>().Collided(Coll.gameObject, null, true);
			}
		}

		//Check for the vacuum
		CheckForVacuumCollision(Coll);
	}	
    /// <summary>
    /// Prepares and launches the projectile. It must run before the first Move, because Move and
    /// the State setter read _data, m_enemy and the cached Spine components.
    /// </summary>
    public void Fire(Vector2 Position, Vector2 Destination, EnemyProjectileData ProjectileData, Enemy FiringEnemy)
	{
        Setup();
        this._direction = (Destination - Position).normalized;
		// Resets the bounce countdown to the full 10 seconds for this flight.
		this._timeToBounce = BOUNCE_TIME;

        this._data = ProjectileData;
        this.m_enemy = FiringEnemy;

        // The lifetime is drawn only when both bounds are positive. For example, min 2 and max 4
        // gives a value from 2 to 4; otherwise the field keeps its previous value, which is 0 on a
        // fresh object.
        if (_data.m_lifetimeMin > 0.0f && _data.m_lifetimeMax > 0.0f)
            m_calculatedLifetime = UnityEngine.Random.Range(_data.m_lifetimeMin, _data.m_lifetimeMax);

        if (_data._movementType == EnemyProjectileData.EnemyProjectileMovement.EPM_follow)
            IsMiniEnemy = true;
        if (_data._movementType == EnemyProjectileData.EnemyProjectileMovement.EPM_grenade)
            IsGrenade = true;
        if (_data._projectileType == EnemyProjectileData.EnemyProjectile.EP_Explosive)
            IsExplosive = true;

        // The skin is assigned before Initialize(true) rebuilds the skeleton, so the rebuilt
        // skeleton uses the chosen skin.
        m_skeletonAnimation.initialSkinName = _data._skin;
        m_skeletonAnimation.Initialize(true);

        if (this._data._skin == "Meatball")
            this.m_spineTransform.localScale = new Vector2(1.5f, 1.5f);

        this._collider.radius = this._data._collisionRadius;
		if (_data._movementType == EnemyProjectileData.EnemyProjectileMovement.EPM_overheadArc)
			this._collider.enabled = false;

        // Only the two arcing movement types show the shadow. It stays on the ground while the
        // spine child is raised.
        if (this._data._movementType == EnemyProjectileData.EnemyProjectileMovement.EPM_overheadArc || _data._movementType == EnemyProjectileData.EnemyProjectileMovement.EPM_grenade)
            m_shadow.gameObject.SetActive(true);
        else
            m_shadow.gameObject.SetActive(false);

        // Clears any height offset left on the sprite, so the flight starts at ground level.
        this.m_skeletonAnimation.transform.localPosition = Vector3.zero;
        this.transform.position = Position;
		this._startPosition = Position;
		this._lastFramePosition = Position;

		//Calculate position
		_endPosition = _startPosition + Vector2.ClampMagnitude ((Destination - _startPosition), _data._range);
		// _endPosition is the destination clamped to at most _range from the start. For example,
		// with range 800 and a target 1000 units away, the projectile stops 800 units along the
		// same line.
		GetProjectileEndPosition = _endPosition;

		if (this._data._movementType == EnemyProjectileData.EnemyProjectileMovement.EPM_overheadArc || _data._movementType == EnemyProjectileData.EnemyProjectileMovement.EPM_grenade)
		{      
			// A phase speed of PI / travelTime makes sin rise from 0 to its peak and back over
			// travelTime. For example, a distance of 400 and a travel time of 2 give a horizontal
			// speed of 200 per second, so at multiplier 1 the projectile arrives as the phase
			// reaches PI.
			_currentSinPhase = 0;
			_sinPhaseSpeed = Mathf.PI / _data._travelTime;
			_horizontalSpeed = (_endPosition - _startPosition).magnitude / _data._travelTime;
		}


		// The speed multiplier is sampled once at firing, so later bonus changes do not affect
		// projectiles already in flight.
		_enemyShotSpeedMultipler = BonusState.Instance.m_Data.EnemyShotSpeedMultiplier;
        // Play audio
        if (_data._audioClipOnFire != EnemyProjectileFireAudio.SingleBubble)
        {
            // The sound name is built from the enum value, and SingleBubble plays no firing sound.
            AudioManager.Instance.PlaySFX(this.transform, "EnemyAttack_" + _data._audioClipOnFire.ToString());
        }

        // PS_moving is entered last, so the collider and animation start only when all the data
        // above is in place.
        this.State = ProjectileState.PS_moving;
    }
	
    /// <summary>
    /// Snapshot taken in Fire. It scales linear, arc, bounce and follow-chase speeds, but not the
    /// FMS_Start leg of follow movement.
    /// </summary>
    [SerializeField]
    float _enemyShotSpeedMultipler;
    
    /// <summary>
    /// Acts only while PS_moving, so later hits on a dying, captured or inactive projectile are
    /// ignored. In order, it plays impact audio, orients the sprite, spawns the impact prefab and
    /// then enters PS_dying.
    /// </summary>
    public void Collided(Collision2D Coll = null)
    {
        if (this.State == ProjectileState.PS_moving)
        {
            // Play audio
            if (_data._audioClipOnImpact != EnemyProjectileImpactAudio.Squishy)
            {
                if (_data._movementType == EnemyProjectileData.EnemyProjectileMovement.EPM_follow)
                {
                    if (eFollow >= FollowMovementState.FMS_End) // Only play audio once we have reached the followed entity, since the mini enemy is faster than audio making it sound wrong.
                        AudioManager.Instance.PlaySFX(this.transform, "EnemyAttackImpact_" + _data._audioClipOnImpact.ToString());
                }
                else
                    AudioManager.Instance.PlaySFX(this.transform, "EnemyAttackImpact_" + _data._audioClipOnImpact.ToString());
            }

            // With a contact available, the sprite faces opposite the contact normal. For example,
            // the normal (1,0) gives atan2 = 0, plus 180, which is 180 degrees.
            if (_data._faceDirectionOfMovement && Coll != null && Coll.contacts.Length > 0)
            {
                float angle = Mathf.Atan2(Coll.contacts[0].normal.y, Coll.contacts[0].normal.x) * Mathf.Rad2Deg + 180;
                this.m_spineTransform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
            }
            if (this._data._impactPrefab != null)
            {
                // The impact is parented to this projectile's parent rather than to the
                // projectile, so it remains when this object is destroyed.
                GameObject impact = Instantiate(this._data._impactPrefab, m_spineTransform.position, m_spineTransform.rotation);
                impact.transform.SetParent(this.transform.parent);

                // When the impact prefab carries a SlimeDropper, it is given the firing enemy.
                SlimeDropper slimeDropper = impact.GetComponent<SlimeDropper>();
                if (slimeDropper)
                    slimeDropper.SetEnemy(m_enemy);
            }

            // An Egg activates its Fuse child and puts the sprite at the landing height
            // _verticalHeightEnd.
            if (this._data._projectileType == EnemyProjectileData.EnemyProjectile.EP_Egg)
            {
                foreach (Transform child in transform)
                {
                    if (child.name == "Fuse")
                    {
                        if (!child.gameObject.activeSelf)
                            child.gameObject.SetActive(true);
                    }
                }

                this.m_spineTransform.localPosition = new Vector2(0.0f, this._data._verticalHeightEnd);
            }

            // Arc landings reset the sprite rotation the same way as the ground-contact branch in
            // Move: 0 degrees for eggs and 90 for other types.
            if (this._data._movementType == EnemyProjectileData.EnemyProjectileMovement.EPM_overheadArc)
            {
                if (this._data._projectileType == EnemyProjectileData.EnemyProjectile.EP_Egg)
                    m_spineTransform.rotation = Quaternion.Euler(0, 0, 0);
                else
                    m_spineTransform.rotation = Quaternion.Euler(0, 0, 90);
            }
            this.State = ProjectileState.PS_dying;
        }
    }
	
    /// <summary>
    /// While _timeToBounce is not below zero, a hit only reflects the direction, and only when the
    /// object has a BulletCollision. Once the countdown has dropped below zero, the next hit spawns
    /// the impact prefab and enters PS_dying without the impact sound.
    /// </summary>
    public void CollidedBouncy(GameObject Collider, Collision2D Coll)
    {
        if (_timeToBounce < 0)
        {
            if (this._data._impactPrefab != null)
            {
                GameObject impact = Instantiate(this._data._impactPrefab, m_spineTransform.position, m_spineTransform.rotation);
                impact.transform.SetParent(this.transform.parent);
            }
            this.State = ProjectileState.PS_dying;
        }
        else
        {
            BulletCollision bullet = Collider.GetComponent<BulletCollision>();
            if (bullet)
            {
                // Each axis whose normal component is larger than 0.1 in size is flipped and
                // scaled by that component, and the result is then renormalised. For example, the
                // direction (0.6, 0.8) against the normal (0, -1) becomes (0.6, -0.8).
                Vector2 bulletDir = this._direction;

                if (Coll != null)
                {
                    if (Coll.contacts.Length > 0)
                    {
                        if (Mathf.Abs(Coll.contacts[0].normal.x) > 0.1f)
                            bulletDir.x *= -Mathf.Abs(Coll.contacts[0].normal.x);
                        if (Mathf.Abs(Coll.contacts[0].normal.y) > 0.1f)
                            bulletDir.y *= -Mathf.Abs(Coll.contacts[0].normal.y);
                    }
                }

                this._direction = bulletDir;
                this._direction = this._direction.normalized;

                AudioManager.Instance.PlayPlayerShotBounce(this.transform.position);
            }
        }
    }

    /// <summary>
    /// Marks the projectile inactive and destroys most types at once. An Egg instead makes a
    /// shockwave and a camera shake and is destroyed 2 seconds later, but if the game is not
    /// playing at that moment it only freezes its animation.
    /// </summary>
    public void SwitchOff()
    {
        this.State = ProjectileState.PS_inactive;

		if (this._data._projectileType == EnemyProjectileData.EnemyProjectile.EP_Egg)
        {
            if (!GameGlobals.Instance.IsPlaying())
            {
                m_skeletonAnimation.timeScale = 0.0f;
            }
            else
            {
                m_skeletonAnimation.timeScale = 1.0f;

                ShockwaveManager.Instance.CreateShockwave(this.transform.position, 0.2f, 5.0f, 25.0f, 0.025f);
                CameraShake.Instance.TriggerShake(10f, -1);
                Destroy(this.gameObject, 2);
            }
        }
		else
			Destroy(this.gameObject);
    }

    /// <summary>
    /// Each tween's completion starts the other, so the scale pulses 0.2 seconds each way with no
    /// end condition here.
    /// </summary>
    private void ScaleDown()
    {
        transform.DOScale(0.7f, 0.2f).OnComplete(ScaleUp);
    }

    private void ScaleUp()
    {
        transform.DOScale(1.0f, 0.2f).OnComplete(ScaleDown);
    }

    /// <summary>
    /// Lazily caches the collider, the children named spine and shadow, and the MeshRenderer and
    /// SkeletonAnimation on the spine child, so repeated calls from Fire and the State setter look
    /// each one up only once.
    /// </summary>
    private void Setup()
    {
        if (!this._collider)
            this._collider = GetComponent<CircleCollider2D>();

        if (!m_spineTransform)
            m_spineTransform = transform.Find("spine");

        if (!m_shadow)
            m_shadow = transform.Find("shadow");

        if (m_spineTransform)
        {
            if (!m_meshRenderer)
                m_meshRenderer = m_spineTransform.GetComponent<MeshRenderer>();
        }
        if (m_materialProperties == null)
        {
            m_materialProperties = new MaterialPropertyBlock();
        }

        // Reads the material's own colour rather than the property block, so colours set by
        // FlashColor through the block do not replace the recorded original.
        if (m_meshRenderer.material.HasProperty("_ColorMix"))
            m_oldColour = m_meshRenderer.material.GetColor("_ColorMix");

        if (m_spineTransform)
        {
            if (!m_skeletonAnimation)
                m_skeletonAnimation = m_spineTransform.GetComponent<SkeletonAnimation>();
        }
    }

    /// <summary>
    /// Freezes the Spine animation and skips movement while the game is not playing. Otherwise it
    /// moves by State and movement type, then records the position for the next step's heading.
    /// </summary>
    private void Move()
    {
        if (!GameGlobals.Instance.IsPlaying())
        {
            m_skeletonAnimation.timeScale = 0.0f;
            return;
        }
        m_skeletonAnimation.timeScale = 1.0f;

        switch (this.State)
		{
			case ProjectileState.PS_moving:
                    // Explosive bounce projectiles flash only in the last 20% of their bounce
                    // time, that is below 2 seconds left; explosive projectiles of other movement
                    // types flash for their whole flight.
                    if (_data._movementType == EnemyProjectileData.EnemyProjectileMovement.EPM_bounce)
                    {
                        // Flash when about to destroy - 20%
                        if (this.IsExplosive && _timeToBounce < (BOUNCE_TIME * 20.0f / 100.0f))
                        {
                            this.FlashColor();
                        }
                    }
                    else if (this.IsExplosive)
                    {
                        this.FlashColor();
                    }


					//Deal with movement1
					switch (this._data._movementType)
					{
						case EnemyProjectileData.EnemyProjectileMovement.EPM_linear:
                            // Variable speed samples the curve at the elapsed fraction of the
                            // lifetime. For example, 1.5 s into a 3 s lifetime evaluates the curve
                            // at 0.5 and multiplies _speed by the result.
                            if (_data.m_variableSpeed.m_useVariableSpeed)
                            {
                                m_calculatedSpeed = _data._speed * _data.m_variableSpeed.m_speedCurve.Evaluate(m_moveTimer / m_calculatedLifetime);
                            }
                            else
                            {
                                m_calculatedSpeed = _data._speed;
                            }

                            // Turns the per-second speed into this step's distance. For example,
                            // speed 75 with a 0.02 s step and multiplier 1 gives 1.5 units.
                            m_calculatedSpeed *= Time.deltaTime * _enemyShotSpeedMultipler;

                            this.transform.position = Vector2.MoveTowards(this.transform.position, _endPosition, m_calculatedSpeed);
						
							//Collision logic
							if (AtPosition(_endPosition))
								Collided(null);
						
							// Compares squared distances to avoid a square root; a range of 800 is
							// compared against 640000.
							if (Vector2.SqrMagnitude(((Vector2)this.transform.position)-this._startPosition) > _data._range * _data._range)
								Collided(null);
						
							//Rotation logic
							if (_data._faceDirectionOfMovement)
								FaceDirectionOfTravel();
							break;
						
						case EnemyProjectileData.EnemyProjectileMovement.EPM_overheadArc:
						case EnemyProjectileData.EnemyProjectileMovement.EPM_grenade:
							this.transform.position = Vector2.MoveTowards(this.transform.position, _endPosition, _horizontalSpeed * Time.deltaTime * _enemyShotSpeedMultipler); //This causes the projectile changes the angle of the movement.
							// Advances the sine phase at the same rate as the horizontal motion,
							// so the height curve and ground travel finish together.
							this._currentSinPhase += _sinPhaseSpeed * Time.deltaTime * _enemyShotSpeedMultipler;
							// Height above the shadow is sin(phase) * _verticalHeight +
							// _verticalHeightEnd. For example, with height 120 and end 0, a phase
							// of PI/2 gives 120 at the midpoint.
							this.m_spineTransform.localPosition = new Vector2(0.0f, Mathf.Sin(_currentSinPhase) * _data._verticalHeight + _data._verticalHeightEnd);
							// The collider is on only while the sprite is at 32 or lower, so the
							// high part of the arc passes over everything. Once the phase passes
							// PI, sin goes negative, and at 0 or below the projectile lands
							// through Collided. If _verticalHeightEnd keeps the height above 0,
							// reaching _endPosition ends the flight instead.
							if (this.m_spineTransform.localPosition.y <= 32.0f)
							{
								if (!this._collider.enabled)
									this._collider.enabled = true;

								if (this.m_spineTransform.localPosition.y <= 0.0f)
                                {
                                    if (_data._projectileType == EnemyProjectileData.EnemyProjectile.EP_Egg)
                                        m_spineTransform.rotation = Quaternion.Euler(0, 0, 0);
                                    else
                                        m_spineTransform.rotation = Quaternion.Euler(0, 0, 90);

                                    Collided(null);
								}
							}
							else
							{
								if (this._collider.enabled)
									this._collider.enabled = false;
							}
						
							//Collision logic
							if (AtPosition(_endPosition))
								Collided(null);
						
							if (Vector2.SqrMagnitude(((Vector2)this.transform.position)-this._startPosition) > _data._range * _data._range)
								Collided(null);
						
							//Rotation logic
							if (_data._faceDirectionOfMovement)
								FaceDirectionOfTravel();
							break;
						
						// FMS_Start flies to _endPosition at the base speed without the
						// multiplier. FMS_Follow chases the enemy's current target, scaled by
						// _followSpeed and the multiplier. No range or arrival kill applies, so
						// the flight ends through a collision, the lifetime or capture.
						case EnemyProjectileData.EnemyProjectileMovement.EPM_follow:
							//eFollow is a state machine
							switch (this.eFollow)
							{
								case FollowMovementState.FMS_Start:
									this.transform.position = Vector2.MoveTowards(this.transform.position, _endPosition, _data._speed * Time.deltaTime);
                                    if (_data._faceDirectionOfMovement)
                                        this.FollowProjectileFaceDirection();
                                    if (AtPosition(_endPosition))
									    this.eFollow = FollowMovementState.FMS_Follow;
									break;
								
								case FollowMovementState.FMS_Follow:
                                    // m_enemy and its CurrentTarget must exist here. The target
                                    // position is read again on every step, so the projectile
                                    // tracks a moving target.
                                    this.transform.position = Vector2.MoveTowards(this.transform.position, m_enemy.CurrentTarget.transform.position, _data._speed * Time.deltaTime * _data._followSpeed * _enemyShotSpeedMultipler);
                                    if (_data._faceDirectionOfMovement)
                                        this.FollowProjectileFaceDirection();
									if (AtPosition(m_enemy.CurrentTarget.transform.position))
										this.eFollow = FollowMovementState.FMS_End;
									break;
							}
							break;
                        // Bounce moves along _direction with no range or arrival check, so it ends
                        // through CollidedBouncy, the lifetime or capture. Translate works in
                        // local space, and this class rotates only the spine child.
                        case EnemyProjectileData.EnemyProjectileMovement.EPM_bounce:
                            if (this._timeToBounce > 0)
                                this._timeToBounce -= Time.deltaTime;
                            this.transform.Translate((this._direction * this._data._speed * Time.deltaTime * _enemyShotSpeedMultipler));

                            //Rotation logic
                            if (this._data._faceDirectionOfMovement)
                                this.FaceDirectionOfTravel();
                            break;
					}
				break;
			
			// Moves toward the vacuum at a fixed 500 units per second, following its transform
			// while that exists and otherwise heading for the last seen position.
			case ProjectileState.PS_suckedup:
				if (this._vacuum != null)
				{
					this._lastVacuumPosition = this._vacuum.position;
				}
			
				this.transform.position = Vector2.MoveTowards(this.transform.position, _lastVacuumPosition, 500.0f * Time.deltaTime);
				
				// On arrival the object is destroyed, which Unity defers to the end of the frame,
				// so the lines after it still run. If a black hole is active, the player's vacuum
				// loses 0.25 times the heat multiplier in energy; for example, a multiplier of 2
				// removes 0.5.
				if (AtPosition(_lastVacuumPosition))
                {
                    Destroy(gameObject);

                    // This needs to be in a separate if statement, because if the instance doesn't exist,
                    // AND if the player doesn't have energy (referring to m_player), you will get errors.
                    //
                    // Note: There shouldn't be an error with just the Instance of the blackhole because this IS
                    // executed, and won't cause any crashes since the player always has energy.
                    if (EnemyProjectileManager.Instance.BlackHole != null)
                    {
                        float energyReductionDelta = 0.25f * BonusState.Instance.m_Data.VacuumSlimeHeatMultiplier;

                        PlayerControls.Instance.Vacuum.LowerEnergy(energyReductionDelta);
                    }
                }
				FaceDirectionOfTravel();
				break;
		}
		
		//Record last frame position
		this._lastFramePosition = this.transform.position;
    }

    /// <summary>
    /// Remaining bounce time. Fire resets it to BOUNCE_TIME, and only bounce movement counts it
    /// down, and only while it is positive.
    /// </summary>
    float _timeToBounce;
    /// <summary>
    /// Flashes the colour white.
    /// <br/>
    /// StateMachine has several states:
    /// <br/>
    /// FCS_init - sets the colour back to the old colour.
    /// FCS_white - sets the colour to white.
    /// <br/>
    /// This is done so it can loop through flashing until death.
    /// </summary>
    private void FlashColor()
    {
        // Each phase waits 0.02 s of step time before applying its colour. Because FlashColor is
        // called from Move once per fixed step, a fixed step of 0.02 s or longer toggles the
        // colour every step.
        switch (this.eFlashColor)
        {
            case FlashColorState.FCS_Init:
                this.m_FlashDuration -= Time.deltaTime;
                if (this.m_FlashDuration <= 0.0f)
                {
                    // The MaterialPropertyBlock changes _ColorMix for this renderer only, without
                    // creating a new material.
                    this.m_materialProperties.SetColor("_ColorMix", this.m_oldColour);
                    this.m_meshRenderer.SetPropertyBlock(this.m_materialProperties);
                    this.m_FlashDuration = 0.02f;
                    this.eFlashColor = FlashColorState.FCS_White;
                }
                break;

            case FlashColorState.FCS_White:
                this.m_FlashDuration -= Time.deltaTime;
                if (this.m_FlashDuration <= 0.0f)
                {
                    this.m_materialProperties.SetColor("_ColorMix", Color.white);
                    this.m_meshRenderer.SetPropertyBlock(this.m_materialProperties);
                    this.m_FlashDuration = 0.02f;
                    this.eFlashColor = FlashColorState.FCS_Init;
                }
                break;
        }
    }

    /// <summary>
    /// This actually sets the rotation.
    /// This means when collided, the rotation doesn't become odd looking.
    /// </summary>
    private void FaceDirectionOfTravel()
    {
        // The heading is the displacement since the previous Move. A zero displacement gives
        // atan2(0,0) = 0, so a stationary projectile is drawn at 180 degrees.
        Vector2 moveDirection = (Vector2)this.transform.position - this._lastFramePosition;
        float angle = Mathf.Atan2(moveDirection.y, moveDirection.x) * Mathf.Rad2Deg + 180;

        m_spineTransform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
    }

    /// <summary>
    /// This is just to prevent Unknown Face direction for Follow-type projectiles, and isn't used by any other projectile types.<br/>
    /// Nor should it be used.
    /// </summary>
    private void FollowProjectileFaceDirection()
    {
        // directionMove points from the target to the projectile, so x > 0 means the target lies
        // to the left. Only the horizontal side is used, which gives a two-way mirror about Y
        // instead of a full rotation.
        Vector2 directionMove = ((Vector2)transform.position - (Vector2)m_enemy.CurrentTarget.transform.position).normalized;

        // If you are going right.
        if (directionMove.x > 0.0f)
        {
            m_spineTransform.rotation = Quaternion.Euler(0, 180, 0);
        }
        else
        {
            m_spineTransform.rotation = Quaternion.Euler(0, 0, 0);
        }
    }

    /// <summary>
    /// Checks for the vacuum collision. Used in OnTriggerEnter and OnTriggerStay.
    /// </summary>
    /// <param name="Coll"></param>
    private void CheckForVacuumCollision(Collider2D Coll)
    {
        // Capture needs both a collider tagged vacuum and a VacuumPowerMultiplier above 1; at
        // exactly 1 the vacuum does not pull projectiles.
        if (Coll.gameObject.CompareTag("vacuum") && BonusState.Instance.m_Data.VacuumPowerMultiplier > 1.0f)
        {
            this._vacuum = Coll.transform;
            this._lastVacuumPosition = (Vector2)this._vacuum.position;
            this.State = ProjectileState.PS_suckedup;
        }
    }    
	/// <summary>
	/// A square test with strict bounds on both axes. For example, an offset of (1.9, -1.5) counts
	/// as at the position, while (2, 0) does not.
	/// </summary>
	private bool AtPosition(Vector2 Position)
	{
		if (Position.x > transform.position.x - ARRIVAL_ACCURACY)
		{
			if (Position.x < transform.position.x + ARRIVAL_ACCURACY)
			{
				if (Position.y > transform.position.y - ARRIVAL_ACCURACY)
				{
					if (Position.y < transform.position.y + ARRIVAL_ACCURACY)
					{
						return true;
					}
				}
			}
		}
		return false;
	}
}
