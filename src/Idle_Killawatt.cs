/*
 * Drives an enemy's idle cycle as a state machine: it wanders between random spots, charges toward
 * a point offset from its target, then summons a staggered set of lightning bolts around that
 * target. The State setter sets up movement, flags and animation when each state is entered, while
 * ProcessIdle decides when to move on. On Attack_In every floor target is reset, and
 * HandleFloorTargets, run from Update, places each one and records where its bolt will spawn.
 * Entering IS_Attack spawns the bolts at those points, and HandleLightning takes each bolt through
 * its rise, hold and fall. All per-bolt arrays share one index and are sized once in Start.
 */
using System.Collections.Generic;
using UnityEngine;

public class Idle_Killawatt : IdleBehaviour
{
	[Space]
	[Header("Movement")]
	[Tooltip("Adjust approach speed and acceleration")]
	[SerializeField]
	private float approachSpeed = 65.0f;

	[SerializeField]
	private float approachAcceleration = 70.0f;

	[SerializeField]
	private float angryApproachSpeedMultiplier = 2f;

	/// <summary>
	/// The x component sets how far left or right of the target the charge point sits, and the y
	/// component how far above or below it; ProcessIdle also ends the charge once the distance to
	/// that point falls to either component.
	/// </summary>
	[Tooltip("Distance in X and Y from the player when approaching for attack")]
	[SerializeField]
	private Vector2 targetPosDistance;

	/// <summary>
	/// Shift across the approach axis: x moves the point vertically for left or right approaches,
	/// and y moves it horizontally for approaches from above or below.
	/// </summary>
	[SerializeField]
	private Vector2 targetPosOffset;

	/// <summary>
	/// Seconds of charging after which the attack starts even if the charge point was not reached.
	/// </summary>
	[SerializeField]
	private float maxTimeToCharge = 6.0f;

	[Tooltip("Adjust wander speed and acceleration")]
	[SerializeField]
	private float wanderSpeed = 65.0f;

	[SerializeField]
	private float wanderAcceleration = 70.0f;

	[Tooltip("Max time I spend wandering between attacks")]
	[SerializeField]
	private ScalingValue wanderTimeMin;

	[SerializeField]
	private ScalingValue wanderTimeMax;

	[Space]
	[Header("Attack")]
	[Tooltip("How long will the attack anim last?")]
	[SerializeField]
	private float AttackDuration = 3.0f;

	[Tooltip("Screen shake value for when lightning come up")]
	[SerializeField]
	private float screenShake = 8f;

	[Tooltip("Prefab to spawn during the attack")]
	[SerializeField]
	private GameObject lightningPrefab;

	[Tooltip("Prefab to spawn when the light is destroyed")]
	[SerializeField]
	private GameObject onDestroyEffect;

	[Tooltip("How far from the player will the lightning appear?")]
	[SerializeField]
	private float lightningDistance;

	/// <summary>
	/// Each bolt draws its own hold time from this range once its rise animation completes; it can
	/// end sooner if its BulletCollision health reaches zero.
	/// </summary>
	[Tooltip("For how much time will the lightning stay up?")]
	[SerializeField]
	private float minLightningWaitTime;

	[SerializeField]
	private float maxLightningWaitTime;

	/// <summary>
	/// Step added to the running delay for each bolt and floor target, e.g. 0.25 gives three bolts
	/// delays of 0, 0.25 and 0.5 seconds.
	/// </summary>
	[Tooltip("How long between each lightning appears?")]
	[SerializeField]
	private float timeBetweenLightning = 0.25f;

	[Tooltip("Min/Max amount of lightning to appear")]
	[SerializeField]
	private ScalingValue amountOfLightning;

	/// <summary>
	/// Per-bolt arrays: index i in every array here refers to the same floor target and bolt.
	/// </summary>
	private FloorTargetState[] m_floorTargetState;
	private LightningState[] m_lightningState;
	/// <summary>
	/// Every bolt spawned and not yet destroyed by HandleLightning; wander waits for this list to
	/// be empty before charging again, and CleanUp destroys whatever is left.
	/// </summary>
	private List<GameObject> m_allLightning = new List<GameObject>();

	/// <summary>
	/// Per-bolt countdowns: the stagger delays before a bolt rises and before a floor target is
	/// placed, and the hold time of a risen bolt.
	/// </summary>
	private float[] m_LightningStartWaitTime;
	private float[] m_FloorTargetStartWaitTime;
	private float[] m_randomLightningWaitTime;

	[Space]
	[Header("Debug")]
	[SerializeField]
	private int m_amountOfLightning;

	/// <summary>
	/// Running delay offsets: each bolt or floor target takes the current value as its delay and
	/// then adds timeBetweenLightning; both go back to 0 when any bolt finishes its Down animation.
	/// </summary>
	private float m_timeBetweenLightning;
	private float m_timeBetweenFloorTargets;

	[Space]
	[SerializeField]
	private float m_calculatedWanderTimeMin;
	[SerializeField]
	private float m_calculatedWanderTimeMax;

	[Space]
	[SerializeField]
	private float m_calculatedLightning;

	/// <summary>
	/// Set by IsEnemyOnTheLeft and IsEnemyAtTheBottom and read by ChooseTargetCoords: 0 means this
	/// enemy is straight above its target, 90 to its right, -90 to its left and ±180 below it.
	/// </summary>
	private float m_EnemyAngle;

	/// <summary>
	/// Countdown to the next ChooseTargetCoords during a charge; it only counts down while
	/// charging, so any remainder carries into the next charge.
	/// </summary>
	private float m_updateTimer;

	private Vector2 m_targetPos;
	private Vector2 m_randomPos;

	private Vector2 m_enemyDirection;

	/// <summary>
	/// Bolt positions and the per-bolt components, cached in the Lightning_Init step so later
	/// states need not look them up each frame.
	/// </summary>
	private Vector2[] m_lightningPosition;
	private FloorTarget[] m_floorTarget;
	private GameObject[] m_Lightning;
	private Spine.AnimationState[] m_spineAnim;
	private CapsuleCollider2D[] m_Collider;
	private Light[] m_Light;
	private EnemyEnvironmentDamage[] m_envDamage;
	private BulletCollision[] m_lightBulletCollision;
    protected override void Start()
    {
        base.Start();

		// Wander times and bolt count are scaled once by the enemy's difficulty.
		m_calculatedWanderTimeMin = wanderTimeMin.ScaledValue(_myEnemy.Difficulty);
		m_calculatedWanderTimeMax = wanderTimeMax.ScaledValue(_myEnemy.Difficulty);
		m_calculatedLightning = amountOfLightning.ScaledValue(_myEnemy.Difficulty);

		//create floor/light target
		m_floorTarget = new FloorTarget[Mathf.RoundToInt(m_calculatedLightning)];
		// Every per-bolt array is sized with the same rounded count; Mathf.RoundToInt rounds
		// halves to even, so a scaled 2.5 gives 2 bolts and 3.5 gives 4.
		m_Lightning = new GameObject[Mathf.RoundToInt(m_calculatedLightning)];

		m_lightningPosition = new Vector2[Mathf.RoundToInt(m_calculatedLightning)];

		m_lightningState = new LightningState[Mathf.RoundToInt(m_calculatedLightning)];
		m_floorTargetState = new FloorTargetState[Mathf.RoundToInt(m_calculatedLightning)];

		m_randomLightningWaitTime = new float[Mathf.RoundToInt(m_calculatedLightning)];

		m_LightningStartWaitTime = new float[Mathf.RoundToInt(m_calculatedLightning)];
		m_FloorTargetStartWaitTime = new float[Mathf.RoundToInt(m_calculatedLightning)];

		// Both stagger offsets start from the same value, 0 for a fresh component.
		m_timeBetweenFloorTargets = m_timeBetweenLightning;

		m_spineAnim = new Spine.AnimationState[Mathf.RoundToInt(m_calculatedLightning)];
		m_Collider = new CapsuleCollider2D[Mathf.RoundToInt(m_calculatedLightning)];
		m_Light = new Light[Mathf.RoundToInt(m_calculatedLightning)];
		m_envDamage = new EnemyEnvironmentDamage[Mathf.RoundToInt(m_calculatedLightning)];
		m_lightBulletCollision = new BulletCollision[Mathf.RoundToInt(m_calculatedLightning)];


		// Floor targets are created once here and reused for every attack; only their placement
		// changes.
		for (int i = 0; i < Mathf.RoundToInt(m_calculatedLightning); i++)
		{
			var floor = Instantiate(EnemyManager.Instance._floorTarget, Vector3.zero, this.transform.rotation);

			m_floorTarget[i] = floor.GetComponent<FloorTarget>();
			m_floorTarget[i].Enemy = _myEnemy;
			m_floorTarget[i].Setup();
		}

		CreateNavAgentIfNeeded();
	}

	protected override void Update()
	{
		base.Update();
		// Both handlers run every frame whatever the idle state, so bolts keep animating through
		// Attack_Out and into wander.
		HandleLightning();
		HandleFloorTargets();

		//When the enemy is dazed, fade out the floor targets
		if (_myEnemy.State == Enemy.EnemyState.ES_dazed)
		{
			// Repeated each frame while dazed; the check skips floor targets that have already
			// been destroyed.
			for (int i = 0; i < Mathf.RoundToInt(m_calculatedLightning); i++)
			{
				if (m_floorTarget[i])
				{
					m_floorTarget[i].FadeOut();
				}
			}
		}
	}

	protected override IdleBehaviour.IdleState State
	{
		get
		{
			return _idleState;
		}
		set
		{
			// Each case only prepares the entered state; base.State is assigned after the switch.
			switch (value)
			{
				case IdleBehaviour.IdleState.IS_Wander:
					{
						TurnAgent(true);
						_myEnemy.DoNotFire(true);

						SetSpeed(wanderSpeed, wanderAcceleration, _myEnemy._angrySpeedMultiplier);
						_myEnemy.CanBeInterruptedBySuck = true;
						_myEnemy.CanHitPause = false;
						_myEnemy.CanKnockBack = true;

						_myEnemy.FaceTarget();
						_myEnemyAnimationController.IdleStill();

						// Wander lasts a random time between the scaled bounds, e.g. between 2 and
						// 4 seconds.
						_stateTimerMax = Random.Range(m_calculatedWanderTimeMin, m_calculatedWanderTimeMax);
						break;
					}
				case IdleBehaviour.IdleState.IS_Charge_Charge:
					{
						TurnAgent(true);

						SetSpeed(approachSpeed, approachAcceleration, angryApproachSpeedMultiplier);
						_myEnemy.CanKnockBack = true;
						_myEnemyAnimationController.IdleMove();
						break;
					}
				case IdleBehaviour.IdleState.IS_Attack_In:
					{
						TurnAgent(false);

						// With the agent off, pinning the move target to the current position
						// holds the enemy in place for the attack.
						_myEnemy.MoveTargetPosition = transform.position;

						_myEnemy.DoNotFire(true);
						_myEnemy.CanBeInterruptedBySuck = false;
						_myEnemy.CanKnockBack = false;

						_myEnemy.FaceTarget();

						// Fixing the count and resetting every floor target to Floor_Init starts
						// HandleFloorTargets placing them one delay step apart while Charge_Pre
						// plays.
						m_amountOfLightning = Mathf.RoundToInt(m_calculatedLightning);

						for (int i = 0; i < m_amountOfLightning; i++)
						{
							m_floorTargetState[i] = FloorTargetState.Floor_Init;
						}

						_myEnemyAnimationController.PlayAnim("Charge_Pre", false, true);
						AudioManager.Instance.PlayGhostAttack(this._myEnemy);
						break;
					}
				case IdleBehaviour.IdleState.IS_Attack:
					{
						// The attack lasts AttackDuration seconds of state time; bolts run on
						// their own timers and may outlast it.
						_stateTimerMax = AttackDuration;

						// Each bolt spawns at the position recorded when its floor target was
						// placed, and the camera shake is triggered once per bolt.
						for (int i = 0; i < m_amountOfLightning; i++)
						{
							CameraShake.Instance.TriggerShake(screenShake, -1);

							var lightnings = Instantiate(lightningPrefab, m_lightningPosition[i], lightningPrefab.transform.rotation);
							m_Lightning[i] = lightnings;
							// Parented to the manager, so the bolt does not follow this enemy's
							// transform.
							m_Lightning[i].transform.SetParent(EnemyManager.Instance.transform);

							m_allLightning.Add(m_Lightning[i]);

							// Lightning_Init hands the bolt to HandleLightning, which staggers its
							// rise.
							m_lightningState[i] = LightningState.Lightning_Init;
						}

						_myEnemy.DoNotFire(true);
						_myEnemyAnimationController.PlayAnim("Charge", true, false);
						AudioManager.Instance.PlaySFX(transform, "EnemyAttack_Killawatt");
						break;
					}
				case IdleBehaviour.IdleState.IS_Attack_Out:
					{
						_myEnemy.DoNotFire(true);
						_myEnemyAnimationController.PlayAnim("Charge_End", false, true);
						break;
					}
			}
			base.State = value;
		}
	}

	public override void ProcessIdle()
	{
		base.ProcessIdle();

		switch (State)
		{
			case IdleState.IS_Wander:
				{
					// Each time the enemy reaches its spot it picks a new one, so it keeps moving
					// for the whole wander time.
					if (_myEnemy.AtPosition(_myEnemy.MoveTargetPosition))
					{
						FleeToRandomSpot();
					}

					// A new charge waits both for the wander time and for every bolt of the
					// previous attack to be destroyed.
					if (_stateTimer > _stateTimerMax && m_allLightning.Count == 0 )
					{
						State = IdleState.IS_Charge_Charge;
					}
					break;
				}
			case IdleState.IS_Charge_Charge:
				{
					// m_updateTimer starts at 0, so the first charge picks a point on its first
					// frame; after that the point is picked again about once a second as the
					// target moves.
					if (m_updateTimer <= 0)
					{
						ChooseTargetCoords();
					}
					else
					{
						m_updateTimer -= Time.deltaTime;
					}

					// The charge ends on reaching the point, after maxTimeToCharge seconds, or
					// once the distance falls to either targetPosDistance component, e.g. with
					// (200, 100) it stops within 200 units.
					if (_myEnemy.AtPosition(m_targetPos) ||
						_stateTimer > maxTimeToCharge ||
						Vector2.Distance(transform.position, m_targetPos) <= targetPosDistance.x ||
						Vector2.Distance(transform.position, m_targetPos) <= targetPosDistance.y)
					{
						// The agent destination is set only when the agent is active and on the
						// nav mesh; MoveTargetPosition is set either way so the enemy stops.
						if (m_agent.isActiveAndEnabled && m_agent.isOnNavMesh)
						{
							m_agent.destination = transform.position;
						}
						_myEnemy.MoveTargetPosition = transform.position;
						State = IdleState.IS_Attack_In;
					}
					break;
				}
			case IdleState.IS_Attack_In:
				{
					if (_animationFinished)
					{
						State = IdleState.IS_Attack;
					}
					break;
				}
			case IdleState.IS_Attack:
				{
					if (_stateTimer > _stateTimerMax)
					{
						State = IdleState.IS_Attack_Out;
					}
					break;
				}
			case IdleState.IS_Attack_Out:
				{
					if (_animationFinished)
					{
						State = IdleState.IS_Wander;
					}
					break;
				}
		}
	}

	public override void IdleStarts()
	{
		base.IdleStarts();
		// Idle always begins in wander.
		State = IdleState.IS_Wander;
	}

	public override void IdleEnds()
	{
		base.IdleEnds();
	}

	public override void CleanUp()
	{
		base.CleanUp();

		// Destroys every floor target and any bolt still alive, spawning onDestroyEffect 50 units
		// above each bolt.
		for (int i = 0; i < Mathf.RoundToInt(m_calculatedLightning); i++)
		{
			if (m_floorTarget[i])
			{
				Destroy(m_floorTarget[i].gameObject);
			}
		}

		for(int i = 0; i < m_allLightning.Count; i++)
        {
			if (m_allLightning[i])
            {
				var effect = Instantiate(onDestroyEffect);
				effect.transform.SetParent(EnemyManager.Instance.transform);
				effect.transform.position = m_allLightning[i].gameObject.transform.position + new Vector3(0, 50f, 0);
				Destroy(m_allLightning[i].gameObject);
            }
		}
	}

	void HandleFloorTargets()
	{
		for (int i = 0; i < m_amountOfLightning; i++)
		{
			switch (m_floorTargetState[i])
			{
				case FloorTargetState.Floor_Init:
					{
						// All pending targets are staggered in the same frame, e.g. with
						// timeBetweenLightning 0.25 from an offset of 0 they wait 0, 0.25 and 0.5
						// seconds.
						m_FloorTargetStartWaitTime[i] = m_timeBetweenFloorTargets;
						m_timeBetweenFloorTargets += timeBetweenLightning;
						m_floorTargetState[i] = FloorTargetState.Floor_Place;
						break;
					}
				case FloorTargetState.Floor_Place:
					{
						m_FloorTargetStartWaitTime[i] -= Time.deltaTime;

						if (m_FloorTargetStartWaitTime[i] <= 0)
						{
							// The recorded position is where IS_Attack will spawn this slot's
							// bolt.
							m_floorTarget[i].Place(PickRandomLightningPosition(), 1.5f);

							m_lightningPosition[i] = m_floorTarget[i].transform.position;

							// Floor_End is held until the next Attack_In resets it to Floor_Init.
							m_floorTargetState[i] = FloorTargetState.Floor_End;
						}
						break;
					}
				case FloorTargetState.Floor_End:
					{
						break;
					}
			}
		}
	}

	void HandleLightning()
	{
		for (int i = 0; i < m_amountOfLightning; i++)
		{
			switch (m_lightningState[i])
			{
				case LightningState.Lightning_Init:
					{
						// Waits until IS_Attack has spawned a bolt in this slot.
						if (m_Lightning[i] != null)
						{
							m_LightningStartWaitTime[i] = m_timeBetweenLightning;

							m_lightningState[i] = LightningState.Lightning_Up;
							m_timeBetweenLightning += timeBetweenLightning;

							// Passing true also finds components on inactive children.
							m_spineAnim[i] = m_Lightning[i].GetComponentInChildren<Spine.Unity.SkeletonAnimation>(true).state;
							m_Collider[i] = m_Lightning[i].GetComponentInChildren<CapsuleCollider2D>(true);
							m_Light[i] = m_Lightning[i].GetComponentInChildren<Light>(true);
							m_envDamage[i] = m_Lightning[i].GetComponent<EnemyEnvironmentDamage>();
							m_lightBulletCollision[i] = m_Lightning[i].GetComponent<BulletCollision>();
						}
						break;
					}
				case LightningState.Lightning_Up:
					{
						m_LightningStartWaitTime[i] -= Time.deltaTime;

						// Once the delay has passed the floor target fades and Up starts; the name
						// check stops Up from restarting every frame.
						if (m_LightningStartWaitTime[i] <= 0)
						{
							//fade the target
							m_floorTarget[i].FadeOut();

							//play lightning anim
							if (m_spineAnim[i].GetCurrent(0).Animation.Name != "Up")
							{
								m_spineAnim[i].SetAnimation(0, "Up", false);
							}

							//enables collider and light on certain frame
							if (m_spineAnim[i].GetCurrent(0).AnimationTime >= 0.8f)
							{
								// Collider and light come on only from 0.8 seconds into Up, so the
								// bolt cannot hit early in its rise.
								m_Collider[i].enabled = true;
								m_Light[i].enabled = true;
							}

							//when anim finishes, play idle anim
							if (m_spineAnim[i].GetCurrent(0).IsComplete)
							{
								// Damage is dealt once, when Up completes; the looping Up_Idle
								// then holds the bolt for its random time.
								m_envDamage[i].CauseDamage();
								m_spineAnim[i].SetAnimation(0, "Up_Idle", true);

								m_randomLightningWaitTime[i] = Random.Range(minLightningWaitTime, maxLightningWaitTime);
								m_lightningState[i] = LightningState.Lightning_Wait;
							}
						}
						break;
					}
				case LightningState.Lightning_Wait:
					{
						m_randomLightningWaitTime[i] -= Time.deltaTime;

						// A bolt goes down when its hold time runs out or when its BulletCollision
						// health reaches zero, so shooting it shortens it.
						if (m_randomLightningWaitTime[i] <= 0 || m_lightBulletCollision[i].m_health <= 0)
						{
							m_lightningState[i] = LightningState.Lightning_Down;
						}

						break;
					}
				case LightningState.Lightning_Down:
					{
						//play lightning anim
						m_spineAnim[i].SetAnimation(0, "Down", false);
						// Down is set once here and not repeated, since the next state only
						// watches its progress.
						m_lightningState[i] = LightningState.Lightning_Destroy;
						break;
					}
				case LightningState.Lightning_Destroy:
					{
						//disables collider and light on certain frame
						if (m_spineAnim[i].GetCurrent(0).AnimationTime >= 0.2f)
						{
							// Collider and light turn off 0.2 seconds into Down, before the
							// animation ends.
							m_Collider[i].enabled = false;
							m_Light[i].enabled = false;
						}
						//when anim finishes, destroy object
						if (m_spineAnim[i].GetCurrent(0).IsComplete)
						{
							// Removing the bolt from m_allLightning lets wander charge again once
							// the list is empty; resetting both offsets makes the next attack's
							// delays start from 0.
							Destroy(m_Lightning[i]);

							m_allLightning.Remove(m_Lightning[i]);
							m_lightningState[i] = LightningState.Lightning_End;
							m_timeBetweenLightning = 0;
							m_timeBetweenFloorTargets = 0;
						}
						break;
					}
				case LightningState.Lightning_End:
					{
						break;
					}
			}
		}
	}

    Vector2 PickRandomLightningPosition()
	{
		// A random point within lightningDistance of the current target, e.g. radius 300 around a
		// target at (100, 50), then clamped to the room.
		Vector2 position = (Random.insideUnitCircle * lightningDistance) + (Vector2)_myEnemy.CurrentTarget.transform.position;

		position = GameGlobals.Instance.CurrentRoom.ClampToRoom(position);

		//test the lights to ensure they stay inside the navMesh
		Vector2 result;
		// Snaps to the nearest nav mesh point within 50 units; if none is found the clamped point
		// is kept.
		if (NavMeshUtils2D.ClosestPositionOnNavMesh(position, 50.0f, out result))
		{
			position = result;
		}

			AWDebug.DrawDebugCross(position, Color.red, 5.0f);

			return position;
	}


	//Base on direction to player object, get the angle and find if the enemy is on the left
	bool IsEnemyOnTheLeft()
	{
		// Vector from the target to this enemy; Atan2(x, y) measures its angle from the +Y axis,
		// positive toward +X.
		m_enemyDirection = (Vector2)transform.position - (Vector2)_myEnemy.CurrentTarget.transform.position;
		m_enemyDirection.Normalize();
		m_EnemyAngle = Mathf.Atan2(m_enemyDirection.x, m_enemyDirection.y) * Mathf.Rad2Deg;

		// True when this enemy is left of or level with the target.
		return m_enemyDirection.x > 0 ? false : true;
	}

	//Base on direction to player object, get the angle and find if the enemy is at the bottom
	bool IsEnemyAtTheBottom()
	{
		m_enemyDirection = (Vector2)transform.position - (Vector2)_myEnemy.CurrentTarget.transform.position;
		m_enemyDirection.Normalize();
		m_EnemyAngle = Mathf.Atan2(m_enemyDirection.x, m_enemyDirection.y) * Mathf.Rad2Deg;

		// True when this enemy is below or level with the target.
		return m_enemyDirection.y > 0 ? false : true;
	}

	void ChooseTargetCoords()
	{
		// Four angle bands are tested in turn and a later match overwrites an earlier one; an
		// angle in none of them, such as exactly 0, ±45 or ±135, keeps the previous point.
		if (IsEnemyOnTheLeft() && (m_EnemyAngle < -45 && m_EnemyAngle > -135))
		{
			//Base on normalized vector, get the positional vector of the player, add X/Y offset to find the position
			//if the target position is outside the room, use the opposite side
			m_targetPos = ((Vector2)_myEnemy.CurrentTarget.transform.position - (Vector2)transform.position).normalized + (Vector2)_myEnemy.CurrentTarget.transform.position
				+ new Vector2(-targetPosDistance.x, targetPosOffset.x);

			// The left approach puts the point targetPosDistance.x left of the target, shifted
			// vertically by targetPosOffset.x and one unit past the target along the
			// enemy-to-target direction; outside the room, it moves to the right side.
			if (!GameGlobals.Instance.Building.CurrentFloor.CurrentRoom.IsInsideRoom(m_targetPos))
			{
				m_targetPos = ((Vector2)_myEnemy.CurrentTarget.transform.position - (Vector2)transform.position).normalized + (Vector2)_myEnemy.CurrentTarget.transform.position
				+ new Vector2(targetPosDistance.x, targetPosOffset.x);
			}

		}

		if (!IsEnemyOnTheLeft() && (m_EnemyAngle > 45 && m_EnemyAngle < 135))
		{
			//Base on normalized vector, get the positional vector of the player, add X/Y offset to find the position
			//if the target position is outside the room, use the opposite side
			m_targetPos = ((Vector2)_myEnemy.CurrentTarget.transform.position - (Vector2)transform.position).normalized + (Vector2)_myEnemy.CurrentTarget.transform.position
				+ new Vector2(targetPosDistance.x, targetPosOffset.x);

			// The right approach mirrors the left one, trying the right side first.
			if (!GameGlobals.Instance.Building.CurrentFloor.CurrentRoom.IsInsideRoom(m_targetPos))
			{
				m_targetPos = ((Vector2)_myEnemy.CurrentTarget.transform.position - (Vector2)transform.position).normalized + (Vector2)_myEnemy.CurrentTarget.transform.position
				+ new Vector2(-targetPosDistance.x, targetPosOffset.x);
			}
		}

		if (IsEnemyAtTheBottom())
		{
			// Below the target, the point goes targetPosDistance.y under it, or above it if that
			// leaves the room.
			if ((m_EnemyAngle > 135 || m_EnemyAngle < -135))
			{
				//Base on normalized vector, get the positional vector of the player, add X/Y offset to find the position
				//if the target position is outside the room, use the opposite side
				m_targetPos = ((Vector2)_myEnemy.CurrentTarget.transform.position - (Vector2)transform.position).normalized + (Vector2)_myEnemy.CurrentTarget.transform.position + new Vector2(targetPosOffset.y, -targetPosDistance.y);

				if (!GameGlobals.Instance.Building.CurrentFloor.CurrentRoom.IsInsideRoom(m_targetPos))
				{
					m_targetPos = ((Vector2)_myEnemy.CurrentTarget.transform.position - (Vector2)transform.position).normalized + (Vector2)_myEnemy.CurrentTarget.transform.position + new Vector2(targetPosOffset.y, targetPosDistance.y);
				}
			}
		}

		// && binds before ||, so this matches (0, 45) when the enemy is not below, or any angle in
		// (-45, 0); e.g. an enemy at (10, 100) over a target at (0, 0) with offset.y 0 and
		// distance.y 150 gives about (-0.1, 149).
		if (!IsEnemyAtTheBottom() && (m_EnemyAngle > 0 && m_EnemyAngle < 45) || (m_EnemyAngle < 0 && m_EnemyAngle > -45))
		{
			//Base on normalized vector, get the positional vector of the player, add X/Y offset to find the position
			//if the target position is outside the room, use the opposite side
			m_targetPos = ((Vector2)_myEnemy.CurrentTarget.transform.position - (Vector2)transform.position).normalized + (Vector2)_myEnemy.CurrentTarget.transform.position + new Vector2(targetPosOffset.y, targetPosDistance.y);

			if (!GameGlobals.Instance.Building.CurrentFloor.CurrentRoom.IsInsideRoom(m_targetPos))
			{
				m_targetPos = ((Vector2)_myEnemy.CurrentTarget.transform.position - (Vector2)transform.position).normalized + (Vector2)_myEnemy.CurrentTarget.transform.position + new Vector2(targetPosOffset.y, -targetPosDistance.y);
			}
		}


		//Keep the target inside the room
		m_targetPos = GameGlobals.Instance.CurrentRoom.ClampToRoom(m_targetPos);

		//test the target position to ensure it stays inside the navMesh
		Vector2 result;
		// Snaps to the nearest nav mesh point within 100 units; if none is found the clamped point
		// is kept.
		if (NavMeshUtils2D.ClosestPositionOnNavMesh(m_targetPos, 100.0f, out result))
		{
			m_targetPos = result;
		}

		//Set target position to make the enemy move
		if (m_agent.isActiveAndEnabled && m_agent.isOnNavMesh)
		{
			m_agent.destination = m_targetPos;
		}

		_myEnemy.MoveTargetPosition = m_targetPos;

		AWDebug.DrawDebugCross(m_targetPos, Color.cyan, 5.0f);

		// Sets the one-second wait before ProcessIdle calls this again.
		m_updateTimer = 1.0f;
	}

	void FleeToRandomSpot()
	{
		//pick a random spot
		m_randomPos = GameGlobals.Instance.Building.CurrentFloor.CurrentRoom.GetRoomPositionAwayFrom(transform.position, _myEnemy.fleeDistance);

		//Keep the target inside the room
		m_randomPos = GameGlobals.Instance.CurrentRoom.ClampToRoom(m_randomPos);

		//test the target position to ensure it stays inside the navMesh
		Vector2 result;
		// Same nav mesh snap as the charge point, within 100 units.
		if (NavMeshUtils2D.ClosestPositionOnNavMesh(m_randomPos, 100.0f, out result))
		{
			m_randomPos = result;
		}

		//Set target position to make the enemy move
		if (m_agent.isActiveAndEnabled && m_agent.isOnNavMesh)
		{
			m_agent.destination = m_randomPos;
		}
		_myEnemy.MoveTargetPosition = m_randomPos;

		AWDebug.DrawDebugCross(m_randomPos, Color.cyan, 5.0f);
	}

	/// <summary>
	/// Steps of one floor target in HandleFloorTargets: delay assigned, then placed after the
	/// delay, then held.
	/// </summary>
	enum FloorTargetState
	{
		Floor_Init,
		Floor_Place,
		Floor_FadeOut,
		Floor_End,
	}

	/// <summary>
	/// Lifecycle of one bolt in HandleLightning; the default Lightning_Init waits for a bolt in its
	/// slot, and Lightning_End is held until IS_Attack sets Init again.
	/// </summary>
	enum LightningState
	{
		Lightning_Init,
		Lightning_Up,
		Lightning_Wait,
		Lightning_Down,
		Lightning_Destroy,
		Lightning_End
	}
}
