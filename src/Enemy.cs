/*
 * Drives one enemy through a state machine, from waiting to spawn through idle, dazed, angry,
 * being sucked and fleeing, to death or despawn, and applies the health, movement, slow, poison
 * and reward rules shared by every enemy type. Initialise must follow SetUp; it fixes
 * difficulty-scaled health, speed and rewards and puts the enemy into prespawn. Each Update
 * advances timers, runs the current state's logic, then health, suck immunity and ranged attacks.
 * FixedUpdate moves the body through a nav mesh agent or by stepping toward MoveTargetPosition,
 * and LateUpdate keeps it inside the room. Assigning State runs the old state's leave actions,
 * then the new state's enter actions, then resets the state timer.
 */
using System;
using UnityEngine;
using DG.Tweening;

// All of the bits of an enemy that will apply to all enemies - DON'T CLUTTER THIS WITH THINGS LIKE SHIELD CHARGING AND BARGING
public class Enemy : MonoBehaviour
{
    // Enums, Constants & Structs
	public enum EnemyState
	{
		ES_none = 0,

		ES_prespawn = 1,	// Not in game, waiting to Spawn
		ES_spawnwarn = 2,	// Very short warning of spawn, get player if they can
		ES_spawning = 3,	// Actually spawning - player can't shoot these in this state
		ES_idle = 4,		// Spawned, aggroed, and working as normal
		ES_knockback = 5,
		ES_dazed = 6,		// No health left, stunned briefly
		ES_getangry = 7,	// 'New' health taken, suck still can't attack
		ES_beingsucked = 8,	// Player has them, there's a line to the ghost
		ES_fleeing = 9,		// Run Away!
		ES_fadingout = 10,
		ES_fadingin = 11,
		ES_dying = 12,
		ES_dead = 13,
		ES_despawn = 14,	// Fade out, not killed by player
	}

	/// <summary>
	/// Health at or below this counts as spent: Fighting turns false, and while being sucked the
	/// enemy is pulled straight into the vacuum instead of struggling.
	/// </summary>
	public const float HEALTH_CUTOFF_TO_KILL = 0.01f;
	/// <summary>
	/// Half-width in world units of the arrival box that AtPosition uses horizontally; the vertical
	/// half-height there is 16.
	/// </summary>
	public const float ARRIVAL_ACCURACY = 32f;

	/// <summary>
	/// Seconds the Suckable stays immune after the enemy leaves the being-sucked state, so the
	/// stream cannot grab it again at once.
	/// </summary>
	public const float SUCK_IMMUNE_TIME = 0.5f;

	/// <summary>
	/// Growth per second of the stream damage multiplier while being sucked; from its starting
	/// value of 1 it reaches 1.5 after one second and 2 after two.
	/// </summary>
	public const float STREAM_BONUS_RATE = 0.5f;
	/// <summary>
	/// Checked before each increase, so growth stops once the multiplier is at or above 2;
	/// SuckedHeavy plays whenever it is above 1.5.
	/// </summary>
	public const float STREAM_BONUS_MAX = 2f;

	/// <summary>
	/// Seconds after which fleeing returns to idle, whatever fleeTime says.
	/// </summary>
	public const float HARD_FLEE_MAX_TIMER = 4f;
	
	// Component dependencies 
	[Space (5f)]
	[Header("Handles")]
	public Transform midPosition;
	public Transform starsPosition;
	[Tooltip("If this is set then it wil be assumed to be the 'standard' collision and the only one the main enemy script will turn on & off")]
	public EnemyShotCollision mainShotCollision;
    public bool _isABoss;
    public bool _isAMedic;
    [Space(5f)]
	[Header("Health")]
	public ScalingValue startHealth;
	/// <summary>
	/// Seconds with no regen after stream, smart bomb or percentage damage; each such hit restarts
	/// the wait.
	/// </summary>
	public float healthRegenPause;
	[Header("Dazed")]
	public ScalingValue _minDazedTime;
	public ScalingValue _maxDazedTime;
	public bool DieOnContactWithPlayer;
	public bool m_immuneToSweetRevengePerk;

    public float height;
	[Tooltip("How much istance should this enemy keep from the top edge of a room, so that it's always shootable?")]
	public float heightFromTopEdge;
	public float _suckLineWidth;
	
	[Space(5f)]
	[Header("Speed")]
	public ScalingValue basicSpeed;
	public float fleeTime;

	[Space (5f)]
	public float playerTooCloseRadius;
	[Space(5f)]
	[Header("Colours")]
	public Color _mainColour;
	public Color _darkColour;
	
	[Space(5f)]
	[Header("Audio")]
	public EnemyAudioSets _audioSet;

	[Space(5f)]
	[Header("Rewards")]
	public ScalingValue cashReward;
	public ScalingValue xpReward;

	[Space(5f)]
	[Header("General")]
	public bool _careAboutTargetAngle = true;
	[Header("Standard Regen")]
	[Range( 0f, 1f )]
	public float percentageOfHealthToRegen = 0.5f;
	/// <summary>
	/// Health gained per second of regen.
	/// </summary>
	public float healthRegenRate = 1f;
	[Tooltip("How much health (as %age of starting health) to get when angry")]
	public float _angryHealthMultiplier = 2f;
	[Tooltip("dazed time multiplier to get when angry")]
	public float _angryDazedMultiplier = 0.5f;
	[Tooltip("scale for dazed stars")]
	public float _starScale = 1f;
	/// <summary>
	/// Seconds the angry charge-up lasts; health refills linearly over this time.
	/// </summary>
	public float m_angryChargeUpTime = 3f;
	[Tooltip( "If the enemy is below this level is won't get angry" )]
	public float m_minimumAngryLevel = 1f;
	public bool allowDazedFlashingEffect = true;

	[Space( 5f )]
	[Header("Combat")]
	[Tooltip( "Does this enemy target players that attack it" )]
	public bool _iGetAggro = true;

	public bool _iCanGetDazed = true;
	/// <summary>
	/// Seconds the enemy stays in knockback after a hit before returning to idle; 0 turns hit
	/// pauses off in CheckForDamagePause.
	/// </summary>
	public float _knockbackPauseTime = 0.5f;

	[Tooltip("Can the enemy be instantly killed by explosions etc?")]
	public bool m_canBeInstaKilled = true;
	
	[Space(5f)]
	[Header("Size")]
    public float _scale = 1f;
    public float mass = 1f;
	
	/// <summary>
	/// Multiplies Speed in Move once Angry is set.
	/// </summary>
	public float _angrySpeedMultiplier = 2f;
	public float fleeSpeed = 1f;
	/// <summary>
	/// Step size Move uses while being sucked, with no slowdown near the target.
	/// </summary>
	public float suckedSpeed = 15f;

	[Range( 0f, 0.25f )]
	public float _moveDecelerationFactor = 0.05f;
	
	[Space(5f)]
	public float fleeDistance = 50f;	// When fleeing try to go at least this far from the player
	
	[Space( 5f )]
	public float pullDirectionSwitchUpTime = 5f;
	public float pullDirectionSpeed = 60f;
	[Tooltip( "when the ghost dies and gives the vacuum energy back - this multiplier works on the default reward amount. Base it roughly on the size of the enemy" )]
	public float deadEnergyBoostMultiplier = 1f;
	
	// Script dependencies of member components
	private Suckable 					mySuckable;
	private SpriteRenderer				myShadow;
	private Collider2D					myCollider;
	private RangedAttack[]				myRangedAttack;
	private HealthBar					m_healthBar;
	
	// Pattern
	private IdleBehaviour				myIdleBehaviour;
	
	// Self dependencies
	private EnemyShotCollision[]		_shotCollision;
	private ExplodeOnDazed				m_explodeOnDazed;
	private GameObject					m_angryParticles;
	private DazedStars					m_dazedStars;

	private NavMeshAgent2D				m_navMeshAgent;
	
	// Pool markers
	public EnemySpawn SpawnPoint
	{
		get;
		private set;
	}

	public EnemyAnimationController AnimationController
	{
		get;
		private set;
	}

	public RangedAttack		RangedAttack	
	{
		get;
		private set;
	}	
	public HealthBar		HealthBar		{ get { return m_healthBar; } }
	
	public int	Difficulty		{ get { return difficulty; } private set { difficulty = value; } }
	public bool	Angry			{ get { return m_angry; } private set { m_angry = value; } }
	/// <summary>
	/// Derived from the slow timer, which UpdateSlowed counts down and SetSlowed sets.
	/// </summary>
	public bool	Slowed			{ get { return m_slowTimer > 0f; } }
	
	public int  AggroPlayerIndex{ get { return m_aggroPlayer; } }

	public bool	SwarmMember		{ get; private set; }
	public bool LargeEnemy		{ get; private set; }
	public bool GiveReward		{ get; private set; }
	
	public EnemyTypeData TypeData { get; private set; }
	
	public int	Index {get; private set; }
	
	public Light PointLight { get; private set; }

	// Health
	public float StartHealth { get; private set; }
	public float Health { get; private set; }
	
	// Moving Around
	public float Speed {get; set; }
	public float MovementSpeed {get; set; }
	
	// Fighting
	public bool AimAssistable {get; set; }
	public bool CanHitPause {get; set; }
	public bool CanKnockBack { get; set; }
	public bool CanBeInterruptedBySuck {get; set;}
	
	public bool Fighting
	{
		get
		{
			if(Health <= HEALTH_CUTOFF_TO_KILL)
			{
				return false; 
			}
			return true;
		}
	}
	
	/// <summary>
	/// Only the idle state lets ranged attacks count as damaging.
	/// </summary>
	public bool CanDamagePlayer	// Used for ranged attacks
	{
		get
		{
			if(State == EnemyState.ES_idle)
			{ 
				return true; 
			}
			return false;
		}
	}
	
	public Color Colour
	{
		get { return _mainColour; }
	}

	/// <summary>
	/// Resolves the target lazily on first read or after it is cleared; if _iGetAggro is off and
	/// nothing was assigned, the result is null.
	/// </summary>
	public GameObject CurrentTarget
	{
		get
		{
			if( m_currentTarget == null )
			{
				FindCurrentTarget();
			}

			return m_currentTarget;
		}
	}

	public float TopOfHeadOffset
	{
		get { return height; }
	}

	/// <summary>
	/// Head-height point with a random horizontal jitter of up to 16 units either side, used to
	/// place the floating score on death.
	/// </summary>
	public Vector2 ScoreOriginPoint
	{
		get
		{
			return new Vector2( transform.position.x + UnityEngine.Random.Range( -16f, 16f ),
								transform.position.y + height );
		}
	}

	// G E T   A I M   H E R E   P O I N T
	public Transform AimHerePoint
	{
		// Preference order: first active shot-collision object, then midPosition, then the enemy's
		// own transform.
		get
		{
            Transform shotColTran = GetShotCollisionTransform();
            if( shotColTran )
            {
                return shotColTran;
            }

            if ( midPosition )
            {
                return midPosition;
            }

            return transform;
        }
	}
	
	private Vector2 moveTargetPosition;		
	public Vector2 MoveTargetPosition
	{
		get{ return moveTargetPosition; }
		 // Every assigned target is clamped into the current room, keeping heightFromTopEdge clear
		 // of the top edge.
		 set{ moveTargetPosition = GameGlobals.Instance.Building.CurrentFloor.CurrentRoom.ClampToRoom( value, 0f, 0f, 0f, heightFromTopEdge ); }
	}

	public bool IsRangedAttackBlockingMovement
	{
		get
		{
			// Counts only in idle: an enabled attack flagged BlockMovement stops both Move and the
			// nav mesh agent.
			for( int attack = 0; attack < myRangedAttack.Length; attack++ )
			{
				if( myRangedAttack[ attack ] && myRangedAttack[ attack ].enabled && State == EnemyState.ES_idle && myRangedAttack[ attack ].BlockMovement )
				{
					return true;
				}
			}

			return false;
		}
	}
	
	// S T A T E
	public EnemyState State
	{
		get
		{
			return myState;
		}
		
		// Runs in three steps: leave actions keyed on myState, enter actions keyed on value, then
		// the new state is stored with stateTimer and animationFinished reset. Assigning the same
		// state again runs both blocks, which fleeing uses to pick a fresh flee point. Enter
		// actions that assign State themselves, such as dying calling SetDead, run the nested
		// transition before the outer one finishes.
		set
		{
            	// Leaving State
            switch( myState )
			{
			    // Leaving the warning turns the colliders on and removes the swirl effect.
			    case EnemyState.ES_spawnwarn:
			    {
				    SwitchColliders( true );
				    Destroy( _spawnSwirl );
				    break;
			    }
			    // Leaving daze clears the fade, the stars and the dazed bar, and restores the tint
			    // that the exploding variant faded to red.
			    case EnemyState.ES_dazed:
			    {
                    if ( AnimationController )
                    {
                        AnimationController.KillDazeFade();
                    }

                    if( m_dazedStars )
                    {
                    	m_dazedStars.SetVisible( false );
                    }

					if( m_healthBar )
					{
						m_healthBar.SetDazed( false );
					}

					if( m_explodeOnDazed != null )
					{
						AnimationController.SetColour( Color.white );
                    }
				    break;
			    }
			    // Charge-up ends: health is filled to the raised StartHealth. Angry is set, the
			    // stats and particles record it and the charge effect is removed only on the first
			    // anger; later angers skip that block.
			    case EnemyState.ES_getangry:
			    {
				    Health = StartHealth;
				    if( m_healthBar )
				    {
					    m_healthBar.NewHealth( Health );
				    }

				    AudioManager.Instance.PlayGhostAttack( this );

				    if( !Angry )
				    {
					    Angry = true;
					    StatManager.Instance.RegisterAngryEnemy();
					    GameObject angryPart = Instantiate( EnemyManager.Instance._angryActivatedPrefab, midPosition.position, transform.rotation );
					    angryPart.transform.parent = transform;
					    angryPart.transform.localRotation = Quaternion.Euler( 0f, 0f, 0f );
					    angryPart.transform.localScale = new Vector2( _scale, _scale );
					    m_angryParticles.SetActive( true );

					    if( _angryCharge )
					    {
						    Destroy( _angryCharge );
					    }
				    }
				    // Damage and knockback resume, undoing what the getangry enter action set for
				    // the charge-up.
				    Invincible( false );
				    CanKnockBack = true;
				    break;
			    }
			    case EnemyState.ES_fleeing:
			    {
                    // Stop running
                    if( AnimationController )
                    {
                        AnimationController.Flee( false );
                    }
                    break;
			    }
			    case EnemyState.ES_idle:
			    {
			    	myIdleBehaviour.IdleEnds();
					CanKnockBack = true;
				    break;
			    }
			    // Leaving the stream starts SUCK_IMMUNE_TIME of immunity, which UpdateSuckImmunity
			    // later lifts.
			    case EnemyState.ES_beingsucked:
				{
				    SuckImmunity( true );
                    if( AnimationController )
                    {
                        AnimationController.SuckedRelease();
                    }
				    break;
			    }
            }
			
			// Switch State
            switch( value )
            {
                // Hidden, untouchable and invincible while waiting; the enemy is also moved to the
                // closest nav mesh point within 60 units, or left in place with a warning.
                case EnemyState.ES_prespawn:
                {
                    AnimationController.Visible(false);

                    myShadow.color = AWUtils.SetAlpha( myShadow.color, 0f );

                    SwitchColliders(false);
                    PointLight.enabled = false;
                    Invincible(true);
                    MedicInvincibility(false);
                    Vector2 validPosition;
                    if( NavMeshUtils2D.ClosestPositionOnNavMesh( transform.position, 60f, out validPosition ) )
                    {
                        transform.position = validPosition;
                    }
                    else
                    {
                        Debug.LogWarning( "Couldn't put me closer on the navmesh " );
                    }

                    break;
                }
                case EnemyState.ES_spawnwarn:
                {
	                // The swirl is parented to the enemy, sized by _scale and tinted in the main
	                // colour, with alpha rising to full halfway through each particle's life and
	                // back to zero; leaving this state destroys it.
	                _spawnSwirl = Instantiate( EnemyManager.Instance._spawnSwirlPrefab, transform.position, transform.rotation );
	                _spawnSwirl.transform.parent = transform;
	                _spawnSwirl.transform.localRotation = Quaternion.Euler( 75f, 0f, 0f );
	                _spawnSwirl.transform.localScale = new Vector2( _scale, _scale );
					
	                ParticleSystem.MainModule mainModule = _spawnSwirl.GetComponent<ParticleSystem>().main;
	                // Only the constant start size is read and scaled; for example 2 with _scale
	                // 1.5 gives 3.
	                ParticleSystem.MinMaxCurve newStartSize = new ParticleSystem.MinMaxCurve( mainModule.startSize.constant * _scale );
	                mainModule.startSize = newStartSize;
	                
	                ParticleSystem.ColorOverLifetimeModule col = _spawnSwirl.GetComponent<ParticleSystem>().colorOverLifetime;
	                Gradient grad = new Gradient();
	                grad.SetKeys( new GradientColorKey[] { new GradientColorKey( _mainColour, 0f ), new GradientColorKey( _mainColour, 1.0f ) }, new GradientAlphaKey[] { new GradientAlphaKey( 0.0f, 0.0f ), new GradientAlphaKey( 1.0f, 0.5f ), new GradientAlphaKey( 0.0f, 1.0f ) } );
	                col.color = new ParticleSystem.MinMaxGradient(grad);

	                AudioManager.Instance.PlaySFX( transform, "EnemySpawnCircle" );

                    break;
                }
                case EnemyState.ES_spawning:
                {
                    // Visible and hittable again; invincibility lasts until the spawning update
                    // sees the animation finish.
                    AnimationController.Spawn();
                    ShowShadow(true);
                    SwitchColliders(true);
                    PointLight.enabled = true;
                    
                    if( !_isABoss )
                    {
                    	AudioManager.Instance.PlayGhostSpawn( this );
                    }

                    ShockwaveManager.Instance.CreateShockwave( transform.position, EnemyManager.Instance._spawnShockwaveRadius * _scale, EnemyManager.Instance._spawnShockwaveIntensity * _scale, EnemyManager.Instance._spawnShockwaveSpeed, 0.025f );
					
                    break;
                }
                case EnemyState.ES_idle:
                {
                	// Targeting the current position makes the enemy stand still until the idle
                	// behaviour picks a new target.
                	MoveTargetPosition = transform.position;
                    Speed = MovementSpeed;
                    AimAssistable = true;
                    CanHitPause = true;
                    CanKnockBack = true;
                    CanBeInterruptedBySuck = true;
                    myIdleBehaviour.IdleStarts();

                    if( !_isABoss )
                    {	
                    	AudioManager.Instance.PlayGhostIdle( this );
                    }

                    // Key enemies show their health bar as soon as they go idle.
                    if( m_keyEnemy && m_healthBar )
                    {
	                    m_healthBar.TurnOn();
                    }

                    break;
                }
                case EnemyState.ES_dazed:
                {
                	TutorialOverlay.Instance.MarkTutorialAsNotNeeded( TutorialOverlay.Tutorial.TU_shoot );

                    // The hit effect appears only if a hit since the last daze set
                    // m_showDazeHitEffect, and it is placed at the last recorded shot collision
                    // point when there is one.
                    if ( m_showDazeHitEffect )
                    {	
                    	GameObject dazedPart = Instantiate( EnemyManager.Instance._dazedTransitionPrefab, GetLastCollisionPosition(), transform.rotation );
                    	dazedPart.transform.parent = transform;
                    	dazedPart.transform.localRotation = Quaternion.Euler( 0f, 0f, 0f );
                    	dazedPart.transform.localScale = new Vector2( _scale, _scale );

                    	m_showDazeHitEffect = false;
                    }

                    // Example: scaled bounds 2 and 4 give a daze of 2 to 4 seconds; when Angry
                    // with the default multiplier 0.5, a draw of 3 becomes 1.5.
                    _dazeTimer = UnityEngine.Random.Range( _minDazedTime.ScaledValue( Difficulty ), _maxDazedTime.ScaledValue( Difficulty ) );
                    if( Angry )
                    {	
                    	_dazeTimer *= _angryDazedMultiplier;
                    }
                    
                    MoveTargetPosition = transform.position;
                    Speed = 0f;

                    if( AnimationController )
                    {
                        AnimationController.Dazed();

                        // Enemies that explode on daze fade to red over the whole daze time
                        // instead of flashing; the dazed update makes them explode when that time
                        // ends.
                        if( m_explodeOnDazed == null )
                        {
                            if( allowDazedFlashingEffect )
                            {
                                AnimationController.DazeFadeOut();
                            }
                        }
                        else
                        {
                            AnimationController.FadeColour( Color.red, _dazeTimer, 0f );
                        }
                    }
                    
                    // Stars are fetched once per enemy and reused on later dazes; leaving daze
                    // only hides them.
                    if( m_dazedStars == null )
                    {	
						m_dazedStars = DazedStarsManager.Instance.Spawn( this );
                    }

                    m_dazedStars.SetVisible( true );
                    
                    AudioManager.Instance.PlayGhostDazed( this );
                    
					if( m_healthBar )
					{
						m_healthBar.TurnOff();
					}

					break;
                }
                    
                case EnemyState.ES_getangry:
                {
                    // On the first anger only, a charge effect and sound start and StartHealth is
                    // raised by _angryHealthMultiplier. The enemy is invincible and cannot be
                    // knocked back until the charge-up ends.
                    AnimationController.GetAngry();

                    if( !Angry )
                    {	
                    	_angryCharge = Instantiate( EnemyManager.Instance._angryChargePrefab, midPosition.position, transform.rotation );
                    	_angryCharge.transform.parent = transform;
                    	_angryCharge.transform.localRotation = Quaternion.Euler( 0f, 0f, 0f );
                    	_angryCharge.transform.localScale = new Vector2( _scale, _scale );
                    	
                    	AudioManager.Instance.PlayGhostGettingAngry( this );
                    }

                    Invincible(true);
                    CanKnockBack = false;

                    if( !Angry )
                    {
	                    StartHealth = Mathf.Max( StartHealth, StartHealth * _angryHealthMultiplier );
                    }

                    // Health per second of charge-up: StartHealth 10 raised to 20 with a 3 second
                    // charge gives about 6.67, so health reads 10 at 1.5 seconds.
                    _angryChargeUpHealthChunk = StartHealth / m_angryChargeUpTime;

                    break;
                }
                case EnemyState.ES_beingsucked:
                {
                	// Picks a random struggle direction and records the angle a quarter turn from
                	// the vacuum's aim as the zero point of the sweep.
                	if( UnityEngine.Random.Range( 0f, 1f ) > 0.5f )
                	{	
                		pullDirection = true;
                	}
                	else
                	{
                		pullDirection = false;
                	}

                	pullDirectionTimer = 0f;
                	initialAngle = PlayerControls.Instance.Vacuum.TargetAngle + 90f;

                	// Fraction of the way from the player to the vacuum's reach at which the enemy
                	// is held; with a reach of 100 and 0.8 it sits 80 units from the player.
                	suckMagnitude = UnityEngine.Random.Range( 0.7f, 0.85f );

                    if (AnimationController)
                    {
                        AnimationController.Sucked();
                        AnimationController.KillDazeFade();
                        AnimationController.Flee( false );
                    }

					// The stream damage bonus and the chunk counter restart for each new suck.
					streamDamageMultiplier = 1f;
					chunkSpawnCounter = 0f;
					
					AudioManager.Instance.PlayGhostBeingSucked( this );

                    break;
                }
                case EnemyState.ES_fleeing:
                {
                	// Health is floored at 1, so a fleeing enemy is not left spent.
                	Health = Mathf.Max( 1f, Health );
                	
		            // Up to 20 retries: each one shrinks fleeDistance by 2 percent and asks the
		            // room for a new point, for as long as the helper still rejects the candidate
		            // against the threat's position and the enemy's own.
		            int RunAwayFactor = 20;
		            Vector2 fleePos = GameGlobals.Instance.Building.CurrentFloor.CurrentRoom.GetRoomPositionAwayFrom( transform.position, fleeDistance, true );

		            // Without a target, the player object is the threat.
		            GameObject fleeFromThis = CurrentTarget;
		            if( CurrentTarget == null )
		            {
			            fleeFromThis = PlayerControls.Instance.gameObject;
		            }
		            while( AWUtils.IsACloserToBThanItIsToC( fleePos, fleeFromThis.transform.position, transform.position ) && RunAwayFactor > 0 )
		            {
		            	// The shrink is written back to the field, so later flees start from the
		            	// reduced distance; 20 passes take 50 down to about 33.4.
		            	fleeDistance *= 0.98f;
			            RunAwayFactor--;
			            fleePos = GameGlobals.Instance.Building.CurrentFloor.CurrentRoom.GetRoomPositionAwayFrom( transform.position, fleeDistance, true );
		            }

		            MoveTargetPosition = fleePos;

                    Speed = fleeSpeed;
                    if( this.AnimationController )
                    {
                        AnimationController.Flee( true );
                    }

					// flee start
					break;
                }

                case EnemyState.ES_dying:
				{
					// If the vacuum caught the enemy, its local position tweens to zero over 0.267
					// seconds before SetDead runs. Otherwise SetDead runs at once, nested inside
					// this assignment, so the dead-state actions run before SuckedFinal below.
					SwitchColliders( false );
					ShowShadow( false );
					if( _attachedToVacuum )
					{
						TutorialOverlay.Instance.MarkTutorialAsNotNeeded( TutorialOverlay.Tutorial.TU_suck );
						transform.DOLocalMove( Vector2.zero, 0.267f ).OnComplete( SetDead );
					}
					else
					{
						SetDead();
					}

					if( AnimationController )
					{
						AnimationController.SuckedFinal();
					}

					break;
				}

				case EnemyState.ES_dead:
				{
					PointLight.enabled = false;

					// Pop strength is half the start health clamped to 5..50: 20 gives 10, and 200
					// gives 50.
					CameraShake.Instance.TriggerPop( Mathf.Clamp( StartHealth * 0.5f, 5f, 50f ) );

					ShockwaveManager.Instance.CreateShockwave( transform.position, EnemyManager.Instance._deathShockwaveRadius * _scale, EnemyManager.Instance._deathShockwaveIntensity * _scale, EnemyManager.Instance._deathShockwaveSpeed, 0.025f );
					
					AudioManager.Instance.PlayGhostSuckedUp( this );

					// A key kill advances the key-enemy chain; any other kill resets it.
					if( m_keyEnemy )
					{
						EnemyManager.Instance.KeyEnemyKilled();
					}
					else
					{
						EnemyManager.Instance.ResetKeyEnemyChain();
					}

					if( GiveReward )
					{
						// Cash is truncated after the converter multiplier; XP below is scaled by
						// 2 minus that multiplier, so a multiplier of 1.25 gives 125 percent cash
						// and 75 percent XP.
						int		cash	= (int) (m_calculatedCashReward * BonusState.Instance.m_Data.CashConverterMultiplier);
						GameGlobals.Instance.Captures.OnCapture( TypeData.type, cash );
						GameGlobals.Instance.AddScoreWithFloat( ScoreOriginPoint, cash, EnemyManager.Instance.GetEnemyCurrentName( TypeData ), _mainColour );

						StatManager.Instance.RegisterEnemyKilled( TypeData.GetTextID(), _killedByExplosion, GameGlobals.Instance.SharedState.GameSetup.jobParams.Environment );

						// Full XP needs a vacuum capture: key enemies add 1.5x, angry ones the
						// angry bonus, then every player XP multiplier applies; captures also
						// count toward the combo.
						if( _attachedToVacuum )
						{
							float keyEnemyXPMultiplier = 1f;
							if( m_keyEnemy )
							{
								keyEnemyXPMultiplier = 1.5f;
							}

							float angryXPMultiplier = 1f;
							if( Angry )
							{
								angryXPMultiplier = BonusState.Instance.m_Data.AngryGhostXPMultiplier;
							}

							GameGlobals.Instance.AddXP( ( int ) (m_calculatedXpReward * keyEnemyXPMultiplier * angryXPMultiplier * PlayerControls.Instance.PhonebookXPMultiplier * PlayerControls.Instance.HeadstoneXPMultiplier * PlayerControls.Instance.ComboBonusMultiplier * PlayerControls.Instance.LightSwitchXPMultiplier * PlayerControls.Instance.MagnifyingGlassXPMultiplier * PlayerControls.Instance.TeddybearXPMultiplier * (2f - BonusState.Instance.m_Data.CashConverterMultiplier )), _mainColour );

							PlayerControls.Instance.RegisterComboKill();
						}
						else if( BonusState.Instance.m_Data.AlwaysXPMultiplier > 0f )
						{
							GameGlobals.Instance.AddXP( ( int ) (m_calculatedXpReward * BonusState.Instance.m_Data.AlwaysXPMultiplier * (2f - BonusState.Instance.m_Data.CashConverterMultiplier )), _mainColour );
						}
					}

					mySuckable.StopBeingSucked( true );

					// Vacuum stuff
					PlayerControls.Instance.BoostVacuumEnergyFromKill( deadEnergyBoostMultiplier );
					PlayerControls.Instance.FireKillReward( this );
					PlayerControls.Instance.MakeSpeechBubble( SpeechBubble.SpeechType.ST_GhostCaptured );

					//UI stuff
					PlayerAvatarHUD.Instance.SetExpression( PlayerAvatarHUD.Action.Capture );

					// The health bar lives under the manager's holder rather than under the enemy,
					// so it is destroyed separately; the enemy is then deactivated, reported to
					// the manager and destroyed.
					myIdleBehaviour.CleanUp();
					if( m_healthBar )
					{
						Destroy(m_healthBar.gameObject);
					}
					gameObject.SetActive( false );
					EnemyManager.Instance.OnEnemyKilled( this );
					Destroy( gameObject );
					break;
				}

				case EnemyState.ES_despawn:
				{
					// Despawn takes the enemy out of play: colliders, idle behaviour and ranged
					// attacks stop, with no reward and no destruction in this block.
					SwitchColliders( false );
					if( myIdleBehaviour )
					{
						myIdleBehaviour.CleanUp();
					}

					for( int attack = 0; attack < myRangedAttack.Length; attack++ )
					{
						if( myRangedAttack[ attack ] )
						{
							myRangedAttack[ attack ].enabled = false;
						}
					}

					break;
				}
            }
			
			// Stored only after both switch blocks, so during enter actions State still reports
			// the previous state.
			myState = value;
			stateTimer = 0f;
			animationFinished = false;
		}
	}
	
	
	[Space( 5f )]
	[Header( "Debug" )]
	[SerializeField]
	private EnemyState		myState = EnemyState.ES_none;

	// Angry Stuff
	[SerializeField]
	private bool m_angry;

	// Invincible Stuff
	[SerializeField]
	private bool	m_invincibility;
	[SerializeField]
	private bool	m_MedicInvincibility;
	
	[SerializeField]
	private int difficulty;

	// Aggro Stuff
	[SerializeField]
	private int		m_aggroPlayer;
	[SerializeField]
	private float	m_aggroTimer;

	// Hit Stuff
	[SerializeField]
	private float	m_hitSquealTimer;
	
	// State
	private float stateTimer;
	
	// Knockback
	private Vector2 desiredDirection;
	
	// Pull Direction
	private bool		pullDirection;
	[SerializeField]
	private float		pullDirectionTimer;
	private float		initialAngle;
	
	// Dazed
	private float		_dazeTimer;
	/// <summary>
	/// Set by bullet and explosion hits, and consumed the next time the enemy becomes dazed to show
	/// the transition effect at the hit point.
	/// </summary>
	private bool		m_showDazeHitEffect;
	
	// Being Sucked
	[SerializeField]
	private float		suckMagnitude;
	[SerializeField]
	private float		streamDamageMultiplier;
	
	// Regen
	private float		healthRegenTimer;
	
	// Being Sucked
	[SerializeField]
	private float		suckImmuneTimer;
	/// <summary>
	/// Accumulated stream damage; each time it passes 0.5, a ghost chunk spawns and the count
	/// restarts from zero.
	/// </summary>
	private float		chunkSpawnCounter;
	
	// Moving
	
	[SerializeField]
	private float m_spawnDelay;
	

	/// <summary>
	/// Set by SetAnimFinished and cleared on every state change; the spawning state waits on it.
	/// </summary>
	private bool animationFinished;
	[SerializeField]
	private GameObject m_currentTarget;
	
	// Spawnwarn
	private GameObject _spawnSwirl;
	
	// Angry
	private GameObject _angryCharge;
	
	// Dead
	private bool	_attachedToVacuum;
	private bool	_killedByExplosion;
	
	
	private float	_angryChargeUpHealthChunk;

	//Special
	private bool m_keyEnemy;

	// Slow
	private float m_slowTimer;
	/// <summary>
	/// Seconds after a slow ends during which a new slow is refused unless overridden.
	/// </summary>
	private float m_reSlowImmuneTimer;

	private bool m_chekedForIntroSpeech;

	[SerializeField]
	private float m_poisonTimer;

	/// <summary>
	/// Last applied global enemy scale multiplier; UpdateScale tweens again when the manager's
	/// value differs.
	/// </summary>
	private float m_scaleModifier;
	private float m_startScale;
	private float m_shadowStartAlpha;

	[SerializeField]
	private int m_calculatedCashReward;

	[SerializeField]
	private int m_calculatedXpReward;

	private void Awake()
	{
		// SetUp runs here and again in Start unless the state leaves ES_none in between, as it
		// does when Initialise is called right after instantiation.
		if( State == EnemyState.ES_none )
		{
			SetUp();
		}
	}

	private void Start()
	{
		if( State == EnemyState.ES_none )
		{
			SetUp();
		}
	}
	
	private void Update()
	{
		// Nothing advances while the game is not playing, stateTimer included.
		if( !GameGlobals.Instance.IsPlaying() )
		{
			return;
		}

		// Progress timers
		if( m_hitSquealTimer > 0f )
		{
			m_hitSquealTimer -= Time.deltaTime;
		}
		
		// Timers and scale come first, then the state logic, then health, suck immunity and ranged
		// attacks, and stateTimer last, so a state entered this frame already has one frame's
		// delta by the next Update.
		UpdateSlowed();
		UpdateScale();
		
		switch (State)
		{
			case EnemyState.ES_prespawn:
			{
				// Enemies with no spawn point wait m_spawnDelay of their own prespawn time; the
				// others wait until the manager's shared SpawnTimer passes their delay.
				if(SpawnPoint == null ) // Has been manually placed in the level
				{
					if(stateTimer > m_spawnDelay )
					{
						State = EnemyState.ES_spawnwarn;
					}
				}
				else // Spawned from a prefab dude
				{
					if( EnemyManager.Instance.SpawnTimer > m_spawnDelay)
					{
						State = EnemyState.ES_spawnwarn;
					}
				}

				break;
			}

			case EnemyState.ES_spawnwarn:
			{
				// The spawn warning lasts 2 seconds.
				if( stateTimer > 2f )
				{
					State = EnemyState.ES_spawning;
				}

				break;
			}

			case EnemyState.ES_spawning:
			{
				// Spawning ends once SetAnimFinished has reported the animation, or at once when
				// there is no animation controller to wait for.
				if( animationFinished || !AnimationController )
				{	
					Invincible( false );
					State = EnemyState.ES_idle;
				}

				break;
			}
            case EnemyState.ES_idle:
            {
                // Automatic anger fires on the first idle frame for enemies at or above the
                // minimum level, if the global switch is on and they are not already angry.
                if( Difficulty >= m_minimumAngryLevel && !Angry && GameGlobals.Instance.DoAutomaticallyAngry )
                {
                    State = EnemyState.ES_getangry;
                }
                
                // A suck can override the anger transition in the same frame, since this check
                // follows it.
                if( mySuckable.BeingSucked && CanBeInterruptedBySuck )
                {	
                	State = EnemyState.ES_beingsucked;
                }

                // Can still be de-railed
                if( State == EnemyState.ES_idle)
                {
                    // Idle work runs only if neither transition above fired this frame.
                    myIdleBehaviour.ProcessIdle();
                    UpdateAggro();                    
                    EnemyIntro.Instance.StartIntro( TypeData.type, transform.position, _audioSet );

                    if( stateTimer > 0.5f && !TutorialOverlay.Instance.TutorialNotNeeded( TutorialOverlay.Tutorial.TU_shoot ) && IsOnScreen() )
                    {
                    	TutorialOverlay.Instance.DisplayTutorial( TutorialOverlay.Tutorial.TU_shoot, midPosition.position, TutorialOverlay.HighlightSize.Medium );
                    }

                    // Once per enemy, after 1 second of idle, a non-boss type not yet recorded as
                    // seen triggers the new-enemy speech; the type is then marked as seen.
                    if( !_isABoss && stateTimer > 1f && !m_chekedForIntroSpeech )
                    {
                    	if( !StatManager.Instance.GetEnemySeen( TypeData.GetTextID() ) )
                    	{
	                    	PlayerControls.Instance.MakeSpeechBubble( SpeechBubble.SpeechType.ST_PlayerNewEnemy );
                    	}

	                    m_chekedForIntroSpeech = true;
	                    StatManager.Instance.RegisterEnemySeen( TypeData.GetTextID() );
                    }
                }

                break;
            }

            case EnemyState.ES_knockback:
            {
                // Knockback returns to idle after _knockbackPauseTime unless the stream grabs the
                // enemy first; CheckForDamagePause resets the timer on each further hit.
                if( mySuckable.BeingSucked )
                {
                	State = EnemyState.ES_beingsucked;
                }
                else if( stateTimer > _knockbackPauseTime)
                {
                    State = EnemyState.ES_idle;
                }

                break;
            }

            case EnemyState.ES_dazed:
            {
                // When the daze expires, exploding variants blow up and die; the others get angry
                // if their difficulty allows it, and flee otherwise.
                if( stateTimer >= _dazeTimer )
                {
                    if( m_explodeOnDazed == null )
                    {
                        if( Difficulty >= m_minimumAngryLevel )
                        {
                            State = EnemyState.ES_getangry;
                        }
                        else
                        {
                            Debug.Log( gameObject.name + " too low level to get angry, fleeing" );
                            State = EnemyState.ES_fleeing;
                        }
                    }
                    else
                    {
                        m_explodeOnDazed.Explode();
                        _killedByExplosion = true;
                        Die( false );
                    }
                }
                else if( !TutorialOverlay.Instance.TutorialNotNeeded( TutorialOverlay.Tutorial.TU_suck ) && IsOnScreen() )
                {
                	TutorialOverlay.Instance.DisplayTutorial( TutorialOverlay.Tutorial.TU_suck, midPosition.position, TutorialOverlay.HighlightSize.Medium );
                }

                // The stream can take the enemy at any point in the daze.
                if( mySuckable.BeingSucked )
                {
                	State = EnemyState.ES_beingsucked;
                }
                break;
            }

            case EnemyState.ES_getangry:
            {
                // Past the charge-up time the enemy goes idle, and leaving getangry refills
                // health; until then health rises linearly from zero.
                if( stateTimer > m_angryChargeUpTime )
                {
                    State = EnemyState.ES_idle;
                }
                else
                {
                    Health = _angryChargeUpHealthChunk * stateTimer;
                    if( m_healthBar )
                    {
                        m_healthBar.NewHealth( Health );
                    }
                }
                break;
            }
            
            case EnemyState.ES_beingsucked:
            {
                // When the stream lets go, the enemy flees.
                if( !mySuckable.BeingSucked )
                {
                    State = EnemyState.ES_fleeing;
                }
                else
                {
					// Increase stream damage?
					if( streamDamageMultiplier < STREAM_BONUS_MAX )
					{
						streamDamageMultiplier += STREAM_BONUS_RATE*Time.deltaTime;
						
						if( streamDamageMultiplier > (STREAM_BONUS_MAX-0.5f) )
						{
							AnimationController.SuckedHeavy();
						}
					}
					
					// Fighting Back
					if( pullDirection )
					{
						// The timer runs down or up according to pullDirection; once its absolute
						// value passes pullDirectionSwitchUpTime the direction flips, so it swings
						// back and forth within about ±5 seconds by default.
						pullDirectionTimer -= Time.deltaTime;
					}
					else
					{
						pullDirectionTimer += Time.deltaTime;
					}
					
					if( Mathf.Abs( pullDirectionTimer ) > pullDirectionSwitchUpTime )
					{
						pullDirection = !pullDirection;
					}
					
					// A spent enemy is drawn straight to the vacuum's start point at suckedSpeed;
					// otherwise it struggles around the player.
					if( Health <= HEALTH_CUTOFF_TO_KILL )
					{
						Speed = suckedSpeed;
						MoveTargetPosition = PlayerControls.Instance.Vacuum.StartPoint;
					}
					else
					{
						Speed = fleeSpeed;
						// Angle in degrees: initialAngle 90, timer -2 and speed 60 give -30, the
						// direction along which the target is placed.
						float angle = initialAngle + pullDirectionTimer * pullDirectionSpeed;
						
						Vector2 StartPoint = PlayerControls.Instance.transform.position;
						Vector2 EndPoint = StartPoint + new Vector2( PlayerControls.Instance.VacuumRadiusIncludingPlayer * Mathf.Cos( angle * Mathf.Deg2Rad ), PlayerControls.Instance.VacuumRadiusIncludingPlayer * Mathf.Sin( angle * Mathf.Deg2Rad ) );
						
						Debug.DrawLine( StartPoint, EndPoint, Color.cyan );
						
						// Set target position
						MoveTargetPosition = Vector2.Lerp( StartPoint, EndPoint, suckMagnitude );

						// The shake grows as health drops: 2 at full health, up to 6 at zero.
						CameraShake.Instance.TriggerShake( 2f + ( 1f-(Health/StartHealth) ) * 4f, 0 );
					}
                }
                break;
            }

            case EnemyState.ES_fleeing:
            {
                // Several exits are checked in turn and each assignment runs a full transition, so
                // the last one to fire this frame is the state kept.
                if( mySuckable.BeingSucked )
                {
                	State = EnemyState.ES_beingsucked;
                }

                // Are we there yet?
                if( AtPosition( MoveTargetPosition ) )
                {
                    State = EnemyState.ES_idle;
                }

                if( (fleeTime > 0f) && (stateTimer > fleeTime) )
                {
                    State = EnemyState.ES_idle;
                }

                if( stateTimer > HARD_FLEE_MAX_TIMER )
                {
                    State = EnemyState.ES_idle;
                }

                GameObject fleeFromThis = CurrentTarget;
                if( CurrentTarget == null )
                {
                    fleeFromThis = PlayerControls.Instance.gameObject;
                }
                // Has the goal changed?
                if( Vector2.Distance( MoveTargetPosition, fleeFromThis.transform.position ) < playerTooCloseRadius )
                {
                    // If the flee point now lies within playerTooCloseRadius of the threat,
                    // assigning ES_fleeing again reruns the enter actions and picks a new point.
                    State = EnemyState.ES_fleeing;
                }

                // Enemies with almost no movement speed stop fleeing at once.
                if( MovementSpeed < 0.05f)
                {	
                	State = EnemyState.ES_idle;
                }

                break;
            }
            
            case EnemyState.ES_dying:
            {
                break;
            }

            case EnemyState.ES_dead:
            {
                break;
            }                
        }
        
        // UPDATE HEALTH
        UpdateHealth();
        UpdateSuckImmunity();

      	// UPDATE RANGED ATTACKS
		for( int attack = 0; attack < myRangedAttack.Length; attack++)
		{
			if( myRangedAttack[ attack ] && myRangedAttack[ attack ].enabled )
			{
				myRangedAttack[ attack ].PerformUpdate();
			}
		}

		stateTimer += Time.deltaTime;
    }

	private void FixedUpdate()
	{
		// The nav mesh agent drives movement when it is usable; Move is the fallback.
		if( !NavMeshMove() )
		{
			Move();
		}
	}

	private void LateUpdate()
	{
		// Clamped after all movement and knockback each frame, so the enemy stays inside the room.
		transform.position = GameGlobals.Instance.Building.CurrentFloor.CurrentRoom.ClampToRoom( transform.position, 0f, 0f, 0f, heightFromTopEdge );
	}

	private void SetUp()
	{
		// Caches child objects found by name: shadow, suckable, spine, explosion, angryParticles
		// and light. The health bar is created under the manager's holder rather than under the
		// enemy.
		myShadow = transform.Find( "shadow" ).GetComponent<SpriteRenderer>();
		m_shadowStartAlpha = myShadow.color.a;
		myCollider = GetComponent<Collider2D>();
		mySuckable = GetComponent<Suckable>();
		// The Suckable may sit on the root or on a child named suckable.
		if( !mySuckable )
		{
			mySuckable = transform.Find( "suckable" ).GetComponent<Suckable>();
		}
		
		if( transform.Find( "spine" ) )
		{
			AnimationController = transform.Find( "spine" ).GetComponent<EnemyAnimationController>();
			AnimationController.SetMyEnemy( this );
		}

        if (!AnimationController)
        {
            Debug.LogWarning("This enemy has no AnimationController");
        }
		
		myIdleBehaviour = GetComponent<IdleBehaviour>();
		if( !myIdleBehaviour )
		{
			Debug.LogError( "This enemy has no Idle Behaviour" );
		}
		
		if( transform.Find( "explosion" ) )
		{
			m_explodeOnDazed = transform.Find( "explosion" ).GetComponent<ExplodeOnDazed>();
		}		
		
		// Attacks
		myRangedAttack = GetComponentsInChildren<RangedAttack>();
		// RangedAttack ends up as the last enabled attack in child order.
		for( int attack = 0; attack < myRangedAttack.Length; attack++)
		{
			if( myRangedAttack[ attack ] && myRangedAttack[ attack ].enabled )
			{
				RangedAttack = myRangedAttack[attack];
			}
		}

		m_angryParticles = transform.Find( "angryParticles" ).gameObject;
		if( !m_angryParticles )
		{
			Debug.LogError( "This enemy has no angry particles" );
		}
		else
		{
			m_angryParticles.SetActive( false );
		}
		
		GrabNavMeshAgent();

        GameObject healthbar = Instantiate( _isABoss ? EnemyManager.Instance._bossHealthBarPrefab : EnemyManager.Instance._healthBarPrefab, Vector3.zero, transform.rotation );
        healthbar.transform.SetParent(EnemyManager.Instance.HealthBarHolder);
        m_healthBar = healthbar.GetComponent<HealthBar>();
        _shotCollision = GetComponentsInChildren<EnemyShotCollision>();
        PointLight = transform.Find("light").GetComponent<Light>();
        PointLight.color = _mainColour;
		// Base scale that UpdateScale multiplies by the global enemy scale multiplier.
		m_startScale = transform.localScale.x;
		m_scaleModifier = 1f;
	}	
	
	/// <summary>
	/// Must follow SetUp, because entering prespawn and the health bar setup use its cached
	/// components. Difficulty is clamped to 1..20 before it scales health, speed and rewards, and
	/// the enemy leaves ES_none here.
	/// </summary>
	public Enemy Initialise( EnemySpawn spawnPoint, EnemyTypeData typeData, int difficulty, bool swarmMember, bool giveReward, float spawnDelay )
	{
		TypeData = typeData;
		SpawnPoint = spawnPoint;
		Difficulty = Mathf.Clamp( difficulty, 1, 20 );
		SwarmMember = swarmMember;
		GiveReward = giveReward;
		m_spawnDelay = spawnDelay;
		LargeEnemy = typeData.large;
			
		Index = 0;

		Health     = startHealth.ScaledValue( Difficulty );
        StartHealth = Health;

        MovementSpeed = basicSpeed.ScaledValue( Difficulty );

		// Cash is rounded up to a multiple of 5: 12 becomes 15, while exactly 10 stays 10.
		m_calculatedCashReward = ( int ) ( Mathf.Ceil( cashReward.ScaledValue( Difficulty ) * EnvironmentManager.Instance.EnemyCashRewardModifier / 5f ) * 5f );
        m_calculatedXpReward = ( int ) ( xpReward.ScaledValue( Difficulty ) * EnvironmentManager.Instance.EnemyXPRewardModifier );

		State = EnemyState.ES_prespawn;
		m_healthBar.Setup( this );

		// Tutorial rooms halve enemy speed until the rescue count reaches 1, and cut it to three
		// quarters after that.
		if( GameGlobals.Instance.CurrentRoom.IsTutorial )
		{	
			if( StatManager.Instance.GetTotalPeopleRescued( false ) < 1 )
			{
				MovementSpeed *= 0.5f;
			}
			else
			{
				MovementSpeed *= 0.75f;
			}
		}
		
		return this;
	}
	
	private void Move()
	{
		// Move still runs during engine cutscenes, but not in the dying, dead, despawn, dazed or
		// knockback states, or while an attack blocks movement.
		if( !GameGlobals.Instance.IsPlaying() && !GameGlobals.Instance.IsEngineCutscene() )
		{
			return;
		}
		
		if( State == EnemyState.ES_dying || State == EnemyState.ES_dead || State == EnemyState.ES_despawn || State == EnemyState.ES_dazed || State == EnemyState.ES_knockback )
		{
			return;
		}

		if( IsRangedAttackBlockingMovement )
		{
			return;
		}
		
		bool AtMoveTarget = false;
		// Being sucked is never treated as arrived, so the pull continues.
		if( State != EnemyState.ES_beingsucked )
		{
			AtMoveTarget = AtPosition( MoveTargetPosition ); // Sucked into Vacuum Speed?
		}

		if( !AtMoveTarget )
		{	
			// Base speed stacks the angry multiplier, the slow factor and the global speed boost;
			// being sucked replaces it with suckedSpeed.
			float baseSpeed = Speed;
			if( Angry )
			{
				baseSpeed *= _angrySpeedMultiplier;

			}

			if( Slowed )
			{
				baseSpeed *= EnemyManager.Instance.m_slowedFactor;
			}

			baseSpeed *= EnemyManager.Instance.EnemySpeedBoostMultiplier;
			
			if( State == EnemyState.ES_beingsucked || State == EnemyState.ES_dying )
			{
				baseSpeed = suckedSpeed;
			}
			
        	float speed = baseSpeed;
        	if (State != EnemyState.ES_beingsucked)
        	{	
        		// Outside the suck, each step is the lesser of base speed and distance times the
        		// deceleration factor: base 3, distance 40 and factor 0.05 give 2, while 100 away
        		// gives 3. The step is in units per FixedUpdate call, not scaled by time.
        		speed = Mathf.Min( baseSpeed, ( (Vector2)transform.position - MoveTargetPosition ).magnitude * _moveDecelerationFactor );
        	}
        	
			AWDebug.DrawDebugCross(MoveTargetPosition, Color.cyan, 10f);
			
			Vector3 distToMove = Vector2.MoveTowards( transform.position, MoveTargetPosition, speed ) - (Vector2)transform.position;

			transform.Translate( distToMove );

            if (AnimationController)
            {	
            	if( State == EnemyState.ES_beingsucked )
            	{
					// While sucked, facing follows which side of the player the enemy is on rather
					// than the step.
					distToMove = transform.position - PlayerControls.Instance.transform.position;
				}

				if( distToMove.x != 0f )
				{
					if( distToMove.x < 0f )
					{
			            AnimationController.Facing( true );
					}
					else
					{
			            AnimationController.Facing( false );
					}
				}
            }
		}

		// The agent is resynced to the transform after the transform is moved by hand.
		if( m_navMeshAgent )
		{
			m_navMeshAgent.ResetPosition();
		}
	}

	/// <summary>
	/// Returns true when the agent owns movement this step, even when it is stopped; false sends
	/// FixedUpdate to Move.
	/// </summary>
	private bool NavMeshMove()
	{
		if( !m_navMeshAgent )
		{
			return false;
		}

		if( !m_navMeshAgent.enabled )
		{
			return false;
		}

		if( !m_navMeshAgent.isActualAgentEnabled )
		{
			return false;
		}

		if( m_navMeshAgent.isStuck )
		{
			return false;
		}

		if( !m_navMeshAgent.isOnNavMesh )
		{
			Debug.Log( "not on nav mesh" );
			return false;
		}

		bool blockCariage = false;

		if( !GameGlobals.Instance.IsPlaying() )
		{
			blockCariage = true;
		}

		if( IsRangedAttackBlockingMovement )
		{
			blockCariage = true;
		}

		// isStopped is written only when it changes.
		if( m_navMeshAgent.isStopped != blockCariage )
		{
			m_navMeshAgent.isStopped = blockCariage;
		}
		
		if( blockCariage )
		{
			return true;
		}

		// Facing follows the agent's horizontal velocity; zero keeps the current facing.
		if( m_navMeshAgent.velocity.x < 0f )
		{
			AnimationController.Facing( true );
		}
		else if( m_navMeshAgent.velocity.x > 0f )
		{
			AnimationController.Facing( false );
		}

		AWDebug.DrawDebugCross( m_navMeshAgent.destination, Color.cyan, 10f );

		return true;
	}

	public void UpdateHealth()
	{
		// Poison after hurt
		if( State == EnemyState.ES_idle || State == EnemyState.ES_knockback )
		{
			if( m_poisonTimer > 0f )
			{
				m_poisonTimer -= Time.deltaTime;
				if( m_poisonTimer <= 0f )
				{
					m_healthBar.SetPoisoned( false );
				}
				else
				{
					if( CanTakeDamage() )
					{
						// Damage per second is GunPoisonAmount percent of start health, so 2 with
						// a start health of 50 gives 1 per second. A tick is skipped unless health
						// stays above 1 after it, so poison alone does not take health to zero.
						float amount = StartHealth / 100f * BonusState.Instance.m_Data.GunPoisonAmount * Time.deltaTime;

						if( Health > amount + 1f )
						{
							Health = Mathf.Max( 0f, Health - amount );
						}
					}
				}

			}

			// Dazing comes from reaching zero here, whichever path lowered health.
			if( Health <= 0f && _iCanGetDazed )
            {
                State = EnemyState.ES_dazed;
			}
		}

		// Regen waits for healthRegenTimer to run out, and it does not run while dazed or while
		// the stream holds the enemy.
		if( State != EnemyState.ES_dazed )
		{
			if( healthRegenTimer <= 0f )
			{ 
				if( (Health/StartHealth) < percentageOfHealthToRegen )
				{	
					if( !mySuckable.BeingSucked ) 
					{
						Health += healthRegenRate * Time.deltaTime;
					}
				}
			}
			else
			{
				healthRegenTimer -= Time.deltaTime;
			}
		}

		// Update Health Bar
		if( m_healthBar)
		{
			m_healthBar.NewHealth( Health );
		}
	}

	private void UpdateSlowed()
	{
		// When the slow runs out, SetSlowed(false) clears it and starts the re-slow immunity.
		if( m_slowTimer > 0f )
		{
			m_slowTimer -= Time.deltaTime;
			if( m_slowTimer <= 0f )
			{
				SetSlowed( false, 0f, false );
			}
		}

		if( m_reSlowImmuneTimer > 0f )
		{
			m_reSlowImmuneTimer -= Time.deltaTime;
		}
	}

	private void UpdateScale()
	{
		// Bosses keep their scale. Other enemies kill running transform tweens, then tween to the
		// new global multiplier over 0.5 seconds with a separate random delay for each axis.
		if( _isABoss )
		{
			return;
		}

		if( m_scaleModifier != EnemyManager.Instance.EnemyScaleMultiplier )
		{
			m_scaleModifier = EnemyManager.Instance.EnemyScaleMultiplier;
			transform.DOKill( false );
			transform.DOScaleX( m_startScale * m_scaleModifier, 0.5f ).SetEase( Ease.OutElastic ).SetDelay( UnityEngine.Random.Range( 0f, 0.5f ) );
			transform.DOScaleY( m_startScale * m_scaleModifier, 0.5f ).SetEase( Ease.OutElastic ).SetDelay( UnityEngine.Random.Range( 0f, 0.5f ) );
		}
	}
	
	private void UpdateAggro()
	{
		if( !_iGetAggro )
		{
			return;
		}

		// When the aggro time ends, targeting falls back to player index 0 and the target is
		// recomputed.
		if( m_aggroTimer > 0f )
		{
			m_aggroTimer -= Time.deltaTime;
			if( m_aggroTimer <= 0f )
			{
				m_aggroPlayer = 0;
				FindCurrentTarget();
			}
		}
	}
	
	private void SuckImmunity( bool Immune )
	{
		// Sets or clears the Suckable's immunity together with its countdown.
		if( Immune )
		{
			suckImmuneTimer = SUCK_IMMUNE_TIME;
		}
		else
		{
			suckImmuneTimer = 0f;
		}
		
		mySuckable.Immune = Immune;
	}
	
	private void UpdateSuckImmunity()
	{
		if( suckImmuneTimer > 0f )
		{
			suckImmuneTimer -= Time.deltaTime;
			
			if( suckImmuneTimer <= 0f )
			{
				SuckImmunity( false );
			}
		}
	}
	
	public void SetNewHealth( float newHealth ) 
	{
		Health = newHealth;
		if( m_healthBar )
		{	
			m_healthBar.NewHealth( Health );
		}
	}

	/// <summary>
	/// With alsoSetHealth false, the current Health is kept, even if it is now above or below the
	/// new maximum.
	/// </summary>
	public void SetNewMaxHealth( float newMaxHealth, bool alsoSetHealth )
	{
		StartHealth = newMaxHealth;
		if( alsoSetHealth )
		{
			Health = StartHealth;
		}

		if( m_healthBar )
		{
			m_healthBar.NewHealth( Health );
		}
	}
	
	public void SpawnRightNow()
	{
		// Skips any remaining delay and the warning; if the warning had started, its leave action
		// still removes the swirl.
		if( State == EnemyState.ES_prespawn || State == EnemyState.ES_spawnwarn )
		{
			State = EnemyState.ES_spawning;
		}
	}	
	
	public bool AtPosition(Vector2 Position)
	{
		// Arrival box: strictly within 32 units horizontally and 16 vertically of the transform.
		if( Position.x > transform.position.x - ARRIVAL_ACCURACY && Position.x < transform.position.x + ARRIVAL_ACCURACY && Position.y > transform.position.y - 16f && Position.y < transform.position.y + 16f )
		{
			return true;
		}
		
		return false;
		
	}

	private void FindCurrentTarget()
	{
		// Priority: the manager's override target, then the ghost player when the aggro index is 1
		// and that player exists, then the main player. Enemies without aggro keep whatever target
		// they had.
		if( !_iGetAggro )
		{
			return;
		}
		
		if( EnemyManager.Instance.AggroOverride != null )
        {
            m_currentTarget = EnemyManager.Instance.AggroOverride;
            return;
        }

        if (AggroPlayerIndex == 1 && PlayerGhostControls.Instance.ShouldExist)
		{
			m_currentTarget = PlayerGhostControls.Instance.gameObject;
			return;
		}
		
		m_currentTarget = PlayerControls.Instance.gameObject;
	}
	
	public void DoNotFire( bool BlockFire = true )
	{
		for( int attack = 0; attack < myRangedAttack.Length; attack++)
		{
			// Only attacks enabled at the time of the call are changed.
			if( myRangedAttack[ attack ] && myRangedAttack[ attack ].enabled )
			{
				myRangedAttack[ attack ].DoNotFire = BlockFire;
			}
		}
	}
	
	public void Die( bool AttachedToVacuum = false )
	{
		// The vacuum flag is stored even if the enemy is already dying, but the transition happens
		// only once.
		_attachedToVacuum = AttachedToVacuum;

		if( State != EnemyState.ES_dying && State != EnemyState.ES_dead )
		{	
			State = EnemyState.ES_dying;
		}
	}

	public void HitByBullet( GameObject Bullet, PlayerProjectile Projectile, bool DoDamage )
	{
		if( DoDamage && Projectile.CausesDamage )
		{
			// Damage per shot stacks the player-invincible multiplier, the overheat multiplier and
			// the projectile's own multiplier; for example 10 with 1.5 and 2 gives 30.
			float damage = BonusState.Instance.m_Data.GunDamagePerShot;
			if( PlayerControls.Instance.Invincible )
			{
				damage *= BonusState.Instance.m_Data.AngerDamageMultiplier;
			}
			if( VacuumBar.Instance.OverheatWarning )
			{
				damage *= BonusState.Instance.m_Data.OverheatDamageMultiplier;
			}

			damage *= Projectile.DamageMultiplier;

			Health = Mathf.Max( 0f, Health - damage );

			// An instant kill skips the poison, knockback and aggro handling below.
			if( Projectile.CanInstaKill && m_canBeInstaKilled && Health <= 0f )
			{
				Die( false );
				return;
			}

			if( BonusState.Instance.m_Data.GunPoisonAmount > 0f && !_isABoss )
			{
				m_healthBar.SetPoisoned( true );
				m_poisonTimer = BonusState.Instance.m_Data.GunPoisonTime;
			}
			// The hit sound, or the boss hurt reaction, plays at most once per second.
			if( m_hitSquealTimer <= 0f )
			{
                if (!_isABoss)
                {
                    AudioManager.Instance.PlayGhostHit( this );
                }
                else
                {
                    myIdleBehaviour.Hurt();
                }
				m_hitSquealTimer = 1f;
			}

            AnimationController.HitImpact();
            CheckForDamagePause();
        }
        else if (_isABoss)
        {
            // Bosses still react to non-damaging hits.
            myIdleBehaviour.Hit();
        }

		// A slowing projectile uses the manager's slow time; otherwise the cold plasma bonus time
		// applies, if any. SetSlowed may refuse either.
		if( Projectile.CausesSlow )
		{
			SetSlowed( true, EnemyManager.Instance.m_slowedTime, false );
		}
		else if( BonusState.Instance.m_Data.GunColdPlasmaTime > 0f )
		{
			SetSlowed( true, BonusState.Instance.m_Data.GunColdPlasmaTime, false );
		}

        if (CanKnockBack)
        {
            if (Projectile != null)
            {
                // Knockback pushes along the projectile's direction, or away from the bullet
                // object when there is no projectile.
                Vector2 knockback = Projectile.Direction * PlayerControls.Instance._knockbackScaler;
                transform.Translate(knockback);
            }
            else
            {
                Vector2 knockback = (Vector2)(midPosition.position - Bullet.transform.position).normalized * PlayerControls.Instance._knockbackScaler;
                transform.Translate(knockback);
            }

            if( m_navMeshAgent )
            {
                m_navMeshAgent.ResetPosition();
            }
        }

        // Set Aggro
        m_aggroPlayer = Projectile.PlayerIndex;
		// The shooter becomes the aggro target for the manager's aggro time.
		m_aggroTimer = EnemyManager.Instance.m_aggroTime;
		FindCurrentTarget();
		
		// Daze?
		m_showDazeHitEffect = true;
	}
	
	public void HitByExplosion( GameObject Explosion, float Damage, bool InstaKill, bool GetKnockedBack, bool Flash )
	{
		// Health is clamped to 0..StartHealth, so negative Damage heals up to full; effects, the
		// pause and the instant kill follow only when Damage is positive.
		Health = Mathf.Clamp( Health - (Damage * BonusState.Instance.m_Data.EnemyExplosionDamageMultiplier), 0f, StartHealth );
	    if( Damage > 0f )
		{
            if( CanKnockBack && GetKnockedBack )
		    {
			    Vector2 knockback = (Vector2)(midPosition.position - Explosion.transform.position).normalized * PlayerControls.Instance._knockbackScaler;
				transform.Translate( knockback );

	            if( m_navMeshAgent )
	            {
	                m_navMeshAgent.ResetPosition();
	            }
            }

			if( Flash )
			{
				AnimationController.HitImpact();
			}
			
			CheckForDamagePause();
			m_showDazeHitEffect = true;

            if ( InstaKill && m_canBeInstaKilled && Health <= 0f )
			{
                _killedByExplosion = true;
                Die( false );
			}
		}
	}
	
	public void KnockbackFromPoint( Vector2 OriginPoint, float Radius, float KnockbackDistance, float Damage = 0f, bool DamageIsPercentage = false, bool InstaKill = false )
	{
		if( !CanKnockBack )
		{
			return;
		}

		Vector2 EnemyCentre = transform.position;
		if( midPosition != null )
		{
			EnemyCentre = midPosition.position;
		}

		float dist = ( EnemyCentre - OriginPoint ).magnitude;
		if( dist < Radius )
		{
			// Push distance is the overlap depth capped by KnockbackDistance: radius 100, distance
			// 70 and a cap of 50 give 30.
			Vector2 knockback = ( EnemyCentre - OriginPoint ).normalized * Mathf.Min( Mathf.Abs( Radius - dist ), KnockbackDistance );
			
			// Knockback
			transform.Translate( knockback );

			if( m_navMeshAgent )
			{
				m_navMeshAgent.ResetPosition();
			}
			
			CheckForDamagePause();
			
			// Damage?
			if( Damage > 0f )
			{
				float knockDamage = Damage;
				if( DamageIsPercentage )
				{
					// Percentage damage is a fraction of current health: 0.25 of 40 removes 10.
					knockDamage = (Health*Damage);
				}

				Health = Mathf.Clamp( Health - knockDamage, 0f, StartHealth );

                if ( InstaKill && m_canBeInstaKilled && Health <= 0f )
                {
                    _killedByExplosion = true;
                    Die( false );
                }
			}
		}
	}
	
	public void Invincible( bool Invincible = true )
	{
		m_invincibility = Invincible;
		// Invincible enemies are also left out of aim assist.
		AimAssistable = !Invincible;
	}

	public void MedicInvincibility( bool Invincible )
	{
		m_MedicInvincibility = Invincible;
	}
	
	public void SwitchColliders( bool On )
	{
		if( myCollider )
		{
			myCollider.enabled = On;
		}

		// With a main shot collision set, only that object is toggled; otherwise every shot
		// collision found at setup is.
		if( mainShotCollision )
		{
			mainShotCollision.gameObject.SetActive( On );
		}
		else
		{
			for( int collision = 0; collision < _shotCollision.Length; collision++ )
			{
				if( _shotCollision[ collision ] != null )
				{
					_shotCollision[ collision ].gameObject.SetActive( On );
				}
			}
		}
	}
	
	public bool CanTakeDamage()
	{
		// Either the normal or the medic flag blocks damage here; in this class it gates the
		// poison tick.
		return !m_invincibility && !m_MedicInvincibility;
	}
	
	// Heal
	public void Heal( float Amount )
	{
		// Clamped to 0..StartHealth, so a negative amount lowers health without going below zero.
		Health = Mathf.Clamp( Health + Amount, 0f, StartHealth );
	}
	
	public void Damage( float Damage, Vector2 PullVector )
	{
		// Stream damage is ignored once health is zero, is scaled by the stream bonus, and
		// restarts the regen pause on each call.
		if( Health <= 0f )
		{
			return;
		}
		
		Damage *= streamDamageMultiplier;
		
		ApplyDamage( Damage );
		
		healthRegenTimer = healthRegenPause;
		
		chunkSpawnCounter += Damage;
		// Example: calls of 0.2 each spawn a chunk on the third call, when the total of 0.6 passes
		// 0.5.
		if( chunkSpawnCounter > 0.5f )
		{
			chunkSpawnCounter = 0f;
			GhostChunkManager.Instance.SpawnChunk( midPosition, _suckLineWidth, _mainColour );
		}
	}
	
	public void OnSmartBomb( float damage )
	{
        if ( _isABoss )
        {
            // Bosses take 5 percent, so 100 becomes 5.
            damage *= 0.05f;
            Debug.Log("Boss only taking : " + damage);
        }
        Debug.Log( gameObject.name + " OnSmartBomb: " + (Health - damage));
			
		Health = Mathf.Max( 0f, Health - damage );
		healthRegenTimer = healthRegenPause;
        AnimationController.HitImpact();

        if ( Health <= 0f && m_canBeInstaKilled )
		{
            _killedByExplosion = true;
            Die( false );
		}
	}

	// Used for things like health bomb, percentage of current health
	public void DoPercentageDamage( float Damage, float LowerCap, bool CanInstaKill )
	{
		if( Damage > 1f )
		{
			Debug.LogWarning( "Something's trying to apply a ridiculous percentage damage to " + gameObject.name );
		}
		// Does nothing once health is at or below the floor. Otherwise health is lowered from
		// current health, never below the StartHealth floor.
		if( Health <= StartHealth * LowerCap )
		{
			return;
		}

		// Example: with 100 start health at full health, a Damage of 0.3 and a LowerCap of 0.2,
		// health becomes max(20, 70) = 70.
		Health = Mathf.Max( StartHealth * LowerCap, Health * ( 1f - Damage ) );
		healthRegenTimer = healthRegenPause;

		AnimationController.HitImpact();

		// Health can reach zero here only when LowerCap is 0 or less.
		if( CanInstaKill && m_canBeInstaKilled && Health <= 0f )
		{
			Die( false );
		}
	}


	public void SetAnimFinished()
	{
		animationFinished = true;
		if( myIdleBehaviour )
		{
			myIdleBehaviour.AnimationFinished = true;
		}
	}

	public void ChangeRenderLayer( bool On, EnemyAnimationController.LayerChange LayerChange = EnemyAnimationController.LayerChange.LC_Capture )
	{	
		AnimationController.ChangeRenderLayer( On, LayerChange );
	}

	public bool IsWithinAcceptableAngleOfTarget()
	{
		// True when the target lies roughly level with the enemy: the angle from straight up must
		// be strictly between 45 and 135 degrees, so a target directly to the right (90) passes
		// and one directly above (0) fails.
		if( !_careAboutTargetAngle )
		{
			return true;
		}

		// find angle from enemy facing up to target.
		float angle = Vector2.Angle( Vector2.up, (Vector2)( CurrentTarget.transform.position - transform.position ) );

		if( angle > 45f && angle < 135f )
		{
			return true;
		}

		return false;
	}

	public void SetSlowed( bool On, float Timer, bool OverrideImmunity)
	{
		// A new slow is accepted only when the enemy is not already slowed and is past the re-slow
		// immunity, unless OverrideImmunity is set; its duration can raise the timer but not
		// shorten it.
		if( On )
		{	
			if( ( m_slowTimer <= 0f ) || OverrideImmunity )
			{
				if( ( m_reSlowImmuneTimer <= 0f ) || OverrideImmunity )
				{
					m_healthBar.SetSlowed( true );
					if( Timer > m_slowTimer )
					{
						m_slowTimer = Timer;
					}
					
					if( m_navMeshAgent )
					{	
						m_navMeshAgent.slowedModifier = EnemyManager.Instance.m_slowedFactor;
					}

					AnimationController.SetSlowed( true );
				}
			}
		}
		else
		{
			m_healthBar.SetSlowed( false );
			if( m_navMeshAgent )
			{
				m_navMeshAgent.slowedModifier = 1f;
			}

			AnimationController.SetSlowed( false );

			// if unslowed, set a resist for period of time
			m_reSlowImmuneTimer = 5f;
		}

		// Every call, accepted or not, refreshes the fire times of all ranged attacks.
		for( int attack = 0; attack < myRangedAttack.Length; attack++)
		{
			if( myRangedAttack[ attack ] )
			{
				myRangedAttack[ attack ].UpdateFireTime();
			}
		}
	}

	public void HurtThePlayer()
	{
		if( State == EnemyState.ES_idle )
		{
			AudioManager.Instance.PlayGhostHurtPlayer( this );
		}
	}

	/// <summary>
	/// Removes the enemy without the death sequence or any rewards.
	/// </summary>
	public void Delete()
	{
		if( m_healthBar )
		{	
			Destroy( m_healthBar.gameObject );
		}

		if( myIdleBehaviour )
		{
			myIdleBehaviour.CleanUp();
		}

		Destroy( gameObject );
	}

	public void FaceTarget()
	{
		// Uses the same Facing flag as movement: true when the target is not to the right of the
		// enemy.
		if( CurrentTarget.transform.position.x > transform.position.x )
		{
            AnimationController.Facing( false );
		}
		else
		{
            AnimationController.Facing( true );
		}
	}

	public void ShowShadow( bool visible )
	{
		// The running fade is killed first; showing fades in over 1 second to the starting alpha,
		// and hiding fades out over 0.25 seconds.
		myShadow.DOKill();

		if( visible )
		{
			myShadow.DOFade( m_shadowStartAlpha, 1f );
		}
		else
		{
			myShadow.DOFade( 0f, 0.25f );
		}
	}

	public void ShowHealthBar()
	{
		if( m_healthBar )
		{
			m_healthBar.TurnOn();
		}
	}

	public void DisableHealthBar( bool disable = true )
	{
		if( m_healthBar )
		{
			m_healthBar.Disable( disable );
		}
	}

	public void UpdateCurrentTarget()
	{
        FindCurrentTarget();
    }

	public void SetKeyEnemy()
	{
		m_keyEnemy = true;
		if( m_healthBar )
		{
			m_healthBar.SetKeyEnemy();
		}
	}
	
	public void SetCurrentTarget(GameObject Target)
	{
		m_currentTarget = Target;
	}

	public void GrabNavMeshAgent()
	{
		if( m_navMeshAgent == null )
		{
			m_navMeshAgent = GetComponent<NavMeshAgent2D>();
		}
	}
	
	public static bool IsWorldPointOnScreen( Vector3 worldPoint, out float screenCentreDist )
	{
		// On screen means inside the middle 80 percent of the camera's pixel rect on both axes, so
		// on a 1000 by 800 screen x must lie between 100 and 900. The distance from the screen
		// centre in pixels is returned either way.
		bool retval = false;

		Camera cam = CameraMover.Instance.m_camera;

		float screenW = cam.pixelWidth;
		float screenH = cam.pixelHeight;
		Vector3 screenPos = cam.WorldToScreenPoint( worldPoint );

		Vector2 screenCentreOffset = new Vector2{ x = screenPos.x - screenW*0.5f, y = screenPos.y - screenH*0.5f };
		screenCentreDist = screenCentreOffset.magnitude;

		if( ( screenPos.x > screenW*0.1f ) &&
		    ( screenPos.x < screenW*0.9f ) &&
		    ( screenPos.y > screenH*0.1f ) &&
		    ( screenPos.y < screenH*0.9f ) )
		{
			retval = true;
		}

		return retval;
	}

	public bool IsOnScreenAndDist( out float screenCentreDist )
	{
		// Without midPosition, the enemy counts as off screen with a distance of 999.
		if( !midPosition )
		{
			screenCentreDist = 999f; 
			return false;
		}

		bool retval = IsWorldPointOnScreen( midPosition.position, out screenCentreDist );

		return retval;
	}

	public bool IsOnScreen()
	{
		float dummy;
		bool retval = IsOnScreenAndDist( out dummy );

		return retval;
	}

	private void SetDead()
	{
		// Stops a second death when the tween's completion arrives after the enemy is already
		// dead.
		if( State != EnemyState.ES_dead )
		{	
			State = EnemyState.ES_dead;
		}
	}
	
	private void CheckForDamagePause()
	{
		// A zero pause time or CanHitPause being off disables this. An idle enemy enters
		// knockback, and one already in knockback has its timer reset, so repeated hits extend the
		// pause.
		if( _knockbackPauseTime == 0f )
		{
			return;
		}
		
		if( !CanHitPause )
		{
			return;
		}
		
		// Pause if movin
		if( State == EnemyState.ES_idle )
		{
			State = EnemyState.ES_knockback;
		}
		
		// Pause if waiting
		if( State == EnemyState.ES_knockback )
		{
			stateTimer = 0f;
		}
	}
	
	private UnityEngine.Transform GetShotCollisionTransform()
    {
        // Returns the first active shot collision in child order, or null.
        for (int sc = 0; sc < _shotCollision.Length; sc++)
        {
	        if( (_shotCollision[sc] != null) && (_shotCollision[sc].gameObject.activeSelf) )
            {
                return _shotCollision[sc].transform;
            }
        }
        return null;
    }
    
    private Vector2 GetLastCollisionPosition()
    {
        for( int sc = 0; sc < _shotCollision.Length; sc++ )
        {
	        if( ( _shotCollision[ sc ] != null ) && ( _shotCollision[ sc ].gameObject.activeSelf ) )
            {
                // Returns the first active collision with a recorded hit, found by its y not
                // matching the invalid marker; otherwise the aim point.
                if( _shotCollision[ sc ].LastCollisionPosition.y != EnemyShotCollision.INVALID_POSITION_Y )
                {
                    return _shotCollision[ sc ].LastCollisionPosition;
                }
            }
        }
        return AimHerePoint.position;
    }
    
	// Receive Damage
	private void ApplyDamage( float Damage )
	{
		// Clamped to 0..StartHealth.
		Health = Mathf.Clamp( Health - Damage, 0f, StartHealth );
	}
}
