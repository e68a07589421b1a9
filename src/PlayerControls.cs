/*
 * Drives the single player character as a per-frame state machine. Update polls the Rewired
 * player, applies the inspector cheat toggles, moves from _currentState to any pending _nextState
 * through DoChangeState (stop handler of the old state, then start handler of the new one) and
 * runs the current state's update handler. Other scripts request changes through TakeHit, InAHole,
 * EnteringDoor, EnteringElevator, TeleportToRoom and DropInAtPosition; all but DropInAtPosition
 * act only in PS_incontrol. The in-control handler turns stick or mouse input into an aim angle,
 * vacuum beam, bullets and a movement offset, which FixedUpdate applies to the Rigidbody2D while
 * keeping it in the room. Timed item buffs are timer and multiplier pairs that setters fill,
 * UpdateBonusEffectTimers counts down and HandleSpeedBonusEffects and ShootAtTarget read.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Rewired;
using UnityEngine;

/// <summary>
/// Movement offset, aim angle, destination point, invincibility and player index are inherited
/// members that this class reads and writes, adding the state machine, input handling and item
/// effects on top.
/// </summary>
public class PlayerControls : PlayerBase
{ 
    /// <summary>
    /// Set in Awake; any later copy destroys its own GameObject, so this keeps pointing at the
    /// first instance that woke.
    /// </summary>
    public static PlayerControls Instance;                      // A reference to me so that everyone can find me
    public const int One = 0;                                   // Player one's index

    #region Exposed Movement Variables
    [Space(10)]
    [Header("Movement")]
    public Vector2 acceleration;
    public Vector2 drag;
    public Vector2 maxVelocity;
    /// <summary>
    /// Per-axis deadzone: x is used for both the horizontal move and horizontal aim axes, y for
    /// both vertical axes, through AWUtils.CutDeadzone and AWUtils.IsDeadzone.
    /// </summary>
    public Vector2 inputDeadzone;

    /// <summary>
    /// Only used on ice in OnUpdateInControl, as the per-second part of the lerp factor that is
    /// added to the bonus IceMoveAddon and clamped to 0..1 each frame.
    /// </summary>
    public float m_iceMovementLerp = 0.75f;                     // How quickly the player's m_moveOffset can change

    #endregion

    #region Exposed Combat Movement Variables
    [Header("Combat Movement")]
    public float pullGhostAngleTolerance;
    public float pullGhostMultiplier;
    /// <summary>
    /// Distance TakeHit places the knockback point away from the hitting object; OnUpdateDamaged
    /// then moves half of that in its single frame.
    /// </summary>
    public float damageKnockbackDistance;
    #endregion

    #region Exposed Shooting Variables
    [Space(10)]
    [Header("Shooting")]
    [Tooltip("What projectile do I shoot?")]
    public int                      _shotPrefab;
    [Tooltip("Where does the player shoot from?")]
    public Transform[]            _fireLocation;
    [Tooltip("How much does damage scale to knockback?")]
    public float                    _knockbackScaler;
    [Tooltip("When the player's got multiple bullets, how much spacing?")]
    public float                    _maxWideShotWidth;

    [Tooltip("Pairs of distance & angle tolerances for aim assist")]
    public AutoAimData[]            _autoAimData = null;

    [Tooltip("When the player's got an aim assist enemy, how much wider do we make the angles for this enemy only? (This gives less flip-flopping on edges)")]
    [Range(1, 2)] public float      _lockedOnTolerancePercentage;

    [Tooltip("Light that flashes when the player fires")]
    public PlayerFireLight          _fireLight;
   
    /// <summary>
    /// Time.timeScale set the moment TakeHit removes lives; UpdateInvincibility then eases it back
    /// towards 1.
    /// </summary>
    public float                    _hitTimeDialationAmount;
    /// <summary>
    /// Length of that slowdown, counted down with unscaled time so the slowed clock does not
    /// stretch it.
    /// </summary>
    public float                    _hitTimeDialationDuration;
    #endregion

    #region Exposed Items Spawns
    [Space(10)]
    [Header("Items")]
    public Transform                itemSpawnPoint;
    #endregion

    #region Exposed Player Handles
    /// <summary>
    /// MessagePosition adds this when the player is in the lower 30% of the view or the lives HUD
    /// follows the player, and offsetLow otherwise.
    /// </summary>
    public Vector2                  offsetHigh;
    public Vector2                  offsetLow;
    [Space(10)]
    [Header("Handles")]
    public Transform[]              m_promotionBar;
    public Transform[]              m_berylEscape;
    #endregion

    #region Exposed Cheats
    [Space(10)]
    [Header("Cheats")]
    public  bool                    smite = false;
    public  bool                    teleportToEntrance = false;
    public  bool                    teleportToRandomRoom = false;

    [Tooltip("Number of debug auto-aim steps (0 = no debug)")]
    public int                      debugAutoAim = 0;
    #endregion

    #region Private Variables
    [Space(10)]
    [Header("Debug (Private)")]
    [SerializeField] private Enemy aimAssistEnemy = null;

    /* ...And now for my private vars...*/
    private BonusState              _bonus;                     // Saves typing, aliases our BonusState
    // State Machine Variables
    private PlayerState             _currentState;              // Tracks the current state (logic owned by Update)
    /// <summary>
    /// Anyone may write this; the change takes effect at the start of the next Update through
    /// DoChangeState, so the last write before then wins.
    /// </summary>
    private PlayerState             _nextState;                 // Tracks the next state (logic owned by Update)
    /// <summary>
    /// Reset to 0 on a state change and not advanced on that frame; it uses scaled time, so hit
    /// slowdown stretches state timeouts.
    /// </summary>
    private float                   _stateTimer;                // Tracks time in the current state

    /// <summary>
    /// Shot cooldown in seconds; ShootAtTarget refuses to fire while it is above zero, and it is
    /// only counted down inside the in-control update.
    /// </summary>
    private float                   _timeSinceLastShot;

    /// <summary>
    /// Last bubble spawned; MakeSpeechBubble makes no new one while this one's GameObject is still
    /// active.
    /// </summary>
    private SpeechBubble            mySpeechBubble       = null;
    /// <summary>
    /// ghostSpeechBubbleCounter cycles over ghost captures and berylGhostSpeechBubbleCounter counts
    /// the cycles that may hand the line to PlayerGhostControls; MakeSpeechBubble traces both.
    /// </summary>
    private int                     ghostSpeechBubbleCounter = 0;
    private int                     berylGhostSpeechBubbleCounter = 0;

    // Transition Variables
    private Door                    _enterRoomDoor;             // The Door that the player is going to enter
    // Floor Changing
    private Elevator                _leaveThroughElevator;      // The Elevator that the player is going to use to go upstairs / downstairs
    /// <summary>
    /// Also set at game start to the starting room's south elevator, which the game-start states
    /// walk the player out of.
    /// </summary>
    private Elevator                _enterNewFloorElevator;     // The Elevator that the player will be placed at after going up/downstairs

    /// <summary>
    /// Captured in Start so OnStartDropIn can grow the shadow from zero back to its authored size.
    /// </summary>
    private Vector2                 shadowDefaultScale;

    #region Old Movement Variables
    /// <summary>
    /// Only written and read while firing in OnUpdateInControl, to test whether movement falls
    /// inside the pull cone.
    /// </summary>
    private float                   moveAngle;
    //The movement angle at the start of the movement

    private Rigidbody2D rigidBody;
    /// <summary>
    /// Rewired player for m_playerIndex; null until ReInput has players, and Update does nothing
    /// else until it is found.
    /// </summary>
    private Rewired.Player player;

    #endregion
    /// <summary>
    /// InDirection of the door last entered; passed to CameraMover.MoveToRoom in OnStartWalkIn.
    /// </summary>
    private Direction               _lastTransitionDirection;

    #region Object References
    /// <summary>
    /// All filled in Start, found by child name except the collider on this object.
    /// </summary>
    private PlayerVacuum           	vacuum = null;               // Reference to the Green Gun object (to turn it on/off)
    private SimpleSpriteEffects     mySpriteEffects      = null; // Reference to my SimpleSpriteEffects script to drop in a make me move in an arc
    private SpriteRenderer          myShadow             = null; // Reference to my shadow to scale it
    private SpriteRenderer          mySprite             = null; // Reference to my sprite to fade it
    private PlayerTorch             myTorch              = null; // Reference to my torch, to turn it off when shooting
    private PlayerFeet              myFeet               = null; // Reference to my feet for sliming checking
    private CapsuleCollider2D       myCollider           = null; // Reference to my collider so I can turn it off when exiting the room
    private Transform               centreBody           = null; // Reference to my centre of body
    #endregion

    #region Buff Variables
    /// <summary>
    /// Each buff is a countdown in seconds with a matching multiplier property, and a timer above
    /// zero means active. Setters overwrite the timer rather than add to it, and
    /// UpdateBonusEffectTimers counts them down only while playing and in control.
    /// </summary>
    private float                   m_coffeeTimer       = 0f;             // Tracks how long the Player has coffee for
    /// <summary>
    /// Each HUD entry is fetched from BonusEffectPanelHUD on the first use of its setter and then
    /// kept.
    /// </summary>
    private BonusEffectItemHUD      m_coffeeEffectHUD   = null;

    private float                   m_energyDrinkTimer  = 0f;             // Tracks how long the Player has EnergyDrink for
    private BonusEffectItemHUD      m_energyDrinkEffectHUD = null;

    private float                   m_floppyDiskTimer   = 0f;             // Tracks how long the Player has floppy disk items for
    private BonusEffectItemHUD      m_floppyDiskEffectHUD = null;

    private float                   m_honeyTimer        = 0f;             // Tracks how long the Player has honey for
    private BonusEffectItemHUD      m_honeyEffectHUD = null;

    private float                   m_irnBruTimer       = 0f;             // Tracks how long the Player has IrnBru for
    private BonusEffectItemHUD      m_irnBruEffectHUD   = null;

    private float                   m_sodaTimer         = 0f;             // Tracks how long the Player has soda for
    private BonusEffectItemHUD      m_sodaEffectHUD     = null;

    /// <summary>
    /// Sofa and magnifying glass have no HUD entry, so their setters and expiry only touch the
    /// timer and multiplier.
    /// </summary>
    private float                   m_sofaTimer         = 0f;             // Tracks how long the Player has sofa items for

    private float                   m_brokenClockTimer  = 0f;             // Tracks how long the Player has broken clock items for
    private BonusEffectItemHUD      m_brokenClockEffectHUD = null;

    private float                   m_trainersTimer     = 0f;             // Tracks how long the Player has trainers for
    private BonusEffectItemHUD      m_trainersEffectHUD = null;

    /// <summary>
    /// Shares m_energyDrinkEffectHUD with the speed energy drink instead of having its own entry.
    /// </summary>
    private float                   m_energyDrinkAimTimer = 0f;             // Tracks how long the Player has EnergyDrink for
    /// <summary>
    /// While above zero, ShootAtTarget sets forward shot inaccuracy to 0; no multiplier goes with
    /// it.
    /// </summary>
    private float                   m_dartTimer         = 0f;
    private BonusEffectItemHUD      m_dartEffectHUD     = null;
    
    /// <summary>
    /// Shamrock and broken mirror timers are read directly by LuckModifier, each worth 50 luck
    /// points while above zero.
    /// </summary>
    private float                   m_shamrockTimer      = 0f;
    private BonusEffectItemHUD      m_shamrockEffectHUD  = null;
    
    private float                   m_brokenMirrorTimer  = 0f;
    private BonusEffectItemHUD      m_brokenMirrorEffectHUD = null;
    
    private float                   m_sweatBandTimer     = 0f;
    private BonusEffectItemHUD      m_sweatBandEffectHUD = null;
    
    private float                   m_phoneBookTimer     = 0f;
    private BonusEffectItemHUD      m_phoneBookEffectHUD = null;
    
    private float                   m_headstoneTimer     = 0f;
    private BonusEffectItemHUD      m_headstoneEffectHUD = null;
    
    private float                   m_lightSwitchTimer   = 0f;
    private BonusEffectItemHUD      m_lightSwitchEffectHUD = null;
    
    private float                   m_magnifyingGlassTimer = 0f;
    
    private float                   m_teddybearTimer     = 0f;
    private BonusEffectItemHUD      m_teddybearEffectHUD = null;
    
    /// <summary>
    /// x scale read in Start; CheckForEndingScaleEffect and OnStartDead bring both axes back to it.
    /// </summary>
    private float                   m_initialScale       = 0f;
    /// <summary>
    /// Only counts down; the scale itself is restored by CheckForEndingScaleEffect at the next
    /// room, floor or teleport entry after it reaches zero.
    /// </summary>
    private float                   m_scaleTimer         = 0f;
    private BonusEffectItemHUD      m_scaleEffectHUD     = null;
    #endregion

    #region Time Dialation Variables
    /// <summary>
    /// Remaining unscaled seconds of hit slowdown; while above zero Time.timeScale is altered, and
    /// StopTimeDialation puts it back to 1.
    /// </summary>
    private float                   _hitTimeDialationTimer = 0f;
    #endregion
    /// <summary>
    /// Set to m_comboTimeLimit by each combo kill; when it runs out, ComboBonusMultiplier drops
    /// back to 1.
    /// </summary>
    private float                   m_comboTimer = 0.0f;
    public  float                   m_comboTimeLimit = 2.0f;

    /// <summary>
    /// Chosen by TeleportToRoom and read through both teleport states.
    /// </summary>
    private Room                    m_teleportTargetRoom = null;
    /// <summary>
    /// False until OnUpdateTeleportIn has placed the player and started the fade in; after that the
    /// handler only keeps the camera on the room.
    /// </summary>
    private bool                    m_teleportInPositionSet = false;
	#endregion

    #region Old Items
    [Space(10)]
    [Header("Other stuff")]
    public  int                     MaximumHearts = 8;

    [SerializeField]
    private List<Enemy>             suckTargets = new List<Enemy>();
    [SerializeField]
    private Shield                  m_hasShield = null;
    [SerializeField]
    private bool                    m_noDamage = true;
    #endregion

    #region Public properties
    public Vector2 SuckPosition
    {
        get { return vacuum.transform.position; } 
    }
    public float VacuumRadiusIncludingPlayer { get { return vacuum.RadiusIncludingPlayer; } }
    public int Lives { get; private set; }                                      // The number of lives the player has remaining
    public PlayerVacuum Vacuum { get { return vacuum; } }
    /// <summary>
    /// Depends on the current facing, so the returned point moves when the animation controller
    /// turns.
    /// </summary>
    public Vector2 FireLocation { get { return _fireLocation[m_playerAnimationController.direction].position; } }
    public Vector2 FireLocalLocation { get { return _fireLocation[m_playerAnimationController.direction].localPosition; } }

    public Vector2 CentreBody { get { return centreBody.position; } }
    public Transform CentreBodyTransform { get { return centreBody; } }

    public bool HasShield { get { return m_hasShield != null; } }



    /* Self explanatory properties */
    public PlayerFeet Feet { get { return myFeet; } }
    /// <summary>
    /// Created in Start; its saved contents are restored during PS_gamestart.
    /// </summary>
    public PlayerInventory Inventory { get; private set; }
    public PlayerState State { get { return _currentState; } }
    public float AimAngle { get { return m_aimAngle; } }
    public bool Firing { get; private set; }
    /// <summary>
    /// True for a joystick and also when there is no last-active controller; only a mouse or
    /// keyboard as the last-active controller makes it false.
    /// </summary>
    public bool UsingController { get; private set; }
    /// <summary>
    /// Set by SetPromotionReady and consumed by the Promote button in OnUpdateInControl.
    /// </summary>
    public bool CanBePromoted { get; private set; }
    /// <summary>
    /// Set from outside; while true no firing starts and controller aim assist is skipped.
    /// </summary>
    public bool BlockPlayerFromFiring { get; set; }
    public bool NoDamage {  get { return m_noDamage; } }
    /// <summary>
    /// Ranges 1 to 5, raised by RegisterComboKill and reset to 1 when the combo timer runs out.
    /// </summary>
    public float ComboBonusMultiplier { get; private set; }
    /// <summary>
    /// The speed multipliers among these (coffee, energy drink, floppy disk, honey, IrnBru, soda,
    /// sofa, broken clock, sweat band, trainers) are added to a base of 1 in
    /// HandleSpeedBonusEffects, so each holds extra speed with 0 meaning none.
    /// </summary>
    public float CoffeeMultiplier { get; private set; }
    public float EnergyDrinkMultiplier { get; private set; }
    public float FloppyDiskMultiplier { get; private set; }
    public float HoneyMultiplier { get; private set; }
    public float IrnBruMultiplier { get; private set; }
    public float SodaMultiplier { get; private set; }
    public float SofaMultiplier { get; private set; }
    public float BrokenClockMultiplier { get; private set; }
    public float SweatBandMultiplier { get; private set; }
    /// <summary>
    /// Multiplies the shot cooldown; starts at 1 and goes back to 1 when the sweat band timer
    /// expires.
    /// </summary>
    public float SweatBandFireRateMultiplier { get; private set; }
    /// <summary>
    /// When above zero, scales GunAimInaccuracy for forward shots; 0 means no effect.
    /// </summary>
    public float EnergyDrinkAim { get; private set; }
    public bool ScaleEffect { get; private set; }
    /// <summary>
    /// The XP multipliers start at 1 in Start and return to 1 when their timers expire.
    /// </summary>
    public float PhonebookXPMultiplier { get; private set; }
    public float TrainersMultiplier { get; private set; }
    public float HeadstoneXPMultiplier { get; private set; }
    public float LightSwitchXPMultiplier { get; private set; }
    public float MagnifyingGlassXPMultiplier { get; private set; }
    public float TeddybearXPMultiplier { get; private set; }

    /// <summary>
    /// PlayerLuckModifier is in points, adjusted by +50 for an active shamrock and -50 for an
    /// active broken mirror, clamped to -100..100 and divided by 100. With 20 and a shamrock: 70,
    /// so 0.7; with 80 and a shamrock: 130 clamps to 100, so 1.
    /// </summary>
    public float LuckModifier { get { return Mathf.Clamp(BonusState.Instance.m_Data.PlayerLuckModifier
                                                            + (m_shamrockTimer > 0f ? 50f : 0f)
                                                            - (m_brokenMirrorTimer > 0f ? 50f : 0f),
        -100f, 100f)
        / 100f; } }
    #endregion

    /// <summary>
    /// Update has no case for PS_victory or PS_gameover, so those states run nothing per frame, and
    /// DoChangeState has start or stop handlers for only some states.
    /// </summary>
    public enum PlayerState
    {
        PS_none,                                                // No state
        PS_gamestart,                                           // Setting up at the start of the game
        PS_incontrol,                                           // The Player can control the Ghost Hunter
        PS_inamenu,                                             // The Player is in a menu so has no control
        PS_damaged,                                             // The Player has been damaged
        PS_dropout,                                             // The Player is falling in a pit
        PS_dropin,                                              // The Player is dropping back into the world
        PS_dead,                                                // The Player has died and the game is ending
        PS_walkout,                                             // The Player is walking out of a room
        PS_walkin,                                              // The Player is walking into a room
        PS_floorout,                                            // The Player is going up/down stairs
        PS_floorwait,                                           // The Player is waiting for the next floor to be loaded
        PS_floorin,                                             // The Player is arriving on a new floor
        PS_victory,                                             // The Player has beaten the game
        PS_gameover,                                            // Spare to be used when the game is ended by any means
        PS_cutscene,                                            // Player is unable to shoot and gets forced into a position
        PS_teleportout,                                         // The Player is going to teleport to a different room
        PS_teleportin,                                          // The Player has teleported into the room
    }

    #region Unity Native Functions
    /*
    ** Function: Awake()
    ** Purpose:	 Used to make sure we can have a singleton player
    **	Returns: N/A
    */
    void Awake()
    {
        // Check that the Instance is null ONLY if we are the instance so we can redefine it on loads
        if (Instance && Instance != this)
        {
            // DestroyImmediate removes the duplicate in this frame, so it never reaches Start or
            // Update.
            DestroyImmediate(gameObject);
            return;
        }
        else
        {
            Instance = this;
        }
    }

    // Use this for initialization
    void Start()
    {
        /* Get references to the objects we need */
        rigidBody = GetComponent<Rigidbody2D>();
        // transform.Find returns null for a missing child, and the GetComponent call on it then
        // throws, leaving the later references unset; each named child must exist.
        centreBody = this.transform.Find("centreBody");
        myShadow = transform.Find("shadow").GetComponent<SpriteRenderer>();
        mySprite = transform.Find("sprite").GetComponent<SpriteRenderer>();
        vacuum = transform.Find("vacuum").GetComponent<PlayerVacuum>();
        mySpriteEffects = transform.Find("spine").GetComponent<SimpleSpriteEffects>();
        myTorch = transform.Find("torch").GetComponent<PlayerTorch>();
        m_hitbox = transform.Find("hitbox").GetComponent<PlayerHitbox>();
        myFeet = transform.Find("feet").GetComponent<PlayerFeet>();
        myCollider = GetComponent<CapsuleCollider2D>();
        m_playerAnimationController = transform.Find("spine").GetComponent<PlayerAnimationController>();

        shadowDefaultScale = myShadow.transform.localScale;
        m_initialScale = transform.localScale.x;    // Scaling x up and down (x1.5), y down to 0.9, (y is limited by the colliders)

        Inventory = new PlayerInventory();

        // Needs CameraMover.Instance to exist by the time this Start runs.
        m_camera = CameraMover.Instance.m_camera;

        // XP and fire-rate multipliers start at 1 because they scale values directly; the speed
        // multipliers keep their default 0 because they are added to 1.
        SweatBandFireRateMultiplier = 1.0f;
        PhonebookXPMultiplier = 1.0f;
        HeadstoneXPMultiplier = 1.0f;
        ComboBonusMultiplier = 1.0f;
        LightSwitchXPMultiplier = 1.0f;
        MagnifyingGlassXPMultiplier = 1.0f;
        TeddybearXPMultiplier = 1.0f;

        UsingController = true;
    }
    /*
    ** Function: Initialise()
    ** Purpose:	 Called by the GameLogic as it starts
    ** Returns:	 Nothing
    */
    public void Initialise()
    {
        // Needs Start to have found the vacuum first.
        vacuum.Initialise();
        _bonus = BonusState.Instance;
    }

    /*
    ** Function: Update()
    ** Purpose:	 Called every frame, handle's the Player's State Machine
    ** Returns:	 Nothing
    */
    void Update()
    {
        // Until Rewired has created its players, nothing else runs: no state changes, no timers
        // and no cheats.
        if (player == null)
        {
            if (ReInput.players != null) { player = ReInput.players.GetPlayer(m_playerIndex); }
            return;
        }

        // Cheat handling comes before the state change, so a smite is applied this same frame.
        if (smite)
        {
            smite = false;
            _nextState = PlayerState.PS_dead;
        }
        if (teleportToEntrance)
        {
            teleportToEntrance = false;
            TeleportToRoom(GameGlobals.Instance.Building.CurrentFloor.GetRoom(GameGlobals.Instance.Building.StartingRoom));
        }
        if (teleportToRandomRoom)
        {
            teleportToRandomRoom = false;
            TeleportToRoom(GameGlobals.Instance.Building.CurrentFloor.GetRandomRoom());
        }

        // A pending change is applied before this frame's state handler, so the new state's start
        // handler and first update run in the same frame.
        if (_nextState != _currentState) {
            DoChangeState(_nextState);
        } else {
            _stateTimer += Time.deltaTime;
        }
        
        // Reset Movoffset, re-set in OnUpdateInControl
        m_moveOffset = Vector2.zero;

        switch (_currentState) {
            case PlayerState.PS_none:               OnUpdateNone();                 break;
            case PlayerState.PS_gamestart:          OnUpdateGameStart();            break;
            case PlayerState.PS_incontrol:          OnUpdateInControl();            break;
            case PlayerState.PS_inamenu:            OnUpdateInAMenu();              break;
            case PlayerState.PS_damaged:            OnUpdateDamaged();              break;
            case PlayerState.PS_dropout:            OnUpdateDropOut();              break;
            case PlayerState.PS_dropin:             OnUpdateDropIn();               break;
            case PlayerState.PS_dead:               OnUpdateDead();                 break;
            case PlayerState.PS_walkout:            OnUpdateWalkOut();              break;
            case PlayerState.PS_walkin:             OnUpdateWalkIn();               break;
            case PlayerState.PS_floorout:           OnUpdateFloorOut();             break;
            case PlayerState.PS_floorwait:          OnUpdateFloorWait();            break;
            case PlayerState.PS_floorin:            OnUpdateFloorIn();              break;
            case PlayerState.PS_cutscene:           OnUpdateCutscene();             break;
            case PlayerState.PS_teleportout:        OnUpdateTeleportOut();          break;
            case PlayerState.PS_teleportin:         OnUpdateTeleportIn();           break;
        }
        
        // Both run after the state handler and return early unless the game is playing and the
        // player is in control, so invincibility, hit slowdown and buff timers pause in every
        // other state.
        UpdateInvincibility();
        UpdateBonusEffectTimers();
    }

	/// <summary>
	/// Applies the latest m_moveOffset once per physics step: a plain MovePosition normally, or a
	/// snap back into the room when an in-control move would leave it.
	/// </summary>
	void FixedUpdate()
	{
        // This is the clamping function
        Vector2 pos = (Vector2)transform.position + m_moveOffset;
        // This is a bonus addon which keeps the player in the room regardless of the size of the colliders
        //  Called only when state is incontrol because teleport, walkout, damaged will remove them from the room
        //  then these if statemnets will try and bounce them back in
        if (State == PlayerState.PS_incontrol && !GameGlobals.Instance.CurrentRoom.IsInsideRoom(pos, 32))
        {
            // Out of bounds: the body's current position, not the intended one, is clamped into
            // the room, moved to the nearest nav mesh point within 100 units and set directly
            // instead of through MovePosition.
            NavMeshUtils2D.ClosestPositionOnNavMesh(
                GameGlobals.Instance.CurrentRoom.ClampToRoom(rigidBody.position),
                100,
                out pos
                );
            rigidBody.position = pos;
        }
        else
        {
            rigidBody.MovePosition(pos);
        }

        // Cleared so a physics step with no Update in between does not apply the same offset
        // twice.
        m_moveOffset = Vector2.zero;
	}
    #endregion

    #region State OnUpdate
    void OnUpdateNone() {
        // Waits in PS_none until GameGlobals reports play has begun.
        if (GameGlobals.Instance.IsPlaying()) { _nextState = PlayerState.PS_gamestart; }
    }

    /* 
     Sets the southPaw setting of player 0 
     
     Gets the player lives
     
     Initialises the Player LivesHUD and Invetory HUD
     */
    void OnStartGameStart() {
        // Applies the saved southpaw option to input before any controls are read.
        AWUtils.SetSouthPaw(SaveManager.Save.Options.m_Southpaw);
        
        // Every run starts at full health, MaxLives.
        Lives = BonusState.Instance.m_Data.MaxLives;
        
        PlayerLivesHUD.Instance.Initialise(Lives);  
        PlayerInventoryHUD.Instance.Initialise();
        PlayerAvatarHUD.Instance.Initialise();
        
        Building building = GameGlobals.Instance.Building;
        
        /*
        Getting the floor from the building
        Getting the starting room from the floor
        Getting the nearest elevator to the left based on the direction we are entering from
        Opening The Sliding Elevator Doors
        */
        Room room               = building.CurrentFloor.GetRoom(building.StartingRoom.x, building.StartingRoom.y);
        // The starting room must have an elevator to the south, since the result is used straight
        // away.
        _enterNewFloorElevator  = room.FindElevatorInDirection(Direction.South);
        _enterNewFloorElevator.OpenArrive();

        /*
        Move the player to the start point (on the exit)
        Move the Camer to the point, making him zoomed in
        Turn off lighting until player actually enters the room fully
        */
        LightingController.Instance.TemporaryTurnOffLight();
        // The player starts at the elevator's exit point and OnUpdateGameStart walks them to its
        // enter point.
        transform.position = _enterNewFloorElevator.GetExitPosition();
        m_destinationPoint = _enterNewFloorElevator.GetEnterPosition();

        m_playerAnimationController.SetColour(Color.black);
        m_playerAnimationController.FadeColour(Color.white, 0.5f, 0.5f);
        m_playerAnimationController.ChangeRenderLayer(true, PlayerAnimationController.LayerChange.LC_Door);
        vacuum.IsFiring = false;
        // Hitbox and collider stay off until OnStartInControl turns them back on, so nothing can
        // hit the player while arriving.
        m_hitbox.TurnOff();
        myCollider.enabled = false;
        
        m_noDamage = true;
        
        CameraMover.Instance.ExitElevator(m_destinationPoint);
    }

    /*
    Manages the start of the game whilst on the floor in the elevator

    Setting up the inventory

    If no more slide doors movement 
        remove the JobStartedHUD
        and go to he incontrol state
    */
    void OnUpdateGameStart() {
        // DoSaveRestore is called each frame until the inventory reports DoneSaveRestore.
        if (!Inventory.DoneSaveRestore) { Inventory.DoSaveRestore(); }

        // The && order means the walk to the destination does not begin until the elevator
        // animation has stopped.
        if (!_enterNewFloorElevator.IsAnimPlaying() && MoveToDestinationPoint(true)) {
            JobStartedHUD.Instance.SwitchOn(false);
            _nextState = PlayerState.PS_incontrol;
        }
    }

    /*
    Closes the elevator doors.
    Switches of Layer rendering for the player.
    Ends and camera moving and specific camera changes
    Starts the lights fully for the room.
    Discovers the adjacent rooms.
    */
    void OnStopGameStart() {
        // Undoes the arrival setup: elevator closed, door render layer off, camera released,
        // lights on, neighbouring rooms discovered.
        _enterNewFloorElevator.CloseSimple();
        m_playerAnimationController.ChangeRenderLayer(false, PlayerAnimationController.LayerChange.LC_Door);
        CameraMover.Instance.RoomMoveComplete();
        CameraMover.Instance.EndExitElevator();
        LightingController.Instance.TurnOff(false);
        GameGlobals.Instance.Building.CurrentFloor.CurrentRoom.DiscoverAdjacentRooms();
    }

    /*
    Starts the hit and collider component for the player
    */
    void OnStartInControl() {
        // Counterpart of the hitbox and collider switch-off done by the walk, floor and teleport
        // states.
        m_hitbox.TurnOn();
        myCollider.enabled = true;
    }

    /// <summary>
    /// Runs in a fixed order: exit checks (no lives, cutscene, menu, pause, promotion, item use)
    /// that each return early and so skip movement that frame, then input reading, firing mode,
    /// aim, shooting, speed and vacuum pull, ending with m_moveOffset for FixedUpdate.
    /// </summary>
    void OnUpdateInControl() {

        // If there is no lives left, dead
        if (Lives <= 0) { _nextState = PlayerState.PS_dead; return; }

        // Screenshot
        if (player.GetButtonDown("Screenshot"))
        {
            AWUtils.TakeScreenshot(1);
        }

        // If we encounter a cutscene that takes controls away from the player
        if (GameGlobals.Instance.IsEngineCutscene()) { _nextState = PlayerState.PS_cutscene; return; }

        if (GameGlobals.Instance.InAnyMenu()) { _nextState = PlayerState.PS_inamenu; return; }

        if (player.GetButtonDown("Pause")) {
            GameGlobals.Instance.ChangeState(GameGlobals.GameState.GS_Paused);
            return;
        }
		
        // Ends any hit slowdown before the level-up, and clears CanBePromoted so one press uses
        // one promotion.
        if (CanBePromoted && player.GetButtonDown("Promote")) {
            StopTimeDialation();
            CanBePromoted = false;
            GameGlobals.Instance.IncreasePlayerLevel();
            return;
        }
			
        // Slot indices 0 and 1; at most one item is used per frame because of the early returns.
        if (player.GetButtonDown("UseItem1")) { Inventory.TryUse(0, itemSpawnPoint); return; }
        if (player.GetButtonDown("UseItem2")) { Inventory.TryUse(1, itemSpawnPoint); return; }

        // Get the 2 axis data of the controller deflection
        float moveHorizontal            = player.GetAxis("Move Horizontal");	// Controller
        float moveVertical              = player.GetAxis("Move Vertical");		// Left Stick

        #region Handle Input
        Vector2 moveTarget              = Vector2.zero;
        // moveTarget uses the deadzone-trimmed axes and drives movement; the raw axes feed the
        // aim-from-movement angle and moveAngle.
        moveTarget = new Vector2(AWUtils.CutDeadzone(moveHorizontal, inputDeadzone.x), AWUtils.CutDeadzone(moveVertical, inputDeadzone.y));
        bool isMoving = !AWUtils.IsDeadzone(moveHorizontal, inputDeadzone.x) || !AWUtils.IsDeadzone(moveVertical, inputDeadzone.y);

        float aimHorizontal             = 0;
        float aimVertical               = 0;
        UsingController                 = true;

        // With no last-active controller, UsingController stays true but the aim axes stay 0, so
        // isAiming is false.
        Controller ctrl                 = player.controllers.GetLastActiveController();
        if (ctrl != null)
        {
            if (ctrl.type == ControllerType.Joystick) {
                // Controller
                aimHorizontal           = player.GetAxis("Aim Horizontal");
                aimVertical             = player.GetAxis("Aim Vertical");
                UsingController         = true;
            }
            if (ctrl.type == ControllerType.Mouse || ctrl.type == ControllerType.Keyboard) {
                UsingController         = false;
            }
        }
        bool isAiming = !AWUtils.IsDeadzone(aimHorizontal, inputDeadzone.x) || !AWUtils.IsDeadzone(aimVertical, inputDeadzone.y);

        bool sucking                    = false;
        Firing                          = false;
        // Two layouts: with the auto-aim-on-fire option and the aim stick held, firing is
        // automatic and FireSecondary picks the beam over bullets; otherwise FireSecondary gives
        // the beam and FirePrimary gives bullets only when the beam is not held. Nothing fires
        // without vacuum energy or while BlockPlayerFromFiring is set.
        if (!BlockPlayerFromFiring && vacuum.HasEnergy) {
            if (SaveManager.Save.Options.m_AutoAimOnFire && isAiming) {
                Firing                  = true;
                if (player.GetButton("FireSecondary")) {
                    vacuum.IsFiring     = true;
                } else {                                    // VACUUM
                    // sucking leads to ShootAtTarget below and keeps the beam off.
                    sucking             = true;
                }
            } else {
                if (player.GetButton("FireSecondary")) {    // VACUUM
                    Firing              = true;
                    vacuum.IsFiring     = true;
                }
                if (!Firing && player.GetButton("FirePrimary")) { // Firing
                    Firing              = true;
                    sucking             = true;
                }
            }
        }

        // The beam only stays on while the beam is the chosen fire, so it switches off on release
        // or when bullets are chosen.
        if (!Firing || sucking) { vacuum.IsFiring = false; }
        
        if (!Firing) { aimAssistEnemy = null; }

        #region Aiming
            
        if (UsingController)
        {
            // To keep the Desired angle the same if we let go of the stick
            if (isAiming) {
                // Atan2(x, y) measures clockwise from straight up: stick up gives 0, right 90,
                // left -90, down 180.
                m_aimAngle              = Mathf.Atan2(aimHorizontal, aimVertical) * Mathf.Rad2Deg;
            }
            else if (aimAssistEnemy == null) // Don't turn if an auto-aim is to happen
            {
                if (isMoving)
                {
                    m_aimAngle          = Mathf.Atan2(moveHorizontal, moveVertical) * Mathf.Rad2Deg;
                }
            }
        }
        else    // Mouse / Keyboard
        {
            Vector2 worldPosition       = m_camera.ScreenToWorldPoint(Input.mousePosition);
            Vector2 AimVec;
            // Cursors more than 150 units from the body centre are aimed at from the
            // facing-dependent fire point, closer ones from the body centre.
            if (Vector2.Distance(worldPosition, centreBody.position) > 150.0f)
            {
                AimVec                  = new Vector2(worldPosition.x - FireLocation.x, worldPosition.y - FireLocation.y).normalized;
            } else {
                AimVec                  = new Vector2(worldPosition.x - centreBody.position.x, worldPosition.y - centreBody.position.y).normalized;
            }
            
            m_aimAngle                  = Mathf.Atan2(AimVec.x, AimVec.y) * Mathf.Rad2Deg;
        }
        
        
        // Aim assist runs every controller frame, firing or not; it reads the current lock and
        // writes the new one back through the out parameter.
        if (UsingController && !BlockPlayerFromFiring)
        {
            // Start vs Continue Aim Assist (Since exit point is further away, we have different distances calculated, so treat them individually)
            if (aimAssistEnemy != null)
            {
                // With a lock, the enemy's distance from the body centre picks the origin: more
                // than 150 units uses the fire point, otherwise the body centre.
                if (Vector2.Distance(aimAssistEnemy.AimHerePoint.position, centreBody.position) > 150) {
                    m_aimAngle          = EnemyManager.Instance.ProcessAutoAim(FireLocation, m_aimAngle, aimAssistEnemy, out aimAssistEnemy);
                } else {
                    m_aimAngle          = EnemyManager.Instance.ProcessAutoAim(centreBody.position, m_aimAngle, aimAssistEnemy, out aimAssistEnemy);
                }
            }
            else
            {
                m_aimAngle              = EnemyManager.Instance.ProcessAutoAim(centreBody.position, m_aimAngle, aimAssistEnemy, out aimAssistEnemy);
            }
        }
        #endregion

        // One wrap step into -180..180, e.g. 200 becomes -160; this holds for angles within one
        // turn of that range.
        if (m_aimAngle > 180) { m_aimAngle -= 360; }
        if (m_aimAngle < -180) { m_aimAngle += 360; }
        // The vacuum and torch take the negated angle, counter-clockwise degrees, while the
        // animation controller takes it as it is.
        vacuum.TargetAngle = -m_aimAngle;
        myTorch.SetAngle(-m_aimAngle);
        
        m_playerAnimationController.Aim(m_aimAngle);

        // The camera's aim only follows while there is move or aim input, so it keeps its last
        // angle when the sticks are released.
        if (isAiming || isMoving)
        {
            CameraMover.Instance.AimAngle   = m_aimAngle;
        }

        #endregion

        // This just checks if we actually need to aim / fire
        
        /* 
        So basically manage the positions of the aiming shots here based on the direction the player is
        using in the animcontroller
        */
        m_playerAnimationController.Firing(Firing);
        
        #region Shooting
        // ShootAtTarget applies its own cooldown and energy checks, so holding fire simply retries
        // every frame.
        if (sucking)
        {
            ShootAtTarget();
        }
        
        // Manage time since the last shot that has occured per player obviously
        if (_timeSinceLastShot > 0f) { _timeSinceLastShot -= Time.deltaTime; }
        #endregion

        #region Move Input
        Vector2 moveOffset = Vector2.zero;

        // Get the moveSpeed (corrected for things like being on slime and shooting
        float moveSpeed = m_moveSpeed;
        // Both scales multiply together: e.g. FireMoveScale 0.5 and SlimeMoveScale 0.8 give 0.4 of
        // m_moveSpeed before item bonuses.
        if (Firing)         { moveSpeed *= _bonus.m_Data.FireMoveScale; }           // alter movespeed if we are firing
        if (myFeet.Slime)   { moveSpeed *= _bonus.m_Data.SlimeMoveScale; }          // alter movespeed if we are on slime

        /*
        Movement Angle
        */
        moveSpeed = HandleSpeedBonusEffects(moveSpeed);

        Vector2 moveVectors = Vector2.zero;
        // On ice the direction eases from last frame's vector: with m_iceMovementLerp 0.75, a
        // 0.016 s frame and IceMoveAddon 0.05 the factor is about 0.062, so each frame covers
        // about 6% of the gap. Off ice the change is instant.
        if (myFeet.Ice) {
            moveVectors = Vector2.Lerp(m_lastFrameMove, moveTarget.normalized, Mathf.Clamp(
                m_iceMovementLerp* Time.deltaTime + _bonus.m_Data.IceMoveAddon, 0, 1));
        }
        else {
            moveVectors = moveTarget.normalized;
        }

        // Stored after the ice blend but before the vacuum pull, so the pull does not carry into
        // next frame's blend.
        m_lastFrameMove = moveVectors;

        if (Firing) {
            #region Vacuum suction
            // The torch is off for as long as either fire mode is held.
            myTorch.TurnOff();
            
            // Screenshake
            if (!sucking)   { CameraShake.Instance.TriggerShake(4, m_playerIndex); }

            // Cone bounds around the negated aim angle, shifted by 360 to match the moveAngle +
            // 360 test below; aim -30 with tolerance 20 gives 370 to 410.
            float tempGhostAngle = -m_aimAngle;

            // These points do not line up correctly! :(
            // Angle Outer Bounds
            float angleOuterBounds = tempGhostAngle + 360 - pullGhostAngleTolerance;
            // Angle Inner Bounds
            float angleInnerBounds = tempGhostAngle + 360 + pullGhostAngleTolerance;

            // Line end points 50 units out along each bound, only used by the Debug.DrawLine
            // calls.
            Vector2 angleInnerBoundLocation = (Vector2)transform.position + new Vector2(50f * Mathf.Cos((angleOuterBounds - 90f) * Mathf.Deg2Rad), 50f * Mathf.Sin((angleOuterBounds - 90f) * Mathf.Deg2Rad));
            Vector2 angleOuterBoundLocation = (Vector2)transform.position + new Vector2(50f * Mathf.Cos((angleInnerBounds - 90f) * Mathf.Deg2Rad), 50f * Mathf.Sin((angleInnerBounds - 90f) * Mathf.Deg2Rad));


            //Handle the moving pull in direction disable
            bool isMovingToDisable  = false;            // Responsible for drawing cone
            float tempFinalSuckPower = _bonus.m_Data.VacuumDamage;

            moveAngle               = Mathf.Atan2(moveHorizontal, -moveVertical) * Mathf.Rad2Deg;
            // Moving inside the cone keeps full damage; standing still or moving outside it cuts
            // it to a fifth, e.g. VacuumDamage 10 becomes 2 per second.
            if (moveTarget != Vector2.zero && (moveAngle + 360 >= angleOuterBounds && moveAngle + 360 <= angleInnerBounds))
            {
                isMovingToDisable   = true;
                Debug.DrawLine(transform.position, angleInnerBoundLocation, Color.white);
                Debug.DrawLine(transform.position, angleOuterBoundLocation, Color.white);
            }
            else
            {
                tempFinalSuckPower *= 0.2f;
                Debug.DrawLine(transform.position, angleInnerBoundLocation, Color.green);
                Debug.DrawLine(transform.position, angleOuterBoundLocation, Color.red);
            }
            
            // Handle the +/- from being sucked
            if (suckTargets.Count > 0)
            {
                // Moving inside the cone while something is caught cancels the player's own input,
                // so only the pulls below move them.
                if (isMovingToDisable) { moveVectors = Vector2.zero;  }

                foreach (Enemy target in suckTargets)
                {
                    // Unity's object null test also catches enemies destroyed while still in the
                    // list.
                    if (!target) { continue; }
                    // Only enemies at or above the kill cutoff pull, and only when farther than
                    // half VacuumLength from the vacuum start. Each moves the player toward the
                    // enemy by target.mass / PlayerMass; mass 3 against PlayerMass 2 adds 1.5
                    // units of direction before moveSpeed scales it.
                    if (target.Health >= Enemy.HEALTH_CUTOFF_TO_KILL)
                    {
                        Vector2 toPull      = vacuum.StartPoint - (Vector2)target.transform.position;
                        if (toPull.magnitude > _bonus.m_Data.VacuumLength * 0.5f)
                        {
                            Vector2 temp    = toPull.normalized;
                            temp            *= target.mass / _bonus.m_Data.PlayerMass;
                            moveVectors     -= temp;
                        }
                    }
                    // Every caught enemy is damaged, including those below the cutoff, by the
                    // per-second suck power times the frame time.
                    target.Damage(tempFinalSuckPower * Time.deltaTime, moveOffset);
                }
            }
            #endregion
        } else {
            myTorch.TurnOn();
        }

        // Convert the normalised offset into a direction based vector
        m_moveOffset                        = moveVectors * moveSpeed;

		// Change Direction of the character
		if (moveTarget.normalized.sqrMagnitude != 0)
		{
            // The walk animation gets the final offset, pulls included, while the idle check uses
            // input only.
            m_playerAnimationController.Walk(m_moveOffset);
        }
		else
		{
            m_playerAnimationController.Idle();
        }
        #endregion
	}

    void OnStopInControl()
    {
        // Clears firing visuals and shake that only the in-control update keeps going.
        m_playerAnimationController.ClearFiring();
        CameraShake.Instance.StopShake();
    }
    
    /*
    Conditions to maintain gameplay state
    */
    void OnUpdateInAMenu()
    {
        // Returns to control as soon as GameGlobals reports play again.
        if (GameGlobals.Instance.IsPlaying()) { _nextState = PlayerState.PS_incontrol; return;}
    }
    
    /*
    Manages the start when in a damaged state
    */
    void OnStartDamaged()
    {
        // Invincibility lasts InvincibilityTimer, but it only counts down after returning to
        // PS_incontrol.
        BecomeInvincible(_bonus.m_Data.InvincibilityTimer);

        // Turn off doors so we can't run away from enemies
        GameGlobals.Instance.Building.CurrentFloor.CurrentRoom.BlockDoors(true);

        // Stop firing.
        vacuum.IsFiring = false;

        // Damage Render
        m_playerAnimationController.TakeHit();
        mySpriteEffects.StartBounce();

        PlayerAvatarHUD.Instance.SetExpression(PlayerAvatarHUD.Action.Hurt);

        // No bubble once the last life is gone, since the next in-control frame switches to
        // PS_dead.
        if (Lives > 0) MakeSpeechBubble(SpeechBubble.SpeechType.ST_PlayerDamaged);
    }

    /*
    State manager whilst damaged, transitions to movin animation damage still active
    */
    void OnUpdateDamaged()
    {
        // The step limit is half the remaining distance, so this frame's offset covers half the
        // knockback: 40 units away gives a 20-unit offset.
        float distanceSquared = ((Vector2)transform.position - m_destinationPoint).magnitude / 2;
        m_moveOffset = Vector2.MoveTowards(transform.position, m_destinationPoint, distanceSquared) - (Vector2)transform.position;

        AWDebug.DrawDebugCross(m_destinationPoint, Color.red, 5);
        AWDebug.DrawDebugCross(((Vector2)transform.position) + m_moveOffset, Color.green, 5);

        // PS_damaged lasts one frame; the doors blocked on entry are unblocked by OnStopDamaged on
        // the way out.
        _nextState = PlayerState.PS_incontrol;
    }

    /*
    Turn doors back on when done
    */
    void OnStopDamaged()
    {
        GameGlobals.Instance.Building.CurrentFloor.CurrentRoom.BlockDoors(false);
    }

    /*
    Moves and scales the player until he has dropped out of the room
    */
    void OnStartDropOut()
    {
        // Slide to the point above the hole in 0.25 s and shrink to nothing over 0.5 s; the sprite
        // fade starts at 0.4 s, lasts 0.1 s and on completion calls DropoutFinished, which queues
        // PS_dropin.
        transform.DOMove(m_destinationPoint, 0.25f);
        transform.DOScale(Vector3.zero, 0.5f);

        // Disable shadow
        myShadow.gameObject.SetActive(false);

        // Fade out (Hide)
        mySprite.DOFade(0, 0.1f).SetDelay(0.4f).OnComplete(DropoutFinished);

        // Disable torch
        vacuum.IsFiring = false;
        myTorch.TurnOff();

        // Remove a Life to continue
        LoseLife();
    }

    /*
    All is handled in tweens, no update needed
    */
    void OnUpdateDropOut()
    {
    }

    /*
    Sets the player ready to drop into the room after death
    */
    void OnStartDropIn()
    {
        // Fetched again if still null, so this start handler works even if Start has not filled
        // them.
        if (!myShadow)          { myShadow          = transform.Find("shadow").GetComponent<SpriteRenderer>(); }
        if (!mySpriteEffects)   { mySpriteEffects   = transform.Find("spine").GetComponent<SimpleSpriteEffects>(); }

        // Make the shadow scale check happen
        myShadow.transform.localScale = Vector3.zero;
        // The shadow grows from zero back to shadowDefaultScale over 0.8 s after a 0.2 s delay.
        myShadow.transform.DOScale(shadowDefaultScale, 0.8f).SetDelay(0.2f);

        // Make the shadow fade in
        float shadowDefaultAlpha = myShadow.color.a;
        // A zero-length fade sets alpha to 0 at once; the alpha read just above is the target of
        // the fade back in.
        myShadow.DOFade(0, 0.0f);
        myShadow.DOFade(shadowDefaultAlpha, 0.8f).SetDelay(0.2f);

        // Make the player drop in
        mySpriteEffects.DropIn();

    }
    
    /*
    Update the state if the player is not dropping in
    */
    void OnUpdateDropIn()
    {
        // If player is not dropping in, go to incontrol
        if (!mySpriteEffects.DroppingIn)
        {
            // Ends on the sprite effect's DroppingIn flag rather than a timer.
            DropinFinished();
        }
    }

    /*
    Functions that handles everything to do with death for the player
    */
    void OnStartDead()
    {
        Debug.Log("[OnStartDead] player is dead");
		GameGlobals.Instance.PlayerDied();
        StopTimeDialation();
        // Time slowdown is stopped first so the death sequence plays at normal speed.
        m_playerAnimationController.PreDeathLoop();

        AudioManager.Instance.StartPlaying(AudioManager.Playlists.PL_None);
        AudioManager.Instance.PlayDemotion();

        CameraShake.Instance.StopShake();
        PlayerGhostControls.Instance.StartDespawning();

        CameraMover.Instance.DieSize();

        // Turns off every Collider2D under the player, capsule and hitbox included, for the rest
        // of the death sequence.
        Collider2D[] ctemp      = GetComponentsInChildren<Collider2D>();
        foreach (Collider2D c in ctemp)
        {
            c.enabled           = false;
        }

        // Tweens the player to the view centre over 2 s; DeadMovePlayerDone then shows the
        // game-over message and plays the death animation.
        transform.DOMove((Vector2)m_camera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 1f)), 2).OnComplete(DeadMovePlayerDone);

        // An active scale potion is undone straight away here, while other states wait for
        // CheckForEndingScaleEffect.
        if (ScaleEffect)
        {
            transform.DOScaleX(m_initialScale, 0.5f);
            transform.DOScaleY(m_initialScale, 0.5f);
        }

        GameGlobals.Instance.RegisterJobResult(GameOverResults.Overall.DIED);
    }

    // Update's the demotion screen
    void OnUpdateDead()
    {
        // While the game has not yet reached GS_GameOver, UICancel ends it after 3 s in this state
        // and it ends by itself after 10 s.
        if (GameGlobals.Instance.CurrentState != GameGlobals.GameState.GS_GameOver) {
            // Allow Player to escape demotion after 3 seconds
            if (_stateTimer > 3 && player.GetButtonDown("UICancel"))
            {
                Debug.Log("Early exit");
                GameGlobals.Instance.StopGame(GameOverResults.Overall.DIED);
            }
            else if (_stateTimer > 10)
            {
                GameGlobals.Instance.StopGame(GameOverResults.Overall.DIED);
            }
        }
    }

    /*
	Starts the walking out state by disabling the gun, and other stuff to do with the room
	*/
    void OnStartWalkOut() {
        // Also called directly by EnteringDoor, which then queues PS_walkin.
        StopTimeDialation();
        m_hitbox.TurnOff();
        vacuum.IsFiring = false;
        myCollider.enabled = false;

        RoomClearedHUD.Instance.SwitchOff(false);
        JobStartedHUD.Instance.SwitchOff(false);
        RandomMessageHUD.Instance.SwitchOff(false);
    }

    /*
    Manages the walking out state
    */
    void OnUpdateWalkOut() {
        // When the walk to m_destinationPoint completes, the player moves on to walking into the
        // next room.
        if (MoveToDestinationPoint(true)) {
            _nextState = PlayerState.PS_walkin;
        }
    }

    /* 
     * Gets the room we are going to
     * 
     */
    void OnStartWalkIn() {
        // TargetRoom is the room that StartRoomTransition picked when the door was entered.
        Room room                = GameGlobals.Instance.Building.CurrentFloor.TargetRoom;

        /*
        Ending any current scale effect
        Stopping the change rooms audio
        Triggering the OnEnter() of the new Room.
        */
        CheckForEndingScaleEffect();

        // The new room's OnEnter gets false here and true on floor and teleport arrival.
        AudioManager.Instance.StopChangeRooms();
        room.OnEnter(false);

        /*
        Setting the position of the player to the door we are entering
        Setting the destination point of the player to the door we are entering
        */
        transform.position           = _enterRoomDoor.GetExitPosition();
        // Placed at the entry door's exit point and walked to its enter point, the same pattern as
        // the elevator arrival.
        m_destinationPoint           = _enterRoomDoor.GetEnterPosition();

        /*
        Moving the camera to the new room
        */
        CameraMover.Instance.MoveToRoom(room, CameraMover.DEFAULT_TRANSITION_TIME, m_destinationPoint, _lastTransitionDirection);
        // PlayerGhostControls is told the same destination so it follows the player through the
        // transition.
        PlayerGhostControls.Instance.StartRoomTransition(m_destinationPoint);

        if (GameGlobals.Instance.DoSpiritLevel)
        {
            CameraShake.Instance.DoRandomAngle();
        }
    }

    /*
    Handles changing to incontrol animation state
    */
    void OnUpdateWalkIn()
    {
        // FinishRoomTransition runs only once the player has reached the door's enter point.
        if (MoveToDestinationPoint(true))
        {
            GameGlobals.Instance.Building.CurrentFloor.FinishRoomTransition();
            PlayerGhostControls.Instance.EndRoomTransition();
            
            _nextState = PlayerState.PS_incontrol;
        }
    }

    /*
    Makes room discovery on successful walkin (matches the lighting, always appears above the player though)
    */
    void OnStopWalkIn()
    {
        // Neighbouring rooms are discovered only after the player is fully inside.
        GameGlobals.Instance.Building.CurrentFloor.CurrentRoom.DiscoverAdjacentRooms();
    }

    /*
    Gets the elevator we are using and uses it to get the next floor above
    */
    void OnStartFloorOut()
    {
        // Same shut-down as walking out, plus the door render layer, a fade to black and the
        // floor-completed stat.
        StopTimeDialation();
        m_hitbox.TurnOff();
        vacuum.IsFiring = false;
        myCollider.enabled = false;

        m_playerAnimationController.ChangeRenderLayer(true, PlayerAnimationController.LayerChange.LC_Door);
        m_playerAnimationController.FadeColour(Color.black, 0.5f, 0f);

        StatManager.Instance.RegisterFloorCompleted();

        GameplayHUD.Instance.SwitchOff(2.0f);
        RoomClearedHUD.Instance.SwitchOff(false);
        RandomMessageHUD.Instance.SwitchOff(false);

        CameraMover.Instance.EnterElevator(transform.position);
        PlayerGhostControls.Instance.StartFloorTransition();
        
    }

    void OnUpdateFloorOut()
    {
        // After reaching the elevator's exit point the doors close and the player waits for the
        // next floor.
        if (MoveToDestinationPoint(true))
        {
            _leaveThroughElevator.CloseLeave();
            _nextState = PlayerState.PS_floorwait;
        }
    }

    /// <summary>
    /// Waits at least 2 s in this state and for the elevator to stop animating; StartNextFloor
    /// returning true sends the player to PS_victory, otherwise to arrival on the new floor.
    /// </summary>
    void OnUpdateFloorWait()
    {
        // Wait for the Elevator to be done animating
        if (!_leaveThroughElevator.IsAnimPlaying() && _stateTimer > 2)
        {
            // Check if we're done
            if (GameGlobals.Instance.Building.StartNextFloor())
            {
                _nextState = PlayerState.PS_victory;
            }
            else
            {
                _nextState = PlayerState.PS_floorin;
            }
        }
    }

    /*
    Plays the animations associated with moving into the floor
    Sets the player to the beginning elevator on the new floor
    Finish floor taransition on the floor
    */
    void OnStartFloorIn()
    {
        Floor floor = GameGlobals.Instance.Building.CurrentFloor;
        
        // Arrival uses the new floor's starting room and the elevator that StartFloorTransition
        // returned in EnteringElevator.
        Room room               = floor.GetRoom(GameGlobals.Instance.Building.StartingRoom);        
        /*
        Freeing the elevator from the floor we are leaving
        Entering the first room and triggering the change rooms audio
        Opening the elevator doors
        */
        GameGlobals.Instance.Building.CurrentFloor.FinishFloorTransition();
        room.OnEnter(true);
        
        _enterNewFloorElevator.OpenArrive();
        
        // An expired scale potion is reset before the player appears on the new floor.
        CheckForEndingScaleEffect();
        
        /*
        Setting the player to the new elevator and getting where he enters
        From there moving the camera to the room
        */
        transform.position          = _enterNewFloorElevator.GetExitPosition();
        m_destinationPoint          = _enterNewFloorElevator.GetEnterPosition();

        // Zero transition time, so the camera jumps to the room.
        CameraMover.Instance.MoveToRoom(room, 0f, Vector3.zero); 
        CameraMover.Instance.ExitElevator(m_destinationPoint);

        m_playerAnimationController.FadeColour(Color.white, 0.5f, 0.25f);
        GameplayHUD.Instance.SwitchOn(2.0f);
    }

    void OnUpdateFloorIn()
    {
        // Control returns only after the doors finish opening and the player has walked out.
        if (!_enterNewFloorElevator.IsAnimPlaying() && MoveToDestinationPoint(true))
        {
            _nextState              = PlayerState.PS_incontrol;
        }
    }

    /// <summary>
    /// Same clean-up as OnStopGameStart apart from the lighting call.
    /// </summary>
    void OnStopFloorIn()
    {
        m_playerAnimationController.ChangeRenderLayer(false, PlayerAnimationController.LayerChange.LC_Door);
        _enterNewFloorElevator.CloseSimple();
        CameraMover.Instance.RoomMoveComplete();
        CameraMover.Instance.EndExitElevator();
        GameGlobals.Instance.Building.CurrentFloor.CurrentRoom.DiscoverAdjacentRooms();
    }
    
    void OnStartVictory()
    {
        StopTimeDialation();

        // No update handler follows; the player stays in PS_victory.
        JobCompleteMessage.Instance.Go();

        PlayerGhostControls.Instance.StartDespawning();
    }

    void OnStartInAMenu()
    {
        StopTimeDialation();
    }
    
    /// <summary>
    /// Invincible is set without touching m_invincibleTimer; OnStopCutscene relies on that.
    /// </summary>
    void OnStartCutscene()
    {
        StopTimeDialation();

        Invincible = true;
    }

    void OnUpdateCutscene()
    {
        // Firing visuals are forced off every frame of the cutscene.
        m_playerAnimationController.Firing(false);

        // Move into position
        if (MoveToDestinationPoint(true) && m_destinationAngle > -900)
        {
            // Runs when the move is done and m_destinationAngle is above -900: the destination is
            // cleared and the player turns to that angle.
            ClearDestinationPoint(false);
            m_playerAnimationController.Idle();

            m_aimAngle = m_destinationAngle;
            m_playerAnimationController.Aim(m_aimAngle);
        }

        // Control returns as soon as GameGlobals no longer reports an engine cutscene.
        if (!GameGlobals.Instance.IsEngineCutscene()) { _nextState = PlayerState.PS_incontrol; }
    }
    
    void OnStopCutscene()
    {
        // Keeps Invincible on while a hit's invincibility timer is still running, so a cutscene
        // does not cut it short.
        if (m_invincibleTimer <= 0)
        { 
            Invincible = false;
        }
    }

    void OnStartTeleportOut()
    {
        StopTimeDialation();

        m_hitbox.TurnOff();
        vacuum.IsFiring = false;
        myCollider.enabled = false;

        // Colour and teleport animation start at once; OnUpdateTeleportOut only waits.
        m_playerAnimationController.FadeColour(m_playerAnimationController.m_teleportColour, 1f, 0f);
        m_playerAnimationController.Teleport(false);

        RoomClearedHUD.Instance.SwitchOff(false);
        JobStartedHUD.Instance.SwitchOff(false);
        RandomMessageHUD.Instance.SwitchOff(false);

    }

    /// <summary>
    /// Teleport out lasts 1 s of scaled time.
    /// </summary>
    void OnUpdateTeleportOut()
    {
        if (_stateTimer >= 1f)
        {
            _nextState = PlayerState.PS_teleportin;
        }
    }

    void OnStartTeleportIn()
    {
        // The room transition is started through the current room's first door, so that room needs
        // at least one door; the target is then switched to the teleport room before
        // FinishRoomTransition(false) completes it.
        Debug.Log("StartTeleportIn");

        /* END ROOM */
        // Use the source room position to figure out the midpoint location for the ghost lerping
        _enterRoomDoor      = GameGlobals.Instance.Building.CurrentFloor.StartRoomTransition(GameGlobals.Instance.CurrentRoom.Doors[0]);
        // Exit the room the player is actually leaving
        GameGlobals.Instance.Building.CurrentFloor.SetTargetRoomPosition(m_teleportTargetRoom.RoomIndex);
        GameGlobals.Instance.Building.CurrentFloor.FinishRoomTransition(false);
        CheckForEndingScaleEffect();
        AudioManager.Instance.StopChangeRooms();

        /* START ROOM */
        m_teleportTargetRoom.OnEnter(true);
        // The position is set again at 0.5 s in OnUpdateTeleportIn, when the fade in starts.
        transform.position  = m_teleportTargetRoom.GetSafeRoomPosition();
        CameraMover.Instance.MoveToRoom(m_teleportTargetRoom, 0f, Vector2.zero);
        
        PlayerGhostControls.Instance.StartRoomTransition(transform.position);

        if (GameGlobals.Instance.DoSpiritLevel)
        {
            CameraShake.Instance.DoRandomAngle();
        }

        // Reset here so the placement step in OnUpdateTeleportIn runs once per teleport.
        m_teleportInPositionSet = false;
    }

    void OnUpdateTeleportIn()
    {
        // Timeline: before 0.5 s nothing happens; on the first frame past 0.5 s the player is
        // placed and fades in; after that the camera is re-aimed at the room each frame; at 1.5 s
        // control returns.
        if (_stateTimer >= 0.5f)
        {
            if (!m_teleportInPositionSet)
            {
                m_teleportInPositionSet = true;
                transform.position      = m_teleportTargetRoom.GetSafeRoomPosition();

                m_playerAnimationController.FadeColour(Color.white, 1f, 0.25f);
                m_playerAnimationController.Teleport(true);
            }
            else
            {
                CameraMover.Instance.MoveToRoom(m_teleportTargetRoom, 0f, transform.position, Direction.Invalid, true);
            }

            if (_stateTimer >= 1.5f)
            {
                PlayerGhostControls.Instance.EndRoomTransition();
                _nextState = PlayerState.PS_incontrol;
            }
        }
    }

    void OnStopTeleportIn()
    {
        // The target room's enemies are spawned when leaving PS_teleportin, before the hitbox and
        // collider come back on.
        EnemyManager.Instance.SpawnEnemies(GameGlobals.Instance.CurrentRoom);
        CameraMover.Instance.RoomMoveComplete();
        GameGlobals.Instance.Building.CurrentFloor.CurrentRoom.DiscoverAdjacentRooms();
        m_hitbox.TurnOn();
        myCollider.enabled = true;
    }

    public void OnBonusApply()
    {
        vacuum.OnBonusApply();
    }
    #endregion

    #region External Functions
    /// <summary>
    /// Adding an enemy already in the list does nothing.
    /// </summary>
    public void AddSuckTarget(Enemy Target)
    {
        if (!suckTargets.Contains(Target))
        {
            suckTargets.Add(Target);
        }
    }

    public void RemoveSuckTarget(Enemy Target)
    {
        if (suckTargets.Contains(Target))
        {
            suckTargets.Remove(Target);
        }
    }

    /// <summary>
    /// Adds VacuumKillEnergyReward times the caller's multiplier; does nothing until Start has
    /// found the vacuum.
    /// </summary>
    public void BoostVacuumEnergyFromKill(float BoostMultiplier)
    {
        if (vacuum)
        {
            vacuum.BoostEnergy(_bonus.m_Data.VacuumKillEnergyReward * BoostMultiplier);
        }
    }
    public void FireKillReward(Enemy KilledEnemy)
    {
        if (vacuum)
        {
            vacuum.FireKillReward(KilledEnemy);
        }
    }

    public void PlayCelebrateAnim()
    {
        m_playerAnimationController.Celebrate();
    }

    public void ChangeRenderLayer(bool On, PlayerAnimationController.LayerChange LayerChange = PlayerAnimationController.LayerChange.LC_Capture, bool IncludeShadow = false)
    {
        m_playerAnimationController.ChangeRenderLayer(On, LayerChange, IncludeShadow);
    }

    /// <summary>
    /// Does nothing unless the ComboBonus bonus is on. Each kill restarts the timer and adds 1 up
    /// to 5: three kills each within m_comboTimeLimit of the last take it from 1 to 4.
    /// </summary>
    public void RegisterComboKill()
    {
        if (!BonusState.Instance.m_Data.ComboBonus) { return; }
        m_comboTimer = m_comboTimeLimit;

        ComboBonusMultiplier = Mathf.Min(ComboBonusMultiplier + 1f, 5.0f);

        PlayerXPHUD.Instance.SetComboMultipler((int)ComboBonusMultiplier);
        StatManager.Instance.RegisterComboKill(ComboBonusMultiplier);
    }

    /// <summary>
    /// Returns false and changes nothing when god mode, invincibility, a state other than
    /// PS_incontrol or an already queued PS_damaged blocks the hit. Otherwise it may remove lives,
    /// starts the hit slowdown, sets a knockback point and queues PS_damaged.
    /// </summary>
    public override bool TakeHit(GameObject go, bool HurtPlayer, int LivesToLose, bool CanKill)
    {
        if (godModeOn) { return false; }
        if (Invincible) { return false; }
        if (_currentState != PlayerState.PS_incontrol) { return false; }
        if (_nextState == PlayerState.PS_damaged) { return false; }

        int liveCount = LivesToLose;

        // Don't kill me, die on next level, at least we let you pretend you finished the level
        if (liveCount >= Lives && !CanKill)
        {
            // Without CanKill at least one life remains: Lives 2 and LivesToLose 3 becomes 1 lost;
            // with Lives 1 it becomes 0, and the next check refuses the hit.
            liveCount = Lives - 1;
        }
        // A hurting hit that would remove nothing is ignored entirely, knockback included; a
        // non-hurting hit still knocks back.
        if (liveCount == 0 && HurtPlayer) { return false; }

        // Lose a life..
        if (HurtPlayer)
        {
            for (int i = 0; i < liveCount; i++)
            {
                LoseLife();
            }
            // The slowdown starts only when lives were actually removed.
            Time.timeScale = _hitTimeDialationAmount;
            _hitTimeDialationTimer = _hitTimeDialationDuration;
        }


        // Push back away from the object
        m_destinationPoint = transform.position + (transform.position - go.transform.position).normalized * damageKnockbackDistance;

        // The knockback point lies damageKnockbackDistance straight out from go's position; if go
        // sits exactly at the player, the normalized direction is zero and there is no push.
        _nextState = PlayerState.PS_damaged;
        return true;
    }

    public override void InAHole(GameObject go)
    {
        if (_currentState == PlayerState.PS_incontrol)
        {
            // The drop-out target is 4 units above the hole's position.
            m_destinationPoint = go.transform.position + new Vector3(0.0f, 4.0f, 0.0f);
            Debug.Log("m_destinationPoint " + m_destinationPoint.ToString());
            _nextState = PlayerState.PS_dropout;
        }
    }

    public override void EnteringDoor(GameObject go)
    {
        if (_currentState == PlayerState.PS_incontrol)
        {
            // go must carry a Door component, which is read without a check.
            Door enterDoor      = go.GetComponent<Door>();
            
            _lastTransitionDirection   = enterDoor.InDirection;
            
            _enterRoomDoor              = GameGlobals.Instance.Building.CurrentFloor.StartRoomTransition(enterDoor);
            
            m_destinationPoint          = enterDoor.GetExitPosition();

            // The walk-out start work is run here by hand and the state goes straight to
            // PS_walkin, whose start places the player at the target room's door; OnUpdateWalkOut
            // does not run on this path.
            OnStartWalkOut();
            _nextState = PlayerState.PS_walkin;
        }
    }

    public override void EnteringElevator(GameObject go)
    {
        if (_currentState == PlayerState.PS_incontrol)
        {
            _leaveThroughElevator   = go.GetComponent<Elevator>();
            // On the top floor GetFloorAbove gives null and the current floor is used instead; the
            // finish check comes later in OnUpdateFloorWait.
            Floor floor             = GameGlobals.Instance.Building.GetFloorAbove();
            
            if (floor == null) { floor = GameGlobals.Instance.Building.CurrentFloor; }

            _enterNewFloorElevator  = floor.StartFloorTransition(_leaveThroughElevator);

            // The player walks to the elevator's exit point during PS_floorout.
            m_destinationPoint      = _leaveThroughElevator.GetExitPosition();
            _nextState              = PlayerState.PS_floorout;
        }
    }

    public override void OnTouchPickup(GameObject go)
    {
        // Pickups are only collected while in control; go without a Pickup component is ignored.
        if (_currentState == PlayerState.PS_incontrol)
        {
            Pickup pickup = go.GetComponent<Pickup>();
            if (pickup)
            {
                pickup.OnTouch(transform);
            }
        }
    }

    public void TeleportToRoom(Room room)
    {
        if (_currentState == PlayerState.PS_incontrol)
        {
            // The floor's target room is set here and again in OnStartTeleportIn.
            m_teleportTargetRoom = room;
            GameGlobals.Instance.Building.CurrentFloor.SetTargetRoomPosition(m_teleportTargetRoom.RoomIndex);

            _nextState = PlayerState.PS_teleportout;
        }
    }

    /// <summary>
    /// Works in any state: the position is set immediately and PS_dropin starts on the next Update.
    /// </summary>
    public void DropInAtPosition(Vector2 Position)
    {
        transform.position          = Position;
        _nextState = PlayerState.PS_dropin;
    }

    /// <summary>
    /// Extends but never shortens the timer: a 2 s call while 3 s remain leaves 3 s. Flashing
    /// starts on every call.
    /// </summary>
    public void BecomeInvincible(float Duration)
    {
        Debug.Log("Making player invincible");
        Invincible = true;
        
        if (m_invincibleTimer < Duration)
        {
            m_invincibleTimer = Duration;
        }
        m_playerAnimationController.StartFlashing();
    }

    #region Display Functions
    public void MakeSpeechBubble(SpeechBubble.SpeechType Type)
    {
        // While a bubble is still showing, nothing is spawned and ghost captures are not counted.
        if (mySpeechBubble && mySpeechBubble.gameObject.activeSelf) return;
        // Ghost captures speak on the 1st, 5th, 9th... capture: 2 and 3 return, 4 resets the
        // counter and returns. On every third of those speaking captures while PlayerGhostControls
        // is in control, its ST_BerylCatch bubble replaces the player's.
        if (Type == SpeechBubble.SpeechType.ST_GhostCaptured)
        {
            ghostSpeechBubbleCounter++;
            if (ghostSpeechBubbleCounter == 1)
            {
                if (PlayerGhostControls.Instance.State == PlayerGhostControls.PlayerGhostState.PS_incontrol)
                {
                    berylGhostSpeechBubbleCounter++;
                    if (berylGhostSpeechBubbleCounter > 2)
                    {
                        berylGhostSpeechBubbleCounter = 0;
                        PlayerGhostControls.Instance.MakeSpeechBubble(SpeechBubble.SpeechType.ST_BerylCatch);
                        return;
                    }
                }
            }
            else if (ghostSpeechBubbleCounter >= 4) { ghostSpeechBubbleCounter = 0; return; }
            else { return; }
        }

        // The bubble is attached to this transform, 10 units right and 60 up.
        mySpeechBubble = SpeechBubbleManager.Instance.SpawnBubble(transform.transform, new Vector2(10, 60), Type, Color.white);
    }
    #endregion

    #region Life Controls
    /// <summary>
    /// Refuses at MaxLives. The HUD is told the old count before the increment, so Lives 2 lights
    /// heart 2 and becomes 3, the same index LoseLife turns off.
    /// </summary>
    public bool GainLife() {
        if (Lives >= BonusState.Instance.m_Data.MaxLives) { return false; }
        PlayerLivesHUD.Instance.TurnOn(Lives);
        Lives++;
        return true;
    }
    /// <summary>
    /// Raises MaxLives by one up to MaximumHearts; with RefillHearts, GainLife repeats until Lives
    /// reaches the new MaxLives.
    /// </summary>
    public bool GainAHeart(bool RefillHearts)
    {
        if (_bonus.m_Data.MaxLives >= MaximumHearts) { return false; }
        _bonus.m_Data.MaxLives++;

        PlayerLivesHUD.Instance.AddHeart(false);
        if (RefillHearts)
        {
            while (GainLife()) { }
        } 
        return true;
    }

    /*
    Removes a life.
    */
    public void LoseLife() {
        if (Lives <= 0) { return; }
        Lives--;
        PlayerLivesHUD.Instance.TurnOff(Lives);
        
        m_noDamage = false;
    }
    /// <summary>
    /// Only sets Lives; the HUD is not told here, and the next in-control frame switches to
    /// PS_dead.
    /// </summary>
    public void LoseAllLives()
    {
        Lives = 0;
    }
    /// <summary>
    /// Never goes below one heart. MaxLives 4 with Lives 4 becomes 3 and one LoseLife brings Lives
    /// down to match.
    /// </summary>
    public bool LoseAHeart()
    {
        if (_bonus.m_Data.MaxLives <= 1) { return false; }

        _bonus.m_Data.MaxLives--;

        PlayerLivesHUD.Instance.LoseHeart();
        while (Lives > _bonus.m_Data.MaxLives) { LoseLife(); }

        return true;
    }
    #endregion

    #region Position funcs
    public Vector2 MessagePosition() {
        // Low on screen (viewport y under 0.3) or with the lives HUD following the player,
        // messages go at offsetHigh, otherwise offsetLow.
        if (m_camera.WorldToViewportPoint(transform.position).y < 0.3f ||
                PlayerLivesHUD.Instance.FollowingPlayer) {
            return (Vector2)transform.position + offsetHigh;
        }
        return (Vector2)transform.position + offsetLow;
    }

    public Vector2 PromotionAlertPosition()
    {
        return m_promotionBar[m_playerAnimationController.direction].position;
    }
    public Vector2 BerylEscapePosition() {
        return m_berylEscape[m_playerAnimationController.direction].position;
    }
    #endregion

    #region Player Resource Setters
    public void SetPromotionReady() { CanBePromoted = true; }
    #endregion

    #region Bonus Effect Setters
    /// <summary>
    /// Each setter of this shape overwrites the timer, so a second coffee restarts rather than
    /// extends it, sets the multiplier and turns on the HUD entry, fetching it on first use.
    /// </summary>
    public void SetCoffee(float Time, float SpeedMultiplier) {
        m_coffeeTimer = Time;
        CoffeeMultiplier = SpeedMultiplier;

        if (m_coffeeEffectHUD == null)
        {
            m_coffeeEffectHUD = BonusEffectPanelHUD.Instance.GetBonusEffectHUD(BonusEffectItemType.Coffee);
        }
        m_coffeeEffectHUD.TurnOn(Time);
    }
    public void SetEnergyDrink(float Time, float SpeedMultiplier)
    {
        m_energyDrinkTimer = Time;
        EnergyDrinkMultiplier = SpeedMultiplier;

        if (m_energyDrinkEffectHUD == null)
        {
            m_energyDrinkEffectHUD = BonusEffectPanelHUD.Instance.GetBonusEffectHUD(BonusEffectItemType.EnergyDrink);
        }
        m_energyDrinkEffectHUD.TurnOn(Time);
    }
    public void SetFloppyDisk(float Time, float SpeedMultiplier)
    {
        m_floppyDiskTimer = Time;
        FloppyDiskMultiplier = SpeedMultiplier;

        if (m_floppyDiskEffectHUD == null)
        {
            m_floppyDiskEffectHUD = BonusEffectPanelHUD.Instance.GetBonusEffectHUD(BonusEffectItemType.FloppyDisk);
        }
        m_floppyDiskEffectHUD.TurnOn(Time);
    }
    public void SetHoney(float Time, float SpeedMultiplier)
    {
        m_honeyTimer = Time;
        HoneyMultiplier = SpeedMultiplier;

        if (m_honeyEffectHUD == null)
        {
            m_honeyEffectHUD = BonusEffectPanelHUD.Instance.GetBonusEffectHUD(BonusEffectItemType.Honey);
        }
        m_honeyEffectHUD.TurnOn(Time);
    }
    public void SetIrnBru(float Time, float SpeedMultiplier)
    {
        m_irnBruTimer = Time;
        IrnBruMultiplier = SpeedMultiplier;

        if (m_irnBruEffectHUD == null)
        {
            m_irnBruEffectHUD = BonusEffectPanelHUD.Instance.GetBonusEffectHUD(BonusEffectItemType.IrnBru);
        }
        m_irnBruEffectHUD.TurnOn(Time);
    }
    public void SetSoda(float Time, float SpeedMultiplier)
    {
        m_sodaTimer = Time;
        SodaMultiplier = SpeedMultiplier;

        if (m_sodaEffectHUD == null)
        {
            m_sodaEffectHUD = BonusEffectPanelHUD.Instance.GetBonusEffectHUD(BonusEffectItemType.Soda);
        }
        m_sodaEffectHUD.TurnOn(Time);
    }
    /// <summary>
    /// No HUD entry for the sofa.
    /// </summary>
    public void SetSofa(float Time, float SpeedMultiplier)
    {
        m_sofaTimer = Time;
        SofaMultiplier = SpeedMultiplier;
    }
    public void SetBrokenClock(float Time, float SpeedMultiplier) {
        m_brokenClockTimer = Time;
        BrokenClockMultiplier = SpeedMultiplier;

        if (m_brokenClockEffectHUD == null)
        {
            m_brokenClockEffectHUD = BonusEffectPanelHUD.Instance.GetBonusEffectHUD(BonusEffectItemType.BrokenClock);
        }
        m_brokenClockEffectHUD.TurnOn(Time);
    }
    public void SetTrainers(float Time, float SpeedMultiplier)
    {
        m_trainersTimer = Time;
        TrainersMultiplier = SpeedMultiplier;

        if (m_trainersEffectHUD == null)
        {
            m_trainersEffectHUD = BonusEffectPanelHUD.Instance.GetBonusEffectHUD(BonusEffectItemType.Trainers);
        }
        m_trainersEffectHUD.TurnOn(Time);
    }





    /// <summary>
    /// Uses the energy drink HUD entry, so its TurnOn refreshes that entry; the aim timer running
    /// out does not turn the entry off.
    /// </summary>
    public void SetEnergyDrinkAim(float Time, float AimValue) {
        m_energyDrinkAimTimer = Time;
        EnergyDrinkAim = AimValue;

        if (m_energyDrinkEffectHUD == null)
        {
            m_energyDrinkEffectHUD = BonusEffectPanelHUD.Instance.GetBonusEffectHUD(BonusEffectItemType.EnergyDrink);
        }
        m_energyDrinkEffectHUD.TurnOn(Time);
    }

    /// <summary>
    /// No multiplier: ShootAtTarget reads m_dartTimer directly.
    /// </summary>
    public void SetDart(float Time)
    {
        m_dartTimer = Time;

        if (m_dartEffectHUD == null)
        {
            m_dartEffectHUD = BonusEffectPanelHUD.Instance.GetBonusEffectHUD(BonusEffectItemType.Dart);
        }
        m_dartEffectHUD.TurnOn(Time);
    }
    /// <summary>
    /// No multiplier: LuckModifier reads m_shamrockTimer directly.
    /// </summary>
    public void SetShamrock(float Time)
    {
        m_shamrockTimer = Time;

        if (m_shamrockEffectHUD == null)
        {
            m_shamrockEffectHUD = BonusEffectPanelHUD.Instance.GetBonusEffectHUD(BonusEffectItemType.Shamrock);
        }
        m_shamrockEffectHUD.TurnOn(Time);
    }
    public void SetBrokenMirror(float Time)
    {
        m_brokenMirrorTimer = Time;

        if (m_brokenMirrorEffectHUD == null)
        {
            m_brokenMirrorEffectHUD = BonusEffectPanelHUD.Instance.GetBonusEffectHUD(BonusEffectItemType.BrokenMirror);
        }
        m_brokenMirrorEffectHUD.TurnOn(Time);
    }
    public void SetSweatBand(float Time, float SpeedMultiplier)
    {
        m_sweatBandTimer

            = Time;
        SweatBandMultiplier = SpeedMultiplier;

        if (m_sweatBandEffectHUD == null)
        {
            m_sweatBandEffectHUD = BonusEffectPanelHUD.Instance.GetBonusEffectHUD(BonusEffectItemType.SweatBand);
        }
        m_sweatBandEffectHUD.TurnOn(Time);
    }

    /// <summary>
    /// Has no timer of its own; it returns to 1 when the sweat band timer expires.
    /// </summary>
    public void SetSweatBandFireRateMultiplier(float FireRateMultiplier)
    {
        SweatBandFireRateMultiplier = FireRateMultiplier;
    }
    public void SetPhoneBook(float Time, float XPMultiplier)
    {
        m_phoneBookTimer = Time;
        PhonebookXPMultiplier = XPMultiplier;

        if (m_phoneBookEffectHUD == null)
        {
            m_phoneBookEffectHUD = BonusEffectPanelHUD.Instance.GetBonusEffectHUD(BonusEffectItemType.PhoneBook);
        }
        m_phoneBookEffectHUD.TurnOn(Time);
    }

    public void SetHeadstone(float Time, float XPMultiplier)
    {
        m_headstoneTimer = Time;
        HeadstoneXPMultiplier = XPMultiplier;

        if (m_headstoneEffectHUD == null)
        {
            m_headstoneEffectHUD = BonusEffectPanelHUD.Instance.GetBonusEffectHUD(BonusEffectItemType.Headstone);
        }
        m_headstoneEffectHUD.TurnOn(Time);
    }
    /// <summary>
    /// When this timer expires, UpdateBonusEffectTimers also calls TurnOutTheLights(false).
    /// </summary>
    public void SetLightSwitch(float Time, float XPMultiplier)
    {
        m_lightSwitchTimer = Time;
        LightSwitchXPMultiplier = XPMultiplier;

        if (m_lightSwitchEffectHUD == null)
        {
            m_lightSwitchEffectHUD = BonusEffectPanelHUD.Instance.GetBonusEffectHUD(BonusEffectItemType.LightSwitch);
        }
        m_lightSwitchEffectHUD.TurnOn(Time);
    }
    /// <summary>
    /// No HUD entry for the magnifying glass.
    /// </summary>
    public void SetMagnifyingGlass(float Time, float XPMultiplier)
    {
        m_magnifyingGlassTimer = Time;
        MagnifyingGlassXPMultiplier = XPMultiplier;
    }
    public void SetTeddybear(float Time, float XPMultiplier)
    {
        m_teddybearTimer = Time;
        TeddybearXPMultiplier = XPMultiplier;

        if (m_teddybearEffectHUD == null)
        {
            m_teddybearEffectHUD = BonusEffectPanelHUD.Instance.GetBonusEffectHUD(BonusEffectItemType.Teddybear);
        }
        m_teddybearEffectHUD.TurnOn(Time);
    }

    /// <summary>
    /// Timer and HUD run for Duration, but the scale stays until CheckForEndingScaleEffect or death
    /// resets it.
    /// </summary>
    public void SetScale(float EndScale, float Duration)
    {
        m_scaleTimer = Duration;

        if (m_scaleEffectHUD == null)
        {
            m_scaleEffectHUD = BonusEffectPanelHUD.Instance.GetBonusEffectHUD(BonusEffectItemType.Potion);
        }
        m_scaleEffectHUD.TurnOn(Duration);

        ScaleEffect = true;

        // Stops every tween on this transform, including any running move or scale tweens from
        // other states.
        transform.DOKill();

        // Each axis gets its own random delay of up to 0.5 s, so x and y can wobble out of step;
        // the y tween's completion plays the confusion sound.
        transform.DOScaleX(EndScale, 0.5f).SetEase(Ease.OutElastic).SetDelay(UnityEngine.Random.Range(0f, 0.5f));
        transform.DOScaleY(EndScale, 0.5f).SetEase(Ease.OutElastic).SetDelay(UnityEngine.Random.Range(0f, 0.5f)).OnComplete(PlayConfusionNoise);
    }
    #endregion

    #region Other Functions
    void PlayConfusionNoise()
    {
        AudioManager.Instance.PlayItemConfusion(transform.position);
    }

    /// <summary>
    /// AddForce uses the default force mode on the Rigidbody2D.
    /// </summary>
    public void NudgePlayer(Vector2 Direction)
    {
        rigidBody.AddForce(Direction);
    }

    public void EnterCutscene()
    {
        // Runs only the cutscene start work (slowdown off, Invincible on) and does not change the
        // state.
        OnStartCutscene();
    }
    
    public void SetShield(Shield shield)
    {
        // Overwriting an existing shield only logs a warning; passing null removes the shield.
        if (HasShield && shield != null)
        {
            Debug.LogWarning("Player already has a shield, and you're setting another ");
        }
        m_hasShield = shield;
    }

    #endregion
    #endregion
    #region Private Functions
    /* 
     Handles the entering and exiting staes of the player state machine
     */
    void DoChangeState(PlayerState newState) {

        // Stop handler of the state being left first, then start handler of the new one; states
        // without a case have no stop or start work.
        switch (_currentState) {
            case PlayerState.PS_gamestart:          OnStopGameStart();          break;
            case PlayerState.PS_incontrol:          OnStopInControl();          break;
            case PlayerState.PS_damaged:            OnStopDamaged();            break;
            case PlayerState.PS_walkin:             OnStopWalkIn();             break;
            case PlayerState.PS_floorin:            OnStopFloorIn();            break;
            case PlayerState.PS_teleportin:         OnStopTeleportIn();         break;
            case PlayerState.PS_cutscene:           OnStopCutscene();           break;
        }

        switch (newState) {
            case PlayerState.PS_gamestart:          OnStartGameStart();         break;
            case PlayerState.PS_incontrol:          OnStartInControl();         break;
            case PlayerState.PS_inamenu:            OnStartInAMenu();           break;
            case PlayerState.PS_damaged:            OnStartDamaged();           break;
            case PlayerState.PS_dropout:            OnStartDropOut();           break;
            case PlayerState.PS_dropin:             OnStartDropIn();            break;
            case PlayerState.PS_dead:               OnStartDead();              break;
            case PlayerState.PS_walkout:            OnStartWalkOut();           break;
            case PlayerState.PS_walkin:             OnStartWalkIn();            break;
            case PlayerState.PS_floorout:           OnStartFloorOut();          break;
            case PlayerState.PS_floorin:            OnStartFloorIn();           break;
            case PlayerState.PS_victory:            OnStartVictory();           break;
            case PlayerState.PS_teleportout:        OnStartTeleportOut();       break;
            case PlayerState.PS_teleportin:         OnStartTeleportIn();        break;
            case PlayerState.PS_cutscene:           OnStartCutscene();          break;
        }

        // Any _nextState written inside the stop or start handlers above is overwritten here, so a
        // handler cannot chain another transition directly.
        _currentState = _nextState = newState;
        _stateTimer = 0.0f;
    }

    // Creates bullets
    void ShootAtTarget() {
        // Check sucess conditions
        if (_timeSinceLastShot > 0) { return; }
        // Both checks happen before any bullets, light, energy or cooldown.
        if (!Vacuum.CanFire) { return; }

        // Bullets per volley are GunBulletsPerShot plus UnicornShots; the energy drain below
        // counts only GunBulletsPerShot.
        float numberOfBullets = _bonus.m_Data.GunBulletsPerShot + PlayerProjectileManager.Instance.UnicornShots;
        
        for (int i = 0; i < numberOfBullets; i++) {

            // Inaccuracy to firing angle
            float NewAimInaccuracy = _bonus.m_Data.GunAimInaccuracy;

           
            // Forward spread is scaled in turn: GunAimInaccuracy 6 with EnergyDrinkAim 0.5 gives
            // ±3, halved to ±1.5 under DoSpiritLevel, and a dart makes it 0.
            if (EnergyDrinkAim > 0.0f)
            {
                NewAimInaccuracy *= EnergyDrinkAim;
            }

            float inaccuracy = UnityEngine.Random.Range(-NewAimInaccuracy , NewAimInaccuracy);

            if (GameGlobals.Instance.DoSpiritLevel)
            {
                inaccuracy *= 0.5f;
            }

            if (m_dartTimer > 0)
            {
                inaccuracy = 0.0f;
            }

            //Angle System
            float angle = -m_aimAngle + inaccuracy + 90.0f;
            // Fan of angles centred on the aim: 3 bullets with GunWideShotAngle 10 at aim 0 (base
            // 90) give 100, 90 and 80 degrees, counter-clockwise from the x axis.
            angle += (numberOfBullets - 1) * 0.5f * BonusState.Instance.m_Data.GunWideShotAngle;
            angle -= (i * BonusState.Instance.m_Data.GunWideShotAngle);

            // Start from firingPoint
            Vector2 start           = FireLocation;

            // Offset from exitPoint
            Vector2 direction       = new Vector2(Mathf.Cos((angle - 90f) * Mathf.Deg2Rad), Mathf.Sin((angle - 90.0f) * Mathf.Deg2Rad));
            // Sideways offset along the right-hand perpendicular: with 3 bullets and width 8, i =
            // 0, 1, 2 start at -8, 0 and +8, so the leftmost bullet is also the one angled
            // furthest left.
            start                   -= (direction * (((float)numberOfBullets - 1) * 0.5f) * _maxWideShotWidth);
            start                   += (direction * (float)i * _maxWideShotWidth);

            // End point for the ray
            Vector2 end = start;
            // End point 1000 units along the bullet's angle.
            end += new Vector2(Mathf.Cos(angle * Mathf.Deg2Rad) * 1000.0f, Mathf.Sin(angle * Mathf.Deg2Rad) * 1000.0f);

            PlayerProjectileManager.Instance.Fire(start, end, _shotPrefab, Vacuum.transform, m_playerIndex);
        }

        // Shoot backwards
        if (_bonus.m_Data.GunShootBackwards) {
            // The backward shot uses base inaccuracy only, unaffected by energy drink, spirit
            // level or dart, and has no wide-shot offset.
            float inaccuracy        = UnityEngine.Random.Range(-_bonus.m_Data.GunAimInaccuracy, _bonus.m_Data.GunAimInaccuracy);
            float angle             = -m_aimAngle + inaccuracy + 90.0f + 180.0f;
            // End point for the ray
            Vector2 end             = FireLocation;
            end += new Vector2(Mathf.Cos(angle * Mathf.Deg2Rad) * 1000.0f, Mathf.Sin(angle * Mathf.Deg2Rad) * 1000.0f);

            PlayerProjectileManager.Instance.Fire(FireLocation, end, _shotPrefab, Vacuum.transform, m_playerIndex);
        }
        
        _fireLight.SwitchOn();
        // Cooldown is GunTimeBetweenShots times the sweat band fire-rate multiplier, e.g. 0.2 s ×
        // 0.5 = 0.1 s.
        _timeSinceLastShot = _bonus.m_Data.GunTimeBetweenShots * SweatBandFireRateMultiplier;


        Vacuum.LowerEnergy(_bonus.m_Data.GunEnergyDepleteSpeed * _bonus.m_Data.GunBulletsPerShot
                                                               * PlayerProjectileManager.Instance.FireHeatMultiplier);

        VignetteFlasher.Instance.Flash();
    }
    /*
	** Function: UpdateInvincibility()
	** Purpose:	 Counts down the player's invincibility
	**	Returns: Nothing
	*/
    void UpdateInvincibility() {
        // Only counts while playing and in control, so invincibility and slowdown freeze in every
        // other state.
        if (!GameGlobals.Instance.IsPlaying()) { return; }
        if (State != PlayerState.PS_incontrol) { return; }

        // Damage Finished
        if (m_invincibleTimer > 0) {
            m_invincibleTimer -= Time.deltaTime;
            if (m_invincibleTimer <= 0) {
                m_invincibleTimer = 0f;
                Invincible = false;
                m_playerAnimationController.StopFlashing();
            }
        }

        // Hit Timers
        if (_hitTimeDialationTimer > 0)
        {
            // Unscaled time, since Time.timeScale itself is being changed here.
            _hitTimeDialationTimer -= Time.unscaledDeltaTime;


            if (_hitTimeDialationTimer <= 0)
            {
                Time.timeScale = 1.0f;
            }
            else
            {
                // timeScale = 1 - amount × remaining / duration: amount 0.4, duration 0.5 s and
                // 0.25 s left give 0.8.
                Time.timeScale = 1.0f - (_hitTimeDialationAmount * (_hitTimeDialationTimer / _hitTimeDialationDuration));
            }
        }

        // In a tutorial room, before anyone has been rescued, lost lives are refilled at one per
        // in-control frame.
        if (GameGlobals.Instance.CurrentRoom.IsTutorial
            && StatManager.Instance.GetTotalPeopleRescued(false) < 1
            && Lives < BonusState.Instance.m_Data.MaxLives) {
            GainLife();
        }
    }
    void StopTimeDialation() {
        // Only acts during an active slowdown, so a timeScale changed elsewhere is left alone.
        if (_hitTimeDialationTimer > 0) {
            _hitTimeDialationTimer = 0f;
            Time.timeScale = 1.0f;
        }
    }
    /*
	** Function: DropoutFinished()
	** Purpose:	 Called when the Player finishes the drop-out animation
	**	Returns: Nothing
	*/
    void DropoutFinished() {
        // Move the player to start again
        transform.position = GameGlobals.Instance.Building.CurrentFloor.CurrentRoom.GetSafeRoomPosition();
        // Scale goes back to (1, 1, 1) after the drop-out shrink.
        transform.localScale = Vector3.one;

		// Restore the sprite
		mySprite.DOFade(1.0f, 0.0f);

        // Move the game on :)
        _nextState = PlayerState.PS_dropin;
    }

    /// <summary>
    /// Called by OnUpdateDropIn once the drop-in effect ends.
    /// </summary>
    void DropinFinished() {
        _nextState = PlayerState.PS_incontrol;
    }
    /// <summary>
    /// Completion callback of the death move tween in OnStartDead.
    /// </summary>
    void DeadMovePlayerDone() {
        GameOverMessage.Instance.SwitchOn();
        m_playerAnimationController.Die();
    }

    // Speed based multipliers
    #region Buff Functions
    float HandleSpeedBonusEffects(float Speed)
    {
            // Misc Move Speed Bonuses
            float speedMultiplier = 1.0f;
        
            // Active speed bonuses are added to a base of 1 and the sum clamped to 0.5..2: coffee
            // 0.5 plus soda 0.8 gives 2.3, capped at 2, while a -0.7 bonus alone gives 0.3, raised
            // to 0.5.
            if (m_coffeeTimer > 0)
            {
                speedMultiplier += CoffeeMultiplier;
            }
            if (m_energyDrinkTimer > 0) {
                speedMultiplier += EnergyDrinkMultiplier;
            }
            if (m_floppyDiskTimer > 0f) {
                speedMultiplier += FloppyDiskMultiplier;
            }
            if (m_honeyTimer > 0) {
                speedMultiplier += HoneyMultiplier;
            }
            if (m_irnBruTimer > 0) {
                speedMultiplier += IrnBruMultiplier;
            }
            if (m_sodaTimer > 0) {
                speedMultiplier += SodaMultiplier;
            }
            if (m_sofaTimer > 0) {
                speedMultiplier += SofaMultiplier;
            }
            if (m_sweatBandTimer > 0)
            {
                speedMultiplier += SweatBandMultiplier;
            }
            if (m_brokenClockTimer > 0) {
                speedMultiplier += BrokenClockMultiplier;
            }
            if (m_trainersTimer > 0) {
                speedMultiplier += TrainersMultiplier;
            }
            // Cap whatever the current speed change is between half and double
            speedMultiplier = Mathf.Clamp(speedMultiplier, 0.5f, 2.0f);
            
            // Apply
            Speed *= speedMultiplier;
            
            return Speed;
    }
    
    /// <summary>
    /// Counts every buff down by scaled frame time and, on the frame a timer reaches zero, resets
    /// its multiplier and turns off its HUD entry.
    /// </summary>
    private void UpdateBonusEffectTimers()
    {
        if (!GameGlobals.Instance.IsPlaying())              { return; }
        if (State != PlayerState.PS_incontrol)              { return; }


        // Combo
        if (m_comboTimer > 0.0f)
        {
            m_comboTimer -= Time.deltaTime;
            if (m_comboTimer <= 0)
            {
                // The HUD is told the multiplier as a whole number, 1 here.
                ComboBonusMultiplier = 1.0f;
                PlayerXPHUD.Instance.SetComboMultipler((int)ComboBonusMultiplier);
            }
        }


        // Coffee
        if (m_coffeeTimer > 0) {
            m_coffeeTimer -= Time.deltaTime;
            if (m_coffeeTimer <= 0) { 
                // Speed bonuses return to 0 because HandleSpeedBonusEffects adds them to a base of
                // 1.
                CoffeeMultiplier = 0.0f;
                m_coffeeEffectHUD.TurnOff();
            }
        }
        // EnergyDrink
        if (m_energyDrinkTimer > 0) {
            m_energyDrinkTimer -= Time.deltaTime;
            if (m_energyDrinkTimer <= 0) {
                EnergyDrinkMultiplier = 0.0f;
                m_energyDrinkEffectHUD.TurnOff();
            }
        }
        // Floppy Disk
        if (m_floppyDiskTimer > 0f) {
            m_floppyDiskTimer -= Time.deltaTime;
            if (m_floppyDiskTimer <= 0f){
                FloppyDiskMultiplier = 0f;
                m_floppyDiskEffectHUD.TurnOff();
            }
        }
        // Honey
        if (m_honeyTimer > 0) {
            m_honeyTimer -= Time.deltaTime;
            if (m_honeyTimer <= 0) {
                HoneyMultiplier = 0.0f;
                m_honeyEffectHUD.TurnOff();
            }
        }
        // IrnBru
        if (m_irnBruTimer > 0) {
            m_irnBruTimer -= Time.deltaTime;
            if (m_irnBruTimer <= 0) {
                IrnBruMultiplier = 0.0f;
                m_irnBruEffectHUD.TurnOff();
            }
        }
        // Soda
        if (m_sodaTimer > 0) {
            m_sodaTimer -= Time.deltaTime;
            if (m_sodaTimer <= 0) {
                SodaMultiplier = 0.0f;
                m_sodaEffectHUD.TurnOff();
            }
        }
        // Sofa
        if (m_sofaTimer > 0) {
            m_sofaTimer -= Time.deltaTime;
            if (m_sofaTimer <= 0) {
                SofaMultiplier = 0.0f;
            }
        }

        // BrokenClock
        if (m_brokenClockTimer > 0)
        {
            m_brokenClockTimer -= Time.deltaTime;
            if (m_brokenClockTimer <= 0)
            {
                BrokenClockMultiplier = 0.0f;
                m_brokenClockEffectHUD.TurnOff();
            }
        }
        // SweatBand
        if (m_sweatBandTimer > 0)
        {
            m_sweatBandTimer -= Time.deltaTime;

            if (m_sweatBandTimer <= 0)
            {
                SweatBandMultiplier = 0.0f;
                // The sweat band also restores the fire-rate multiplier that
                // SetSweatBandFireRateMultiplier set.
                SweatBandFireRateMultiplier = 1.0f;
                m_sweatBandEffectHUD.TurnOff();
            }
        }
        // Trainers
        if (m_trainersTimer > 0) {
            m_trainersTimer -= Time.deltaTime;
            if (m_trainersTimer <= 0) {
                TrainersMultiplier = 0.0f;
                m_trainersEffectHUD.TurnOff();
            }
        }




        // EnergyDrinkAim
        if (m_energyDrinkAimTimer > 0) {
            m_energyDrinkAimTimer -= Time.deltaTime;
            if (m_energyDrinkAimTimer <= 0) {
                // EnergyDrinkAim 0 switches off the inaccuracy scaling in ShootAtTarget.
                EnergyDrinkAim = 0f;
            }
        }
        // Dart
        if (m_dartTimer > 0)
        {
            m_dartTimer -= Time.deltaTime;
            if (m_dartTimer <= 0)
            {
                // Dart, shamrock and broken mirror have no multiplier to reset; the timer reaching
                // zero already ends their effect.
                m_dartEffectHUD.TurnOff();
            }
        }
        // Shamrock
        if (m_shamrockTimer > 0)
        {
            m_shamrockTimer -= Time.deltaTime;
            if (m_shamrockTimer <= 0)
            {
                m_shamrockEffectHUD.TurnOff();
            }
        }
        // BrokenMirror
        if (m_brokenMirrorTimer > 0)
        {
            m_brokenMirrorTimer -= Time.deltaTime;
            if (m_brokenMirrorTimer <= 0)
            {
                m_brokenMirrorEffectHUD.TurnOff();
            }
        }
        // PhoneBook
        if (m_phoneBookTimer > 0)
        {
            m_phoneBookTimer -= Time.deltaTime;
            if (m_phoneBookTimer <= 0)
            {
                // XP multipliers return to 1 because they scale XP directly.
                PhonebookXPMultiplier = 1.0f;
                m_phoneBookEffectHUD.TurnOff();
            }
        }
        // Headstone
        if (m_headstoneTimer > 0)
        {
            m_headstoneTimer -= Time.deltaTime;
            if (m_headstoneTimer <= 0)
            {
                HeadstoneXPMultiplier = 1.0f;
                m_headstoneEffectHUD.TurnOff();
            }
        }
        // LightSwitch
        if (m_lightSwitchTimer > 0)
        {
            m_lightSwitchTimer -= Time.deltaTime;
            if (m_lightSwitchTimer <= 0)
            {
                LightSwitchXPMultiplier = 1.0f;
                // The light switch also resets the room lighting on expiry.
                LightingController.Instance.TurnOutTheLights(false);
                m_lightSwitchEffectHUD.TurnOff();
            }
        }
        // MagnifyingGlass
        if (m_magnifyingGlassTimer > 0)
        {
            m_magnifyingGlassTimer -= Time.deltaTime;
            if (m_magnifyingGlassTimer <= 0)
            {
                MagnifyingGlassXPMultiplier = 1.0f;
            }
        }
        // Teddybear
        if (m_teddybearTimer > 0)
        {
            m_teddybearTimer -= Time.deltaTime;
            if (m_teddybearTimer <= 0)
            {
                TeddybearXPMultiplier = 1.0f;
                m_teddybearEffectHUD.TurnOff();
            }
        }

        // Scale
        if (m_scaleTimer > 0)
        {
            // Nothing happens at zero here; the scale is reset by CheckForEndingScaleEffect.
            m_scaleTimer -= Time.deltaTime;
        }
    }

    /// <summary>
    /// Called on room, floor and teleport entry: once the potion timer has run out, both axes
    /// return to m_initialScale and ScaleEffect is cleared.
    /// </summary>
    void CheckForEndingScaleEffect()
    {
        if (ScaleEffect && m_scaleTimer <= 0)
        {
            ScaleEffect = false;
            transform.localScale = new Vector3(m_initialScale, m_initialScale, 1.0f);
        }
    }
    #endregion
    #endregion
}
