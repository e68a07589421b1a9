/*
 * Moves one player shot in a straight line and decides what happens when it hits something. On
 * scenery, an enemy, its range limit or leaving the room, it bounces, passes through, or ends with
 * impact effects. Fire sets the start and end points, the speed and a damage multiplier from bonus
 * and pickup state, then enters PS_moving. Move runs from FixedUpdate, moves the shot along and
 * calls Collided with no object once the path length exceeds the range or the shot leaves the
 * room. Collided ends the shot through SwitchOff, which sets PS_inactive and unregisters it from
 * PlayerProjectileManager. Update destroys the object about two seconds later.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class PlayerProjectile : MonoBehaviour
{
    [HeaderAttribute("Handles")]
    [SpaceAttribute (5.0f)] public GameObject _spawnEffect;
    public GameObject _impactEffect;
    [Tooltip("The secondary effect only spawns when the shot has not hit an enemy")]
    public GameObject _secondaryImpactEffect;
    public ParticleSystem MainParticle;
    public Light PointLight;
    public GameObject m_electricExtras;
    public GameObject m_fireExtras;
    public GameObject m_unicornExtras;

    /// <summary>
    /// Allows bouncy-plasma bounces off BulletCollision scenery; when false, every scenery hit ends
    /// the shot.
    /// </summary>
    public bool CanBounce = true;
    /// <summary>
    /// Damage passed to BulletCollision.Damage on a scenery hit that does not bounce.
    /// </summary>
    public int SceneryDamage = 1;

    [HeaderAttribute("Values")]
    [SpaceAttribute(5.0f)] public Color _colour;
    public float _speed;
    public float _speedMax;
    [Tooltip ("Leave this blank to use the ones from the players")]
    public float _shotMagnitude;
    public float BaseDamageMultiplier = 1.0f;
    /// <summary>
    /// When false, pickup effects neither raise DamageMultiplier nor switch the extras objects on
    /// or off.
    /// </summary>
    public bool UsePickupShotMultipliers = true;
    public float ImpactPushRadius;
    public float ImpactPushForce;
    public bool SpawnsScuff = true;
    public bool CausesDamage = true;
    public bool CausesSlow;
    public bool CanInstaKill;
    public bool AlwaysPenetrates;
    public bool DoHitEffectEvenIfEnemyIsInvincible;
    public float CameraShakeMagnitude = 2.0f;

    [HeaderAttribute("Impact Shockwave")]
    [SpaceAttribute(5.0f)] public bool FireShockwave;
    public float ShockwaveRadius;
    public float ShockwaveIntensity;
    public float ShockwaveSpeedMultiplier = 10.0f;
    public float ShockwaveWaveSize = 0.025f;

    [HeaderAttribute("Debug")]
    [SpaceAttribute(10.0f)] [SerializeField] ProjectileState _state;
    const float ARRIVAL_ACCURACY = 2.0f;
    Collider2D _collider;
    float _stateTimer;
    Vector2 _startPosition;
    Vector2 _endPosition;
    /// <summary>
    /// Path length since Fire or the last bounce, compared against _shotMagnitude in Move.
    /// </summary>
    [SerializeField] float _distanceTravelled;
    /// <summary>
    /// Countdown in seconds, set to 0.25 on each bounce. While it is above zero, Collided may force
    /// another bounce.
    /// </summary>
    [SerializeField] float _timeSinceLastBounce;
    /// <summary>
    /// Counts bounces made in quick succession. FixedUpdate resets it once the countdown runs out,
    /// and at 5 forced bounces stop.
    /// </summary>
    [SerializeField] int _lastBounceStuckCounter;
    float _startIntensity;
    int m_playerIndex;
    /// <summary>
    /// Created in Fire, so HasHitEnemyCollision throws before the first Fire.
    /// </summary>
    [SerializeField] List<EnemyShotCollision> _hitEnemies;

    public Vector2 Direction { get; private set; }
    public int PlayerIndex { get { return m_playerIndex; } }
    public float DamageMultiplier { get; private set; }

    public ProjectileState State
    {
        get { return _state; }

        set
        {
            // Setup runs first so the collider is found even when State is set before Fire.
            Setup();

            switch (value)
            {
                case ProjectileState.PS_inactive:
                    {
                        if (_collider)
                        {
                            _collider.enabled = false;
                        }

                        if (PointLight)
                        {
                            // DOTween fades the light to 0 over 0.5 seconds instead of cutting it.
                            PointLight.DOIntensity(0.0f, 0.5f);
                        }

                        if (MainParticle)
                        {
                            // StopEmitting lets particles already emitted finish rather than
                            // clearing them.
                            MainParticle.Stop(true, ParticleSystemStopBehavior.StopEmitting);
                        }
                    }
                    break;

                case ProjectileState.PS_moving:
                    {
                        if (_collider)
                        {
                            _collider.enabled = true;
                        }
                    }
                    break;

                case ProjectileState.PS_dying:
                    {
                        if (_collider)
                        {
                            _collider.enabled = false;
                        }
                    }
                    break;

                case ProjectileState.PS_despawning:
                    {
                        if (_collider)
                        {
                            _collider.enabled = false;
                        }
                    }
                    break;
            }
            // The state is stored after the side effects, and the timer restarts even when the
            // same state is set again.
            _state = value;
            _stateTimer = 0.0f;
        }
    }

    void Start()
    {

    }

    void Update()
    {
        // While the game is not playing, the state timer is frozen, so inactive shots are not
        // destroyed.
        if (!GameGlobals.Instance.IsPlaying())
            return;

        _stateTimer += Time.deltaTime;

        switch (State)
        {
            case ProjectileState.PS_moving: { } break;
            // SwitchOff moves the shot to PS_inactive, so it spends at most one frame in PS_dying.
            case ProjectileState.PS_dying: { SwitchOff(); } break;
            case ProjectileState.PS_inactive:
                {
                    // The two seconds give the light fade and the particles time to finish before
                    // the object goes.
                    if (_stateTimer > 2.0f)
                    {
                        Destroy(gameObject);
                    }
                }
                break;
            default: break;
        }
    }

    /// <summary>
    /// Move uses Time.deltaTime, which inside FixedUpdate equals the fixed time step.
    /// </summary>
    void FixedUpdate()
    {
        Move();

        if (_timeSinceLastBounce > 0)
        {
            _timeSinceLastBounce -= Time.deltaTime;

            if (_timeSinceLastBounce <= 0.0f)
            {
                // Once 0.25 seconds pass with no new bounce, forced bounces become possible again.
                _lastBounceStuckCounter = 0;
            }
        }
    }

    void OnCollisionEnter2D(Collision2D Coll)
    {
        // Physics contacts with any layer other than 17 are ignored here.
        if (Coll.gameObject.layer == 17)
        {
            Collided(Coll.gameObject, Coll, true);
        }
    }

    void OnCollisionStay2D(Collision2D Coll)
    {
        // Stay contacts call Collided again. Collided returns at once unless the shot is still
        // moving, which after a contact happens only when it bounced or passed through.
        if (Coll.gameObject.layer == 17)
        {
            Collided(Coll.gameObject, Coll, true);
        }
    }

    public void Fire(Vector2 Position, Vector2 Destination, Transform FireTransform, int PlayerIndex)
    {
        Setup();

        transform.position = Position;
        _startPosition = Position;
        m_playerIndex = PlayerIndex;

        if (_shotMagnitude < 1.0f)
        {
            _shotMagnitude = 800.0f;
        }

        // Example: start (0,0), destination (1000,0) and magnitude 800 give an end of (800,0). A
        // destination of (300,0) stays (300,0). The end point only feeds the hit direction passed
        // to BulletCollision, and the shot flies on past a nearer destination until the range runs
        // out.
        _endPosition = _startPosition + Vector2.ClampMagnitude(Destination - _startPosition, _shotMagnitude);
        Direction = (Destination - Position).normalized;

        State = ProjectileState.PS_moving;

        _hitEnemies = new List<EnemyShotCollision>();

        if (_spawnEffect)
        {
            GameObject SpawnEffect = Instantiate(_spawnEffect, transform.position, transform.rotation);
            // The spawn effect is parented to the firing transform and placed at its local origin,
            // so it follows the gun.
            SpawnEffect.transform.parent = FireTransform;
            SpawnEffect.transform.localPosition = new Vector3(0.0f, 0.0f, 0.1f);
            SpawnEffect.transform.localRotation = Quaternion.Euler(new Vector3(90.0f, 90.0f, 180.0f));
        }

        if (PointLight)
        {
            PointLight.color = _colour;
        }

        if (PlayerIndex == 1) // mentor
        {
            AudioManager.Instance.PlayMentorShot(Position);
        }
        else
        {
            AudioManager.Instance.PlayPlayerShot(Position);
        }

        _distanceTravelled = 0.0f;
        _timeSinceLastBounce = 0.0f;
        DamageMultiplier = BaseDamageMultiplier;

        if (_speedMax > 0)
        {
            // With a maximum set, each shot gets a random speed between _speed and _speedMax.
            _speed = UnityEngine.Random.Range(_speed, _speedMax);
        }

        if (m_playerIndex == 0)
        {
            // Example: 500 with a 1.2 bonus multiplier gives 600. Only player index 0 gets this
            // bonus.
            _speed *= BonusState.Instance.m_Data.GunShotSpeedMultiplier;
        }

        // Pickup multipliers stack by multiplying, and each applies only when above 1. Example:
        // base 1, electric 2 and fire 1.5 give 3. Beetle juice needs no extras object.
        if (UsePickupShotMultipliers)
        {
            if (m_electricExtras != null)
            {
                if (PlayerProjectileManager.Instance.ElectricMultiplier > 1.0f)
                {
                    DamageMultiplier *= PlayerProjectileManager.Instance.ElectricMultiplier;
                    m_electricExtras.SetActive(true);
                }
                else
                {
                    m_electricExtras.SetActive(false);
                }
            }

            if (m_fireExtras != null)
            {
                if (PlayerProjectileManager.Instance.FireMultiplier > 1.0f)
                {
                    DamageMultiplier *= PlayerProjectileManager.Instance.FireMultiplier;
                    m_fireExtras.SetActive(true);
                }
                else
                {
                    m_fireExtras.SetActive(false);
                }
            }

            if (m_unicornExtras != null)
            {
                if (PlayerProjectileManager.Instance.UnicornMultiplier > 1.0f)
                {
                    DamageMultiplier *= PlayerProjectileManager.Instance.UnicornMultiplier;
                    m_unicornExtras.SetActive(true);
                }
                else
                {
                    m_unicornExtras.SetActive(false);
                }
            }

            if (PlayerProjectileManager.Instance.BeetleJuiceMultiplier > 1.0f)
            {
                DamageMultiplier *= PlayerProjectileManager.Instance.BeetleJuiceMultiplier;
            }
        }
    }

    public void Collided(GameObject Collider, Collision2D Coll = null, bool SpawnSecondaryCollisionEffect = true)
    {
        if (State != ProjectileState.PS_moving)
        {
            return;
        }

        // Starts true so scenery hits and range expiry, where no enemy is involved, still spawn
        // the impact effect.
        bool didDamageEnemy = true;

        if (Collider)
        {
            BulletCollision collider = Collider.GetComponent<BulletCollision>();

            if (collider)
            {
                if (CanBounce && BonusState.Instance.m_Data.GunBouncyPlasma > 0.0f)
                {
                    // A bounce happens on a luck-adjusted roll, or is forced within 0.25 seconds
                    // of the last bounce while fewer than 5 have been made. Example: chance 0.3,
                    // luck 0 and a roll of 0.2 means 0.3 > 0.2, so it bounces.
                    if (BonusState.Instance.m_Data.GunBouncyPlasma > Random.value - PlayerControls.Instance.LuckModifier * 0.5f
                        || (_timeSinceLastBounce > 0.0f && _lastBounceStuckCounter < 5))
                    {
                        Vector2 newDirection = Direction;
                        if (Coll != null)
                        {
                            if (Coll.contacts.Length > 0)
                            {
                                // Each direction component whose normal component exceeds 0.1 is
                                // flipped and scaled by that component. Example: direction
                                // (0.6,-0.8) and normal (0,1) give (0.6,0.8). A normal of
                                // (0.7,0.7) gives (-0.42,0.56) before normalising. With no
                                // contacts, the direction is kept.
                                if (Mathf.Abs(Coll.contacts[0].normal.x) > 0.1f)
                                {
                                    newDirection.x *= -Mathf.Abs(Coll.contacts[0].normal.x);
                                }

                                if (Mathf.Abs(Coll.contacts[0].normal.y) > 0.1f)
                                {
                                    newDirection.y *= -Mathf.Abs(Coll.contacts[0].normal.y);
                                }
                            }
                        }

                        Direction = newDirection;
                        Direction = Direction.normalized;
                        _timeSinceLastBounce = 0.25f;
                        _lastBounceStuckCounter++;
                        // Resetting the path length gives a bounced shot its full range again.
                        _distanceTravelled = 0.0f;
                        AudioManager.Instance.PlayPlayerShotBounce(transform.position);
                        // Damage 0 reports the contact to the scenery without hurting it.
                        collider.Damage(0, transform.position, (_endPosition - _startPosition).normalized, false, false, m_playerIndex);
                        // Returning here keeps the shot in PS_moving.
                        return;
                    }
                }

                collider.Damage(SceneryDamage, transform.position, (_endPosition - _startPosition).normalized, false, SpawnsScuff, m_playerIndex);
            }
            else
            {
                EnemyShotCollision enemyShotCollision = Collider.GetComponent<EnemyShotCollision>();
                if (enemyShotCollision)
                {
                    // The enemy is recorded before the pass-through roll, so a shot that passes
                    // through still remembers every enemy it touched.
                    _hitEnemies.Add(enemyShotCollision);
                    if (!enemyShotCollision.Enemy.CanTakeDamage())
                    {
                        didDamageEnemy = false;
                    }
                }

                // Any object that is neither scenery nor enemy also gets this pass-through roll; a
                // success leaves the shot moving.
                if (BonusState.Instance.m_Data.GunPenetrationAmount > 0.0f && BonusState.Instance.m_Data.GunPenetrationAmount > Random.value - PlayerControls.Instance.LuckModifier * 0.5f)
                {
                    return;
                }
            }
        }

        // Collided is also reached with no object from Move and Despawn, so a shot with this flag
        // is not switched off here in those cases either.
        if (AlwaysPenetrates)
        {
            return;
        }

        if (_impactEffect)
        {
            // The secondary effect depends only on the parameter, and only when an impact effect
            // prefab is set.
            if (DoHitEffectEvenIfEnemyIsInvincible || didDamageEnemy)
            {
                GameObject CollisionEffect = Instantiate(_impactEffect, transform.position, transform.rotation);
                CollisionEffect.transform.parent = transform.parent;
            }

            if (SpawnSecondaryCollisionEffect && _secondaryImpactEffect != null)
            {
                GameObject SecondaryEffect = Instantiate(_secondaryImpactEffect, transform.position, transform.rotation);
                SecondaryEffect.transform.parent = transform.parent;
            }
        }

        if (FireShockwave)
        {
            ShockwaveManager.Instance.CreateShockwave(transform.position, ShockwaveRadius, ShockwaveIntensity, ShockwaveSpeedMultiplier, ShockwaveWaveSize);
        }

        // SwitchOff marks the shot inactive before telling the manager. When the manager calls
        // Despawn back, the shot is already inactive, so Collided is not entered again.
        SwitchOff();

        // Range expiry and despawning pass no object, so they never shake the camera.
        if (Collider && CameraShakeMagnitude > 0)
        {
            CameraShake.Instance.TriggerShake(CameraShakeMagnitude, m_playerIndex);
        }

        // Pushes debris on layer 10 inside the radius away from the impact point. Example: debris
        // 10 units to the right with a force of 50 gets (50,0).
        Collider2D[] cols = Physics2D.OverlapCircleAll(transform.position, ImpactPushRadius);

        for (int i = 0; i < cols.Length; i++)
        {
            if (cols[i].gameObject.layer == 10)
            {
                DebrisBounce debrisBounce = cols[i].GetComponent<DebrisBounce>();
                if (debrisBounce)
                {
                    debrisBounce.ForcePush((debrisBounce.transform.position - transform.position).normalized * ImpactPushForce);
                }                
            }
        }

        if (SpawnsScuff)
        {
            ScuffSpawner.Instance.Spawn(transform.position);
        }
    }

    public void Despawn ()
    {
        // A shot still moving gets the full impact handling before it is made inactive.
        if (State != ProjectileState.PS_inactive)
        {
            Collided(null, null, true);
        }

        State = ProjectileState.PS_inactive;
    }

    public bool HasHitEnemyCollision (EnemyShotCollision enemyShotCollision)
    {
        return _hitEnemies.Contains(enemyShotCollision);
    }

    void Setup ()
    {
        if (!_collider)
        {
            _collider = GetComponent<Collider2D>();
        }
    }

    void Move ()
    {
        if (!GameGlobals.Instance.IsPlaying())
            return;

        if (State != ProjectileState.PS_moving)
        {
            return;
        }

        Vector2 lastFramePos = transform.position;

        transform.Translate(Direction * _speed * Time.deltaTime);

        Vector2 thisFramePos = transform.position;

        // This adds the length of each step, so the check below measures the distance along the
        // path. Example: ten steps of 10 add 100.
        _distanceTravelled += (thisFramePos - lastFramePos).magnitude;

        if (_distanceTravelled > _shotMagnitude)
        {
            Collided(null, null, true);
        }

        // The margin of 64 is passed to IsInsideRoom, letting the shot end a little outside the
        // room bounds rather than exactly on them.
        if (!GameGlobals.Instance.Building.CurrentFloor.CurrentRoom.IsInsideRoom (transform.position, 64.0f))
        {
            Collided(null, null, true);
        }
    }

    bool AtPosition(Vector2 Position)
    {
        // A box test of ±2 units on each axis with strict bounds. Example: at (10,10), the point
        // (11.5,8.5) counts as arrived, but (12,10) does not.
        if (Position.x > transform.position.x - ARRIVAL_ACCURACY && Position.x < transform.position.x + ARRIVAL_ACCURACY)
        {
            if (Position.y > transform.position.y - ARRIVAL_ACCURACY && Position.y < transform.position.y + ARRIVAL_ACCURACY)
            {
                return true;
            }
        }
        return false;
    }

    void SwitchOff()
    {
        // The check makes repeat calls do nothing, so the manager is told only once per shot.
        if (State != ProjectileState.PS_inactive)
        {
            State = ProjectileState.PS_inactive;
            PlayerProjectileManager.Instance.RemoveProjectile(this);
        }
    }

    public enum ProjectileState { PS_inactive, PS_moving, PS_dying, PS_despawning }
}
