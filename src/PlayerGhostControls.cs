/*
 * Runs a second, optional player character as a state machine. Each Update applies any pending
 * m_nextState through DoChangeState, which runs the old state's stop handler and then the new
 * state's start handler, and then runs the current state's update handler. Handlers and the public
 * Start/End methods and TakeHit only write m_nextState, so a change takes effect on the following
 * frame and restarts m_stateTimer at zero. Update handlers fill m_moveOffset, which FixedUpdate
 * clamps to a viewport region and then to the current room before moving the rigidbody.
 */
using DG.Tweening;
using Rewired;
using UnityEngine;

/// <summary>
/// Only one instance is kept: Awake registers the first in Instance and destroys any later copy's
/// whole GameObject.
/// </summary>
public class PlayerGhostControls : PlayerBase
{
    /// <summary>
    /// PS_none means the character is hidden and inert, waiting for a hold-to-spawn input; the
    /// transition states stop FixedUpdate from moving the body.
    /// </summary>
    public enum PlayerGhostState
    {
        PS_none,

        PS_spawning,
        PS_incontrol,
        PS_despawning,

        PS_beingsucked,
        PS_enteringvacuum,

        PS_trapped,

		PS_roomtransition,
        PS_floortransition,

        PS_dazed,
	}

    public static PlayerGhostControls Instance;

	[Space(10)]
	[Header("General")]
	[Tooltip("The size boundary of the character used by movement to tell how close to the room walls it can get")]
    public Vector2 m_boundaryMin;
    public Vector2 m_boundaryMax;
    [Tooltip("The size boundary of the character used by movement to tell how close to the camera edge it can get")]
    public Vector2 m_cameraBoundaryMin;
    public Vector2 m_cameraBoundaryMax;

    [Tooltip("Colours used for capture anims")]
    public Color m_mainColour;
    public Color m_darkColour;

    public PlayerTwoHUD m_HUD;

    [Space(5)]
    public float m_spawnHoldButtonTime;
    public float m_despawnHoldButtonTime;

    [Tooltip("How long does the player stay dazed for?")]
    public float m_dazedTime = 5.0f;
    /// <summary>
    /// Seconds of invincibility given when leaving the dazed state; UpdateInvincibility counts it
    /// down only while in control.
    /// </summary>
    public float m_invincibilityTimer = 5.0f;
    /// <summary>
    /// Length of the knockback TakeHit applies along the direction from the hit source to the
    /// hitbox.
    /// </summary>
    public float m_knockbackScaler = 5.0f;

    [Space(10)]
    [Header("Movement")]
	public Vector2 m_inputDeadzone;
	[Range(0.0f, 2.0f)]
	public float m_moveLerp;

	[Space(10)]
	[Header("Combat")]
	[Tooltip("What projectile do I shoot?")]
	public int _shotPrefab;
	public float m_timeBetweenShots;
	/// <summary>
	/// Largest random deviation in degrees, applied on either side of the aim angle for each shot.
	/// </summary>
	public float m_gunAimAccuracy;
	/// <summary>
	/// Distance from the fire location to the target point given to the projectile manager.
	/// </summary>
	public float m_shootMagnitude;
    [Tooltip("Where does the player shoot from?")]
    public Transform[] m_fireLocation;

    public DazedStars m_dazedStars;

    // Capture anims
    [Tooltip("Prefab when Beryl gets caught by Hector")]
    public GhostKillExplosion m_capturePrefab;

    // Capture escaping
	[Space(10)]
	[Header("Capture")]
	public float m_escapeValuePerTap = 10f;
    public float m_targetEscapeValue = 80f;
    public float m_escapeValueDecay = 0.25f;

    // Post-escape should be immune to capturing
    public float m_escapeCaptureImmunity = 3.0f;

    public GameObject m_escapeEffectPrefab;
    public float m_escapePushAmount;

    // Debug
    [Space(10)]
    [Header("Debug (Private)")]
	
	[SerializeField]
	private Enemy m_aimAssistEnemy;

	[SerializeField]
	private PlayerGhostState m_currentState;
	/// <summary>
	/// Pending state. Update compares it against m_currentState and applies any difference at the
	/// start of the next frame.
	/// </summary>
	private PlayerGhostState m_nextState;
	/// <summary>
	/// Seconds spent in the current state. It is zeroed on every change and advanced only on frames
	/// without one, so the first frame of a state reads 0.
	/// </summary>
	private float m_stateTimer;
	
	private SpriteRenderer m_shadow;
    private SFLight m_sfLight;
	private Rigidbody2D m_rigidBody;
	private Transform m_centreBody;
	private Light m_light;
	private Collider2D m_collider2D;
	private Suckable m_suckable;

    private float m_lightIntensity;

    private Player m_player;

    public PlayerGhostState State { get { return m_currentState; } }

	public bool Firing { get; private set; }

    public bool ShouldExist { get; private set; }

    public Vector2 CentreBody { get { return m_centreBody.position; } }

	private float m_timeSinceLastShot;

    /// <summary>
    /// World-space camera clamp bounds, recomputed each FixedUpdate from the viewport fractions.
    /// </summary>
    private Vector2 m_cameraWorldMinBound;
	private Vector2 m_cameraWorldMaxBound;

    private Vector2 m_roomEntryPoint;
    /// <summary>
    /// Keeps a room transition from repositioning the character again once a placement has
    /// succeeded.
    /// </summary>
    private bool m_repositionedAfterTransition;

    /// <summary>
    /// Shared by the spawn hold (PS_none) and the despawn hold (in control); it is zeroed whenever
    /// either button is released.
    /// </summary>
    private float m_spawnIntentTimer;
    float m_escapeValue;
    /// <summary>
    /// Floor the escape value never decays below; it rises to 66% of the highest escape value
    /// reached.
    /// </summary>
    float m_minEscapeValue;

    public Vector2 FireLocation { get { return m_fireLocation[m_playerAnimationController.direction].position; } }
    public Transform FireLocationTransform { get { return m_fireLocation[m_playerAnimationController.direction]; } }

    private Vector3 m_shadowOriginalSize;
    private float m_shadowOriginalAlpha;

    public bool UsingController { get; private set;}

    private SpeechBubble mySpeechBubble;
	
	/// <summary>
	/// While positive, suction is ignored in the in-control state, so a freshly escaped character
	/// cannot be captured again straight away.
	/// </summary>
	private float m_escapeImmunityTimer;

    private void Awake()
	{
		if (Instance
			&& Instance != this)
		{
			// DestroyImmediate removes the duplicate at once, and the early return keeps it from
			// overwriting Instance.
			DestroyImmediate(gameObject);
			return;
		}

		Instance = this;
    }

    private void Start()
	{
		// Child objects are looked up by name, so renaming any of these children makes the
		// following GetComponent calls fail.
		m_centreBody = transform.Find("centreBody");
		m_shadow = transform.Find("shadow").GetComponent<SpriteRenderer>();
        m_sfLight = transform.Find("GeneralPlayerLight").GetComponent<SFLight>();
		m_playerAnimationController = transform.Find("spine").GetComponent<PlayerAnimationController>();
        m_rigidBody = GetComponent<Rigidbody2D>();
		m_light = transform.Find("light").GetComponent<Light>();
		m_collider2D = GetComponent<Collider2D>();
		m_suckable = transform.Find("suckable").GetComponent<Suckable>();
		m_hitbox = transform.Find("hitbox").GetComponent<PlayerHitbox>();

		m_camera = CameraMover.Instance.m_camera;

        m_dazedStars.SetTarget(m_dazedStars.transform.parent);
        m_dazedStars.SetVisible(false);

        m_lightIntensity = m_light.intensity;

        m_shadowOriginalSize = m_shadow.transform.localScale;
        m_shadowOriginalAlpha = m_shadow.color.a;

        // Runs the stop handler of whatever m_currentState holds, which is PS_none unless set
        // otherwise in the inspector, and then OnStartNone. This leaves the character hidden with
        // the HUD reset.
        DoChangeState(PlayerGhostState.PS_none);

        UsingController = true;
    }

    private void Update()
	{
        if (m_player == null)
        {
            // The input player is fetched lazily each frame until the input system provides one.
            // Until then the character is asked to despawn, which does nothing if it is already
            // none or despawning.
            if (ReInput.players != null)
            {
                m_player = ReInput.players.GetPlayer(m_playerIndex);
            }
            if (m_player == null)
            {
                StartDespawning();
            }
	    }

        // In menus the whole frame is skipped, so state changes, timers and input are all frozen.
        if (GameGlobals.Instance.InAnyMenu())
		{
			return;
		}

		if (m_nextState != m_currentState)
		{
			DoChangeState(m_nextState);
		}
		else
		{
			m_stateTimer += Time.deltaTime;
		}

		// Cleared before the state handlers so that only a state that moves the character leaves
		// an offset for FixedUpdate.
		m_moveOffset = Vector2.zero;

		switch (m_currentState)
		{
            //-------------------------NONE
            case PlayerGhostState.PS_none:
				OnUpdateNone();
				break;

            case PlayerGhostState.PS_spawning:
                OnUpdateSpawning();
                break;
            case PlayerGhostState.PS_incontrol:
                OnUpdateInControl();
                break;
            case PlayerGhostState.PS_despawning:
                OnUpdateDeSpawning();
                break;

            case PlayerGhostState.PS_beingsucked:
				OnUpdateBeingSucked();
				break;

			case PlayerGhostState.PS_enteringvacuum:
				OnUpdateEnteringVacuum();
				break;

			case PlayerGhostState.PS_trapped:
				OnUpdateTrapped();
				break;
            //-------------------------ROOM TRANSITION
            case PlayerGhostState.PS_roomtransition:
                OnUpdateRoomTransition();
                break;
            //-------------------------FLOOR TRANSITION
            case PlayerGhostState.PS_floortransition:
                OnUpdateFloorTransition();
                break;
            //-------------------------DAZED
            case PlayerGhostState.PS_dazed:
                OnUpdateDazed();
                break;
        }

		// Runs after the state handler, so invincibility granted by OnStopDazed starts counting on
		// the same frame.
		UpdateInvincibility();
	}

	private void FixedUpdate()
	{
		// In these states the body is not driven, which lets transitions and placement code set
		// transform.position directly.
		if (m_currentState == PlayerGhostState.PS_none
            || m_currentState == PlayerGhostState.PS_roomtransition
            || m_currentState == PlayerGhostState.PS_floortransition)
        {
            return;
        }

		m_cameraWorldMinBound = m_camera.ViewportToWorldPoint(new Vector3(m_cameraBoundaryMin.x, m_cameraBoundaryMin.y, m_camera.nearClipPlane));
		m_cameraWorldMaxBound = m_camera.ViewportToWorldPoint(new Vector3(m_cameraBoundaryMax.x, m_cameraBoundaryMax.y, m_camera.nearClipPlane));

		// The offset is applied once and then zeroed, so a second FixedUpdate in the same frame
		// adds no further movement. The camera clamp is applied first and the room clamp second,
		// so the room boundary wins where the two disagree.
		Vector2 pos_move = (Vector2)transform.position + m_moveOffset;

		pos_move = new Vector2()
		{
			x = Mathf.Clamp(pos_move.x, m_cameraWorldMinBound.x, m_cameraWorldMaxBound.x),
			y = Mathf.Clamp(pos_move.y, m_cameraWorldMinBound.y, m_cameraWorldMaxBound.y),
		};
        Room currentRoom = GameGlobals.Instance.Building.CurrentFloor.CurrentRoom;
        Vector2 newPos = currentRoom.ClampToRoom(pos_move, m_boundaryMin.x, m_boundaryMin.y, m_boundaryMax.x, m_boundaryMax.y);
        m_rigidBody.MovePosition(newPos);
        m_moveOffset = Vector2.zero;
    }

	//-------------------------NONE

	private void OnStartNone()
	{
		m_shadow.enabled = false;
        m_sfLight.enabled = false;

        // A zero-duration tween switches the light off immediately.
        m_light.DOIntensity(0, 0);

        m_playerAnimationController.FadeColour(Color.white.SetAlpha(0), 1.0f, 0);

        m_collider2D.enabled = false;

        ShouldExist = false;

        m_spawnIntentTimer = 0.0f;
   
        // Resets the HUD bar so that full equals the spawn hold time.
        m_HUD.Reset(m_spawnHoldButtonTime);
    }

	private void OnUpdateNone()
	{
        if (m_player != null)
        {
            // Spawning is only possible while the main player is in control; otherwise the hold
            // timer keeps its value untouched.
            if (PlayerControls.Instance.State == PlayerControls.PlayerState.PS_incontrol)
            {
                if (m_player.GetButton("UISubmit"))
                {
                    m_spawnIntentTimer += Time.deltaTime;

                    // With a hold time of 1 at 60 fps, about 60 held frames trigger StartSpawning.
                    // The HUD still shows the timer this frame because the state only changes next
                    // frame.
                    if (m_spawnIntentTimer >= m_spawnHoldButtonTime)
                    {
                        StartSpawning();
                    }

                    m_HUD.SetValue(m_spawnIntentTimer, false);
                }
                else
                {
                    m_spawnIntentTimer = 0.0f;
                    m_HUD.Visible(false);
                }
            }
        }
    }

    private void OnStopNone()
    {
        // The HUD is shown with its bar off whenever the character leaves PS_none.
        m_HUD.Visible(true);
        m_HUD.TurnBarOn(false);
    }



    //-------------------------SPAWNING

	private void OnStartSpawning()
	{
        // The fades, light and shadow tweens run over 0.5 s, so the character reappears while the
        // spawn animation plays.
        m_playerAnimationController.FadeColour(Color.white, 1.0f, 0);

        m_light.DOIntensity(m_lightIntensity, 0.5f);
        m_sfLight.enabled = true;

        m_collider2D.enabled = true;
        m_shadow.enabled = true;

        m_shadow.transform.localScale = Vector3.zero;
        m_shadow.transform.DOScale(m_shadowOriginalSize, 0.5f);

        m_shadow.color = m_shadow.color.SetAlpha(0.0f);
        m_shadow.DOFade(m_shadowOriginalAlpha, 0.5f);

        // Tries a random point within 80 units of the main player, snapped to the navmesh; if that
        // fails, the character spawns where it last was.
        PlaceInSafePointAroundLocation(PlayerControls.Instance.transform.position, 80);

        // Picks 90 when the main player is at a smaller x than this character and -90 otherwise;
        // 90 corresponds to the +x direction in the Atan2(x, y) convention used below.
        if (PlayerControls.Instance.transform.position.x < transform.position.x)
		{
			m_aimAngle = 90;
		}
		else
		{
			m_aimAngle = -90;
		}

		m_playerAnimationController.Aim(m_aimAngle);

		m_playerAnimationController.Spawn();

        GameObject.Instantiate(m_escapeEffectPrefab, transform.position, transform.rotation);
        ShockwaveManager.Instance.CreateShockwave(transform.position, 0.15f, 2f, 15f, 0.025f);

        AudioManager.Instance.PlayMentorSpawn(transform.position);
    }

    private void OnUpdateSpawning()
    {
        // Control is handed over only after the spawn animation reports it has finished.
        if (m_playerAnimationController.SpawnAnimationFinished)
        {
            m_nextState = PlayerGhostState.PS_incontrol;
        }
    }

    private void OnStopSpawning()
    {
        m_shadow.enabled = true;

        MakeSpeechBubble(SpeechBubble.SpeechType.ST_BerylSpawn);
    }

    //-------------------------IN CONTROL

    private void OnStartInControl()
    {
        m_spawnIntentTimer = 0.0f;
        // The HUD bar now measures the UICancel despawn hold instead of the spawn hold.
        m_HUD.Reset(m_despawnHoldButtonTime);
    }

    private void OnUpdateInControl()
    {
        // While immunity is counting down, the suction check is skipped entirely, so the character
        // cannot be captured during that window.
        if (m_escapeImmunityTimer > 0f)
        {
            m_escapeImmunityTimer -= Time.deltaTime;
        }
        else if(m_suckable.BeingSucked)
		{
            Debug.Log("I see you're being sucked, mate");
			m_nextState = PlayerGhostState.PS_beingsucked;
			return;
		}

		float inX = m_player.GetAxis("Move Horizontal");
		float inY = m_player.GetAxis("Move Vertical");

		Vector2 input = Vector2.zero;

		input = new Vector2()
		{
			x = AWUtils.CutDeadzone(inX, m_inputDeadzone.x),
			y = AWUtils.CutDeadzone(inY, m_inputDeadzone.y),
		};

		// Movement is detected from the raw axes rather than the deadzone-cut values.
		bool readInput = !AWUtils.IsDeadzone(inX, m_inputDeadzone.x) || !AWUtils.IsDeadzone(inY, m_inputDeadzone.y);

		float aimX = 0;
		float aimY = 0;

        UsingController = true;

        // Aim axes are read only for a joystick. Keyboard or mouse switches to mouse aiming, and
        // any other controller type leaves UsingController true with zero aim input.
        Controller lastController = m_player.controllers.GetLastActiveController();
        if (lastController != null)
        {
            if (lastController.type == ControllerType.Joystick)
            {
                aimX = m_player.GetAxis("Aim Horizontal");
                aimY = m_player.GetAxis("Aim Vertical");

                UsingController = true;
            }
            else if (lastController.type == ControllerType.Keyboard || lastController.type == ControllerType.Mouse)
            {
                UsingController = false;
            }
        }

        bool readAimInput = !AWUtils.IsDeadzone(aimX, m_inputDeadzone.x) || !AWUtils.IsDeadzone (aimY, m_inputDeadzone.y);

        bool shouldFire = false;

        Firing = false;

        // With the auto-aim-on-fire option, pushing the aim stick past the deadzone fires;
        // otherwise FirePrimary must be held.
        if (SaveManager.Save.Options.m_AutoAimOnFire && readAimInput)
        {
            Firing = true;

            shouldFire = true;
        }
        else if (m_player.GetButton("FirePrimary"))
        {
            Firing = true;

            shouldFire = true;
        }

        if (!Firing)
        {
            // Releasing fire drops the aim-assist target, so the next press picks a new one.
            m_aimAssistEnemy = null;
        }

        if (UsingController)
        {
            if (readAimInput)
            {
                // Atan2(x, y) measures degrees clockwise from up. For example, a stick pushed
                // right (1, 0) gives 90 and one pushed down (0, -1) gives 180.
                m_aimAngle = Mathf.Atan2(aimX, aimY) * Mathf.Rad2Deg;
            }
            else if (m_aimAssistEnemy == null)
            {
                // Without aim input or a locked target, the move direction sets the aim; if there
                // is no input either, the last angle is kept.
                if (readInput)
                {
                    m_aimAngle = Mathf.Atan2(inX, inY) * Mathf.Rad2Deg;
                }
            }
        }
        else
        {
            Vector2 lookAtMousePos = m_camera.ScreenToWorldPoint(Input.mousePosition);
            Vector2 lookAtMemPos;

            // Past 150 units from the body, aim is measured from the current fire location instead
            // of the body centre.
            if (Vector2.Distance(lookAtMousePos, m_centreBody.position) > 150)
            {
                // This is to account for POV of character shooting body vs the mouse
                lookAtMemPos = new Vector2(lookAtMousePos.x - FireLocation.x, lookAtMousePos.y - FireLocation.y).normalized;
            }
            else
            {
                lookAtMemPos = new Vector2(lookAtMousePos.x - m_centreBody.position.x, lookAtMousePos.y - m_centreBody.position.y).normalized;
            }

            m_aimAngle = Mathf.Atan2(lookAtMemPos.x, lookAtMemPos.y) * Mathf.Rad2Deg;
        }

        if (UsingController)
		{
			if (m_aimAssistEnemy != null)
            {
                if (Vector2.Distance(m_aimAssistEnemy.AimHerePoint.position, m_centreBody.position) > 150)
                {
                    // Only doing this for beyond Beryl's reach to sync with the anim
                    m_aimAngle = EnemyManager.Instance.ProcessAutoAim(FireLocation, m_aimAngle, m_aimAssistEnemy, out m_aimAssistEnemy);

                }
                else
                {
                    m_aimAngle = EnemyManager.Instance.ProcessAutoAim(m_centreBody.position, m_aimAngle, m_aimAssistEnemy, out m_aimAssistEnemy);
                }
            }
            else
            {
                m_aimAngle = EnemyManager.Instance.ProcessAutoAim(m_centreBody.position, m_aimAngle, m_aimAssistEnemy, out m_aimAssistEnemy);
            }	
		}

		// Wraps the angle into -180..180; for example 190 becomes -170. One correction on each
		// side covers any angle that started within one turn of that range.
		if (m_aimAngle > 180)
		{
			m_aimAngle = m_aimAngle - 360;
		}
		if (m_aimAngle < -180)
		{
			m_aimAngle = m_aimAngle + 360;
		}

		m_playerAnimationController.Aim(m_aimAngle);

        m_playerAnimationController.Firing(Firing);
        
        if (shouldFire)
		{
			// ShootAtTarget itself enforces the cooldown, so holding fire gives one shot per
			// m_timeBetweenShots.
			ShootAtTarget();
		}

		if (m_timeSinceLastShot > 0)
		{
			m_timeSinceLastShot -= Time.deltaTime;
		}

		float speed = m_moveSpeed;

        // Eases the direction from last frame's value toward the normalized input, which smooths
        // both acceleration and turning.
        Vector2 currentMove = Vector2.Lerp(m_lastFrameMove, input.normalized, m_moveLerp * Time.deltaTime);
        m_lastFrameMove = currentMove;

        m_moveOffset = currentMove * speed;

        // Walk or Idle is chosen from the raw input, not the smoothed move, so Idle can play while
        // the character is still gliding to a stop.
        if (input.normalized.sqrMagnitude != 0)
		{
			m_playerAnimationController.Walk(m_moveOffset);
        }
		else
		{
			m_playerAnimationController.Idle();
        }

        if (m_player != null)
        {
            if (PlayerControls.Instance.State == PlayerControls.PlayerState.PS_incontrol)
            {
                if (m_player.GetButton("UICancel"))
                {
                    m_spawnIntentTimer += Time.deltaTime;

                    if (m_spawnIntentTimer >= m_despawnHoldButtonTime)
                    {
                        StartDespawning();
                    }

                    m_HUD.SetValue(m_spawnIntentTimer, false);
                }
                else
                {
                    m_spawnIntentTimer = 0.0f;
                    m_HUD.TurnBarOn(false);
                }
            }
            else
            {
                // When the main player is not in control the despawn hold is cancelled and must be
                // started again.
                m_spawnIntentTimer = 0.0f;
                m_HUD.TurnBarOn(false);
            }
        }
    }

    private void OnStopInControl()
    {
        m_HUD.TurnBarOn(false);
    }

    //-------------------------DESPAWNING

    private void OnStartDeSpawning()
    {
        AudioManager.Instance.PlayMentorDespawn(transform.position);

        // Every fade here lasts 0.5 s, matching the 0.5 s wait in OnUpdateDeSpawning before the
        // state returns to none.
        m_playerAnimationController.FadeColour(Color.white.SetAlpha(0), 0.5f, 0);
        m_light.DOIntensity(0, 0.5f);

        m_shadow.transform.DOScale(Vector3.zero, 0.5f);
        m_shadow.DOFade(0.0f, 0.5f);
        m_sfLight.enabled = false;

        m_HUD.Visible(false);

        // The collider is disabled at once, so hits and suction contact stop during the fade.
        m_collider2D.enabled = false;

        MakeSpeechBubble(SpeechBubble.SpeechType.ST_BerylDespawn);
    }

    private void OnUpdateDeSpawning()
    {
        if (m_stateTimer >= 0.5f)
        {
            m_nextState = PlayerGhostState.PS_none;
        }
    }

    private void OnStopDeSpawning()
    {
        m_shadow.enabled = false;
    }

    //-------------------------BEING SUCKED

    private void OnStartBeingSucked()
	{
        SetSideOnAngle();

		m_playerAnimationController.Sucked ();
	}

	private void OnUpdateBeingSucked()
	{
		// If suction stops before arrival, control returns straight away.
		if (!m_suckable.BeingSucked)
		{
            Debug.Log("SHIT I'M NOT BEING SUCKED");
            m_nextState = PlayerGhostState.PS_incontrol;

			return;
		}

		// Retargeted every frame because the vacuum's start point moves with the main player.
		m_destinationPoint = PlayerControls.Instance.Vacuum.StartPoint;

        if (m_destinationPoint.x < transform.position.x)
		{
			m_aimAngle = 90;
		}
		else
		{
			m_aimAngle = -90;
		}

        SetSideOnAngle();

        // MoveToDestinationPoint returns true on arrival, which starts the final capture stage.
        if (MoveToDestinationPoint(false))
		{
			m_nextState = PlayerGhostState.PS_enteringvacuum;
		}
	}



	private void OnStopBeingSucked()
	{
	}

	private void OnStartEnteringVacuum()
	{
        SetSideOnAngle();

        m_playerAnimationController.SuckedFinal();

        AudioManager.Instance.PlayMentorSuckup(transform.position);
    }

	private void OnUpdateEnteringVacuum()
	{
		// Pinned to the vacuum each frame until the capture animation finishes.
		transform.position = PlayerControls.Instance.Vacuum.StartPoint;

		if (m_playerAnimationController.CaptureAnimationFinished)
		{
			m_nextState = PlayerGhostState.PS_trapped;
		}
	}

	private void OnStopEnteringVacuum()
	{
    }

    //-------------------------TRAPPED
    private void OnStartTrapped()
	{
        TurnOffSpeech();

		GhostKillExplosion explosion = Instantiate(m_capturePrefab, transform.position, transform.rotation);

		explosion.m_mainColour = m_mainColour;
		explosion.m_darkColour = m_darkColour;

		ShockwaveManager.Instance.CreateShockwave(transform.position, 0.2f, 2f, 20f, 0.02500f);
		
		m_light.enabled = false;
		m_shadow.enabled = false;
        m_sfLight.enabled = false;

        m_collider2D.enabled = false;

		// The escape value and its floor both restart at zero for each capture, and the HUD bar's
		// full value becomes the target.
		m_escapeValue = 0;
        m_minEscapeValue = 0;


        m_HUD.Reset(m_targetEscapeValue);

		StatManager.Instance.RegisterBerylCapture();
    }

    private void OnUpdateTrapped()
	{
        if (m_player.GetButtonDown("UISubmit"))
        {
            m_escapeValue += m_escapeValuePerTap;
            // Example with the defaults: after 5 presses the value is 50 and the floor is 33.
            // Without presses it then drains about (50 - 33) * 0.25 per second at first, slowing
            // as it nears 33, and never dropping below it. Eight quick presses reach 80 and free
            // the character.
            m_minEscapeValue = Mathf.Max(m_minEscapeValue, m_escapeValue * 0.66f);

			if (m_escapeValue >= m_targetEscapeValue)
			{
				m_nextState = PlayerGhostState.PS_incontrol;
			}

            m_HUD.SetValue(m_escapeValue, true);
        }
        else if (m_escapeValue > m_minEscapeValue)
        {
            m_escapeValue -= (m_escapeValue - m_minEscapeValue) * m_escapeValueDecay * Time.deltaTime;

            m_HUD.SetValue(m_escapeValue, true);

		}
    }

    private void OnStopTrapped()
    {
        // Runs whenever the character leaves the trapped state. It restores visibility and
        // collision, moves the character to the main player's escape position and hits the main
        // player with no lives lost.
        m_HUD.TurnBarOn(false);

        m_light.enabled = true;
		m_shadow.enabled = true;
        m_sfLight.enabled = true;

        m_collider2D.enabled = true;

        transform.position = PlayerControls.Instance.BerylEscapePosition();

		ShockwaveManager.Instance.CreateShockwave(transform.position, 0.3f, 3f, 20f, 0.02500f);

		PlayerControls.Instance.TakeHit(gameObject, false, 0, false);

        GameObject.Instantiate(m_escapeEffectPrefab, transform.position, transform.rotation);

        MakeSpeechBubble(SpeechBubble.SpeechType.ST_BerylEscape);
        AudioManager.Instance.PlayMentorEscape(transform.position);

		// Starts the window during which OnUpdateInControl ignores suction.
		m_escapeImmunityTimer = m_escapeCaptureImmunity;
	}

    //-------------------------ROOM TRANSITION

    private void OnStartRoomTransition()
    {
        m_repositionedAfterTransition = false;
    }

    private void OnUpdateRoomTransition()
    {
        // Placement near the entry point is retried each frame until it succeeds once; after that
        // the character copies the main player's aim.
        if (!m_repositionedAfterTransition && PlaceInSafePointAroundLocation(m_roomEntryPoint, 80))
        {
            m_repositionedAfterTransition = true;

            m_aimAngle = PlayerControls.Instance.AimAngle;
            m_playerAnimationController.Aim(m_aimAngle);
        }
    }

    private void OnStopRoomTransition()
    {
    }

    //-------------------------FLOOR TRANSITION

    private void OnStartFloorTransition()
	{
	}

	private void OnUpdateFloorTransition()
	{
	}

	private void OnStopFloorTransition()
	{
        // A single placement attempt with a wider 200-unit radius around the main player is made
        // when the floor transition ends.
        if (PlaceInSafePointAroundLocation(PlayerControls.Instance.transform.position, 200))
        {
            m_repositionedAfterTransition = true;

            SetSideOnAngle();
        }
    }

    //-------------------------DAZED

    private void OnStartDazed()
    {
        if (m_dazedStars)
        {
            m_dazedStars.SetVisible(true);
        }

        SetSideOnAngle();

        m_playerAnimationController.Dazed();
    }

    private void OnUpdateDazed()
    {
        // Being dazed gives no suction immunity, so a dazed character can be pulled in.
        if (m_suckable.BeingSucked)
        {
            Debug.Log("I see you're being sucked, mate");
            m_nextState = PlayerGhostState.PS_beingsucked;
            return;
        }

        if (m_stateTimer >= m_dazedTime)
        {
            m_nextState = PlayerGhostState.PS_incontrol;
        }
    }

    private void OnStopDazed()
    {
        // Runs on every exit from dazed, including into PS_beingsucked. The invincibility timer,
        // however, only counts down while in control.
        Invincible = true;
        m_invincibleTimer = m_invincibilityTimer;

        m_playerAnimationController.StartFlashing();

        if (m_dazedStars)
        {
            m_dazedStars.SetVisible(false);
        }
    }

    //-------------------------EXTRA

    public void StartSpawning()
    {
        // Only a hidden character can start spawning; ShouldExist is set at once so transition
        // requests are honoured during the spawn.
        if (m_currentState == PlayerGhostState.PS_none)
        {
            ShouldExist = true;
            m_nextState = PlayerGhostState.PS_spawning;
        }
    }

    public void StartDespawning()
	{
		// Repeated requests while already despawning or hidden are ignored.
		if (m_currentState != PlayerGhostState.PS_none &&
            m_currentState != PlayerGhostState.PS_despawning)
        {
            ShouldExist = false;
            m_nextState = PlayerGhostState.PS_despawning;
		}
	}

    public void StartRoomTransition(Vector2 RoomEntryPoint)
    {
        // Transition requests are ignored while the character is not meant to exist; otherwise
        // they override any pending state.
        if (!ShouldExist)
        {
            return;
        }

        m_roomEntryPoint = RoomEntryPoint;
        m_nextState = PlayerGhostState.PS_roomtransition;
    }

    public void EndRoomTransition()
    {
        if (!ShouldExist)
        {
            return;
        }

        m_nextState = PlayerGhostState.PS_incontrol;
    }

    public void StartFloorTransition()
    {
        if (!ShouldExist)
        {
            return;
        }

		m_nextState = PlayerGhostState.PS_floortransition;
	}

	public void EndFloorTransition()
	{
        if (!ShouldExist)
        {
            return;
        }

		m_nextState = PlayerGhostState.PS_incontrol;
	}

    public override bool TakeHit(GameObject go, bool HurtPlayer, int LivesToLose, bool CanKill)
    {
        // Hits are only accepted while in control and not invincible; every other state ignores
        // them and returns false.
        if (godModeOn)
            return false;
        if (Invincible)
            return false;
        if (m_currentState != PlayerGhostState.PS_incontrol)
            return false;

        // Pushes away from the hit source. For example, a hitbox at (10, 0) hit from (0, 0) with a
        // scaler of 5 moves 5 units along +x. Translate moves the transform directly rather than
        // through the rigidbody.
        Vector2 knockBack = (m_hitbox.Position() - (Vector2)go.transform.position).normalized * m_knockbackScaler;

        transform.Translate(knockBack);

        m_nextState = PlayerGhostState.PS_dazed;

        return true;
    }
    /// <summary>
    /// This character ignores holes, doors, elevators and pickups.
    /// </summary>
    public override void InAHole(GameObject go)
	{
	}

	public override void EnteringDoor(GameObject go)
	{
	}

	public override void EnteringElevator(GameObject go)
	{
	}

	public override void OnTouchPickup(GameObject go)
	{
	}

    public void MakeSpeechBubble(SpeechBubble.SpeechType Type)
    {
        // A new bubble is not spawned while an earlier one is still active.
        if (mySpeechBubble && mySpeechBubble.gameObject.activeSelf)
        {
            return;
        }
        mySpeechBubble = SpeechBubbleManager.Instance.SpawnBubble(transform, new Vector2(10f, 60f), Type, Color.white);
    }

    public void TurnOffSpeech()
    {
        if (mySpeechBubble)
        {
            mySpeechBubble.SwitchOff();
            return;
        }
    }

	private void DoChangeState(PlayerGhostState newState)
	{
        // Within the stop and start handlers, m_currentState still holds the old state.
        Debug.Log("[DoChangeState] GhostPlayer state switch from " + m_currentState.ToString() + " to " + newState.ToString());
        // Stop
        switch (m_currentState)
		{
			case PlayerGhostState.PS_none:
				OnStopNone();
				break;

			case PlayerGhostState.PS_spawning:
				OnStopSpawning();
				break;

			case PlayerGhostState.PS_incontrol:
				OnStopInControl();
				break;

			case PlayerGhostState.PS_despawning:
				OnStopDeSpawning();
				break;

			case PlayerGhostState.PS_beingsucked:
				OnStopBeingSucked();
				break;
			
			case PlayerGhostState.PS_enteringvacuum:
				OnStopEnteringVacuum();
				break;

			case PlayerGhostState.PS_trapped:
				OnStopTrapped();
				break;

            case PlayerGhostState.PS_roomtransition:
                OnStopRoomTransition();
                break;

            case PlayerGhostState.PS_floortransition:
				OnStopFloorTransition();
				break;

			case PlayerGhostState.PS_dazed:
				OnStopDazed();
				break;
		}

		// Start
		switch (newState)
		{
            case PlayerGhostState.PS_none:
                OnStartNone();
                break;

            case PlayerGhostState.PS_spawning:
                OnStartSpawning();
                break;

            case PlayerGhostState.PS_incontrol:
                OnStartInControl();
                break;
            case PlayerGhostState.PS_despawning:
                OnStartDeSpawning();
                break;

            case PlayerGhostState.PS_beingsucked:
				OnStartBeingSucked();
				break; 
			
			case PlayerGhostState.PS_enteringvacuum:
				OnStartEnteringVacuum();
				break;

			case PlayerGhostState.PS_trapped:
				OnStartTrapped();
				break;

            case PlayerGhostState.PS_roomtransition:
                OnStartRoomTransition();
                break;

            case PlayerGhostState.PS_floortransition:
				OnStartFloorTransition();
				break;

			case PlayerGhostState.PS_dazed:
				OnStartDazed();
				break;
		}

		// Setting m_nextState here discards any state request made inside the handlers above, so a
		// start handler cannot chain into another state.
		m_currentState = m_nextState = newState;
		m_stateTimer = 0;
	}

	private void ShootAtTarget()
	{
		if (m_timeSinceLastShot > 0)
		{
			return;
		}

		// Converts the clockwise-from-up aim into a counter-clockwise-from-+x angle for Cos and
		// Sin, plus random spread. Aim 0 gives 90, which points up, and aim 90 gives 0, which
		// points along +x.
		float val = -m_aimAngle + Random.Range(-m_gunAimAccuracy, m_gunAimAccuracy) + 90;

		Vector2 Origin = FireLocation;
		Vector2 ShootTarget = Origin;

		ShootTarget += new Vector2(
			Mathf.Cos(val * Mathf.Deg2Rad) * m_shootMagnitude, 
			Mathf.Sin(val * Mathf.Deg2Rad) * m_shootMagnitude);

		PlayerProjectileManager.Instance.Fire(Origin, ShootTarget, _shotPrefab, FireLocationTransform, m_playerIndex);

		m_timeSinceLastShot = m_timeBetweenShots;
    }

	private bool PlaceInSafePointAroundLocation(Vector2 Location, float MaxRadius)
	{
        Debug.Log("PlaceInSafePointAroundLocation " + Location);

		// Picks a random point within MaxRadius and snaps it to the navmesh within 100 units. A
		// failed snap is only logged, and the method returns false without moving the character
		// only when a coordinate is infinite.
		Vector2 spawnPos = Random.insideUnitCircle * MaxRadius + Location;

        Debug.Log("spawnPos " + spawnPos);

		if (!NavMeshUtils2D.ClosestPositionOnNavMesh(spawnPos, 100.0f, out spawnPos))
		{	
			Debug.LogWarning ("ClosestPositionOnNavMesh failed");
		}

        if (float.IsInfinity(spawnPos.x) || float.IsInfinity(spawnPos.y))
        {
			Debug.Log ("ClosestPositionOnNavMesh " + spawnPos);
            return false;
        }

        transform.position = spawnPos;
        return true;
    }

    private void UpdateInvincibility()
    {
        if (!GameGlobals.Instance.IsPlaying())
        return;

        // Invincibility time elapses only while playing and in control, so time spent in other
        // states does not shorten it.
        if (State != PlayerGhostState.PS_incontrol)
            return;

        if (m_invincibleTimer > 0)
        {
            m_invincibleTimer -= Time.deltaTime;
            if (m_invincibleTimer <= 0)
            {
                m_invincibleTimer = 0;
                Invincible = false;

                m_playerAnimationController.StopFlashing();
            }
        }
    }

    void SetSideOnAngle()
    {
        // Snaps the aim to the side it already faces: -30 becomes -90, and 0 or any positive angle
        // becomes 90.
        if (m_aimAngle >= 0)
        {
            m_aimAngle = 90;
        }
        else
        {
            m_aimAngle = -90;
        }

        m_playerAnimationController.Aim(m_aimAngle);
    }
}
