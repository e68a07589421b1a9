/*
 * Runs the shared idle logic for an enemy: it holds the current idle state with its timer and
 * animation-finished flag, and drives an optional NavMeshAgent2D found on the enemy or added by a
 * subclass. Start finds the Enemy and its animation controller and leaves the agent disabled.
 * IdleStarts sets IS_Idle, works out the agent speed from the enemy's modifiers and enables the
 * agent, and IdleEnds disables it again. Update turns the agent off while the game is not playing
 * and, on resume, turns it back on only if the pause was what switched it off. ProcessIdle, called
 * by the owner each idle frame, advances the state timer and disables an agent that seems stuck;
 * subclasses override State, ProcessIdle and the empty hooks to run their own state machines.
 */
using UnityEngine;
using UnityEngine.AI;

public class IdleBehaviour : MonoBehaviour
{
	/////////////////////////////////////////////////////////////////////////////////
	/// Defines a set of States used in various idle behaviours
	/// Certainly not all idle behaviours will use all of these states listed below
	/// Derived versions will just ignore values and may use their own list instead IF the State handling is overridden.
	/////////////////////////////////////////////////////////////////////////////////
    protected enum IdleState
    {
        IS_Not_Idle,
        IS_Idle,
        IS_Charge_Idle,
        IS_Charge_ChargeUp,
        IS_Charge_Charge,
        IS_Charge_End,
        IS_Move_Start,
        IS_Move_Moving,
        IS_Move_End,
		IS_HideStart,
		IS_Hide,
        IS_Reveal,
        IS_Attack_In,
        IS_Attack,
        IS_Attack_Out,
        IS_Retreat,
        IS_Recharge,
        IS_Wander,
        IS_Clippy_Bike_Idle,
        IS_Clippy_Bike_Begin_Charge,
        IS_Clippy_Bike_Charge,
        IS_Clippy_Bike_End,
        IS_Clippy_Atom_Idle,
        IS_Clippy_Atom_Charge,
        IS_Clippy_Atom_Flash,
        IS_Clippy_Atom_Explode,
        IS_Clippy_Atom_Post_Explode,
        IS_Clippy_Gun_Idle,
        IS_Clippy_Gun_Begin_Firing,
        IS_Clippy_Gun_Firing,
        IS_Clippy_Gun_End
    }

	/////////////////////////////////////////////////////////////////////////////////
	/// These are exposed purely for debugging
	/// and using Idle states outside of the class has been replaced
	/// with the use of overridable properties and member functions 
	/////////////////////////////////////////////////////////////////////////////////
	[Header("Generic Debug")]
	[SerializeField]
    protected IdleState _idleState = IdleState.IS_Not_Idle;
    /// <summary>
    /// Seconds spent in the current state; ProcessIdle adds deltaTime on each call and every State
    /// assignment sets it back to zero.
    /// </summary>
    [SerializeField]
    protected float _stateTimer = 0.0f;
    [SerializeField]
    protected float _stateTimerMax = 0.0f;

    protected Enemy _myEnemy;
    protected EnemyAnimationController _myEnemyAnimationController;
    protected Vector2 _storedPosition;
    /// <summary>
    /// Cleared by every State assignment, so a state that waits on an animation only moves on once
    /// AnimationFinished is set after that state began.
    /// </summary>
    protected bool _animationFinished;

    protected NavMeshAgent2D m_agent;
    /// <summary>
    /// _wasPaused marks that the pause transition was already handled; _pauseStoppedNavmesh records
    /// whether the agent was enabled at that moment, so resuming only re-enables an agent that the
    /// pause switched off.
    /// </summary>
    protected bool _wasPaused = false;
    protected bool _pauseStoppedNavmesh = false;
    /// <summary>
    /// Converts Enemy.Speed into agent speed: a Speed of 2 gives an agent speed of 100 before
    /// modifiers, and SetSpeed divides by it to convert back.
    /// </summary>
    public static float SPEED_TO_NAVAGENT_SPEED = 50;

    /// <summary>
    /// Position sampled every 3 seconds by ProcessIdle; if the enemy is still within 2 units of it
    /// at the next sample, the agent is disabled.
    /// </summary>
    [SerializeField]
    Vector2 _notMovingCheckPoint;
    [SerializeField]
    float _notMovingTimer;

	protected virtual IdleState State
    {
        get
        {
			return _idleState;
        }
        // Any assignment, even of the current state, restarts the timer and clears the animation
        // flag, so assigning the same state again is a way to restart it.
        set
        {
			_idleState = value;
            _stateTimer = 0;
            _animationFinished = false;
        }
    }

    public virtual bool AnimationFinished
    {
        get
        {
            return _animationFinished;
        }

        set
        {
            _animationFinished = value;
        }
    }

    protected virtual void Start()
    {
        // _myEnemy may already have been set by a subclass; otherwise it is looked up on this
        // GameObject.
        if (!_myEnemy)
        {
            _myEnemy = GetComponent<Enemy>();
        }

        if (_myEnemy && !_myEnemyAnimationController)
        {
            _myEnemyAnimationController = _myEnemy.AnimationController;
        }

        _myEnemy.CanBeInterruptedBySuck = true;

		m_agent = _myEnemy.GetComponent<NavMeshAgent2D>();
		if(m_agent)
		{
			// The agent stays off until IdleStarts or TurnAgent(true) enables it.
			m_agent.enabled = false;
		}
    }

	protected virtual void Update()
	{
		if( m_agent )
		{
			// Runs once per transition: the first non-playing frame stores whether the agent was
			// on and turns it off, and the first playing frame after that restores it.
			if( !GameGlobals.Instance.IsPlaying() )
			{
				if( !_wasPaused)
				{
					_pauseStoppedNavmesh = false;
					if( m_agent.enabled )
					{
						_pauseStoppedNavmesh = true;
						m_agent.enabled = false;
					}

					_wasPaused = true;
				}
			}
			else if( _wasPaused)
			{
				if( _pauseStoppedNavmesh)
				{
					m_agent.enabled = true;
				}

				_wasPaused = false;
			}
		}
	}

    public virtual void ProcessIdle()
    {
        _stateTimer += Time.deltaTime;

        if (m_agent && m_agent.enabled)
        {
            // Within 10 units of the destination, or while a ranged attack blocks movement, the
            // stuck check is skipped and its timer is not counted down.
            if (Vector2.Distance(m_agent.destination, transform.position) < 10)
            {
                return;
            }

            if (_myEnemy.IsRangedAttackBlockingMovement)
            {
                return;
            }

            // The timer starts at 0, so the first sample is taken at once; after that, moving less
            // than 2 units in 3 seconds disables the agent until something calls TurnAgent(true).
            _notMovingTimer -= Time.deltaTime;
            if (_notMovingTimer < 0)
            {
                _notMovingTimer = 3.0f;

                if (Vector2.Distance(_notMovingCheckPoint, transform.position) < 2)
                {
                    Debug.LogWarning("I think enemy " + gameObject.name + " isn't moving but should be, turning off navagent for a bit ");
                    m_agent.enabled = false;
                }
                _notMovingCheckPoint = transform.position;
            }
        }
    }

    public virtual void IdleStarts()
    {
        State = IdleState.IS_Idle;
        if (_myEnemyAnimationController)
        {
            _myEnemyAnimationController.IdleMove();
        }

        if(m_agent)
        {
            // Example: Speed 2 gives 100; an angry enemy with a multiplier of 1.5 gets 150; then
            // the slow factor and the global boost multiply in.
            m_agent.speed = _myEnemy.Speed * SPEED_TO_NAVAGENT_SPEED;
            if (_myEnemy.Angry)
            {
                m_agent.speed *= _myEnemy._angrySpeedMultiplier;
            }
            if (_myEnemy.Slowed)
            {
                m_agent.speed *= EnemyManager.Instance.m_slowedFactor;
            }
            m_agent.speed *= EnemyManager.Instance.EnemySpeedBoostMultiplier;
            TurnAgent(true);
        }
    }

    public virtual void IdleEnds()
    {
        State = IdleState.IS_Not_Idle;
        TurnAgent(false);

        _myEnemy.DisableHealthBar(false);
    }

    public virtual void CleanUp()
    {

    }

    public virtual void Hurt()
    {

    }

    public virtual void Hit()
    {

    }

    /// <summary>
    /// Adds and configures an agent only when none was found in Start; it is left disabled so a
    /// later TurnAgent call decides when it runs.
    /// </summary>
    protected virtual void CreateNavAgentIfNeeded()
    {
        if (!m_agent)
        {
            m_agent = _myEnemy.gameObject.AddComponent<NavMeshAgent2D>();
			_myEnemy.GrabNavMeshAgent();
			m_agent.speed = _myEnemy.Speed * SPEED_TO_NAVAGENT_SPEED;
            m_agent.angularSpeed = 120;
            m_agent.acceleration = 80;
            m_agent.stoppingDistance = 0;
            m_agent.autoBraking = true;
            m_agent.radius = 0.1f;
            m_agent.quality = ObstacleAvoidanceType.HighQualityObstacleAvoidance;
            m_agent.priority = 50;
            m_agent.autoRepath = true;

            m_agent.enabled = false;
        }
    }

    protected virtual void TurnAgent(bool On)
    {
        if (m_agent)
        {
            // ResetPosition is called on every switch, whether the agent is being turned on or
            // off.
            m_agent.ResetPosition();
            m_agent.enabled = On;
        }
    }

    /// <summary>
    /// Takes a speed already in agent units and writes Enemy.Speed back in enemy units, e.g. 100
    /// gives Speed 2. Unlike IdleStarts, the caller supplies the angry multiplier, and every
    /// multiplier also scales acceleration. m_agent must already be set.
    /// </summary>
    protected void SetSpeed(float speedValue, float accelerationValue, float angryMultiplier = 1f)
    {
        _myEnemy.Speed = speedValue / SPEED_TO_NAVAGENT_SPEED;
        m_agent.speed = speedValue;
        m_agent.acceleration = accelerationValue;
        if (_myEnemy.Angry)
        {
            m_agent.speed *= angryMultiplier;
            m_agent.acceleration *= angryMultiplier;
        }
        if (_myEnemy.Slowed)
        {
            m_agent.speed *= EnemyManager.Instance.m_slowedFactor;
            m_agent.acceleration *= EnemyManager.Instance.m_slowedFactor;
        }
        m_agent.speed *= EnemyManager.Instance.EnemySpeedBoostMultiplier;
        m_agent.acceleration *= EnemyManager.Instance.EnemySpeedBoostMultiplier;
    }
}
