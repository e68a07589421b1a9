/*
 * Drives a stomping enemy through a repeating cycle: it idles for a random, difficulty-scaled
 * time, hops toward a point beside its target, then does one opening stomp and a timed series of
 * stomps that switch sides before it idles again. Setting State runs each phase's entry setup and
 * then passes the value to the base setter, while ProcessIdle checks each frame whether the phase
 * should advance. Stomps are keyed to the animation time held in m_animPhase and pick one of two
 * explosion objects and particle systems by which side of the target the enemy is on. Each stomp
 * series leaves floor cracks, and older cracks are faded out and destroyed.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class Idle_PlaygroundHorse : IdleBehaviour {

	[Space,Header("Idle Times"), Tooltip("For how long will the idle last?")]
	[SerializeField] ScalingValue idleTimeMin;
	[SerializeField] ScalingValue idleTimeMax;

	[Space,Header("Target"), Tooltip("Distance in X and Y from the player when approaching for attack")]
	[SerializeField] float targetPosDistance;
	/// <summary>
	/// Vertical offset added to the approach point, whichever side is chosen.
	/// </summary>
	[SerializeField] float targetPosHeight;

	[Space,Header("Follow/Flee"), Tooltip("Speed and acceleration when chasing and fleeing the player")]
	[SerializeField] float followSpeed = 65f;
	[SerializeField] float followAcceleration = 70f;
	[SerializeField] float screenShake = 5f;

	[Space,Header("Melee Collision"), Tooltip("Colliders that will be enabled for the hit attack")]
	[SerializeField] GameObject[] meleeCollision;

	[Space,Header("Particles"), Tooltip("These particles will be enabled when the horse attacks")]
	[SerializeField] ParticleSystem[] particles;

	[Space,Header("Explosion"), Tooltip("Adjust approach speed and acceleration")]
	[SerializeField] GameObject floorCrack;
	/// <summary>
	/// Indexed in pairs with particles by the side chosen in IsHorseOnTheLeft, so both arrays need
	/// entries 0 and 1.
	/// </summary>
	[SerializeField] Explosion[] explosionDamage;

	/// <summary>
	/// Approach point, recomputed at most once per second while charging.
	/// </summary>
	private Vector2 m_targetPos;
	private Vector2 m_randomPos;
	private Vector2 m_horseDirection;
	private float m_animPhase;
	/// <summary>
	/// Countdown to the next approach recompute. ChooseTargetCoords sets it to 1, and entering idle
	/// zeroes it.
	/// </summary>
	private float m_updateTimer;
	/// <summary>
	/// Makes the opening stomp fire once per Attack_In. It is cleared when that state is entered.
	/// </summary>
	private bool m_initialAttack;
	/// <summary>
	/// Cracks still shown, oldest first.
	/// </summary>
	List<GameObject> m_allCracks = new List<GameObject>();
	/// <summary>
	/// Cracks that have started fading and are waiting for DestroyCracks.
	/// </summary>
	List<GameObject> m_destroyedCracks = new List<GameObject>();

	[Space,Header("Debug")]
	[SerializeField] float m_calculatedIdleTimeMin;
	[SerializeField] float m_calculatedIdleTimeMax;

	#region states
	/// <summary>
	/// Sub-phase of each hop while charging: Check waits for the jump animation window, and Moving
	/// steers the agent toward m_targetPos.
	/// </summary>
	private enum HorseMovement
	{
		Check, Moving
	};
	HorseMovement m_ehorseMovement = HorseMovement.Check;
	/// <summary>
	/// Next stomp in the main series. Each value waits for its own animation-time threshold and
	/// then advances one step.
	/// </summary>
	private enum GroundParticles
	{
		Hit1, Hit2, Hit3, Hit4, Hit5, Hit6, Hit7, HitEnd
	};
	GroundParticles m_eGroundParticles = GroundParticles.Hit1;
	#endregion

	protected override void Start() {
		base.Start();

		// Scaled once here from the enemy's difficulty and kept for every later idle.
		m_calculatedIdleTimeMin = idleTimeMin.ScaledValue(_myEnemy.Difficulty);
		m_calculatedIdleTimeMax = idleTimeMax.ScaledValue(_myEnemy.Difficulty);

		CreateNavAgentIfNeeded();

	}

	protected override void Update() {
		// While dazed, every explosion object is switched off each frame.
		if (_myEnemy.State == Enemy.EnemyState.ES_dazed) {
			for (int i=0; i<explosionDamage.Length; i++) {
				DisableExplosion(i);
			}
		}
	}

	protected override IdleState State {
		get
		{
			return _idleState;
		}
		set
		{
			switch (value) {
				case IdleBehaviour.IdleState.IS_Idle: {
					// Zeroing the timer makes the first charge frame pick a new approach point
					// instead of reusing the previous one.
					m_updateTimer = 0;
					_myEnemy.DoNotFire();
					_myEnemy.CanBeInterruptedBySuck = true;
					_myEnemy.CanKnockBack = true;
					_myEnemy.CanHitPause = false;
					_myEnemyAnimationController.PlayAnim("Idle_Still", true, false);
					_myEnemy.FaceTarget();
					_myEnemy.MoveTargetPosition = transform.position;
					for (int i=0; i<explosionDamage.Length; i++) {
						DisableExplosion(i);
					}
					// ProcessIdle leaves idle once _stateTimer exceeds this random length.
					_stateTimerMax = Random.Range(m_calculatedIdleTimeMin, m_calculatedIdleTimeMax);
					break;
				}
				case IdleBehaviour.IdleState.IS_Charge_Charge: {
					TurnAgent(true);
					SetSpeed(followSpeed, followAcceleration, _myEnemy._angrySpeedMultiplier);
					_myEnemyAnimationController.PlayAnim("Jump", true, false);
					break;
				}
				case IdleBehaviour.IdleState.IS_Attack_In: {
					m_initialAttack = false;
					TurnAgent(false);
					_myEnemy.MoveTargetPosition = transform.position;
					_myEnemy.DoNotFire();
					_myEnemy.FaceTarget();
					_myEnemy.CanHitPause = false;
					_myEnemyAnimationController.PlayAnim("Charge_Pre", false, true);
					meleeCollision[0].SetActive(true);
					meleeCollision[1].SetActive(true);
					AudioManager.Instance.PlayGhostAttack(_myEnemy);
					break;
				}   
				case IdleBehaviour.IdleState.IS_Attack: {
					m_eGroundParticles = GroundParticles.Hit1;
					// During the stomp series the enemy can't be sucked in or knocked back.
					// Entering idle restores both.
					_myEnemy.CanBeInterruptedBySuck = false;
					_myEnemy.CanKnockBack = false;
					_myEnemy.CanHitPause = false;
					_myEnemyAnimationController.PlayAnim("Charge", false, true);
					break;
				}
				case IdleBehaviour.IdleState.IS_Attack_Out: {
					_myEnemyAnimationController.PlayAnim("Charge_End", false, true);
					meleeCollision[0].SetActive(false);
					meleeCollision[1].SetActive(false);
					for (int i=0; i<explosionDamage.Length; i++) {
						DisableExplosion(i);
					}
					break;
				}
				default: {
					break;
				}
			}
			// The base setter runs last for every value, including states with no setup here.
			base.State = value;
		}
	}

	public override void ProcessIdle() {
		base.ProcessIdle();
		// Read once per frame, so every threshold check in this frame sees the same animation
		// time.
		m_animPhase = _myEnemyAnimationController.AnimationTime;
		switch (State) {
		case IdleBehaviour.IdleState.IS_Idle: {
			if (_stateTimer > _stateTimerMax) {
				State = IdleBehaviour.IdleState.IS_Charge_Charge;
			}
			break;
		}
		case IdleBehaviour.IdleState.IS_Charge_Charge: {
			if (m_updateTimer <= 0) {
					ChooseTargetCoords();
			} else {
				m_updateTimer -= Time.deltaTime;
			}
			EnableHorseMovement();
			// Either reaching the point or getting within targetPosDistance of it ends the
			// approach.
			if (_myEnemy.AtPosition(m_targetPos) || Vector2.Distance(transform.position, m_targetPos) <= targetPosDistance) {
				State = IdleBehaviour.IdleState.IS_Attack_In;
			}
			break;
		}   
		case IdleBehaviour.IdleState.IS_Attack_In: {
				// Called every frame of Attack_In. The method itself makes sure the stomp fires
				// only once.
				StartInitialAttack();
				if (_animationFinished) {
					State = IdleBehaviour.IdleState.IS_Attack;
				}
				break;
		}   
		case IdleBehaviour.IdleState.IS_Attack: {
				StartMainAttack();
				if (_animationFinished) {
					State = IdleBehaviour.IdleState.IS_Attack_Out;
				}
				break;
		}
		case IdleBehaviour.IdleState.IS_Attack_Out: {
				if (_animationFinished) {
					State = IdleBehaviour.IdleState.IS_Idle;
				}
				break;
		}
		default: {
			break;
		}
		}
	}

	public override void IdleStarts() {
		State = IdleBehaviour.IdleState.IS_Idle;
	}

	public override void IdleEnds() {
		base.IdleEnds();
	}

	public override void CleanUp() {
		base.CleanUp();
	}

	/// <summary>
	/// Runs when a crack's fade completes and destroys every crack queued at that moment, so one
	/// completed fade removes the whole queued pair.
	/// </summary>
	private void DestroyCracks() {
		if (m_destroyedCracks != null) {
			for (int i = 0; i < m_destroyedCracks.Count; i++) {
				Destroy(m_destroyedCracks[i].gameObject);
			}
			m_destroyedCracks.Clear();
		}
	}

	/// <summary>
	/// Moves the enemy only while the animation time is in [0.2, 1.33). Check starts the agent on
	/// entering that window and plays the hop sound once. Moving keeps steering and stops the
	/// agent, holding position, once the time reaches 1.33. For example, at a time of 0.1 nothing
	/// happens, at 0.4 the hop starts, and at 1.4 the enemy stands still until the time is back in
	/// the window.
	/// </summary>
	private void EnableHorseMovement() {
		switch (m_ehorseMovement) {
			case HorseMovement.Check: {
				if (m_animPhase >= 0.2f && m_animPhase < 1.33f) {
					m_ehorseMovement = HorseMovement.Moving;
					TurnAgent(true);
					SetSpeed(followSpeed, followAcceleration, _myEnemy._angrySpeedMultiplier);
					AudioManager.Instance.PlaySFX(transform, "GhostHorseBoing");
				}
				break;
			}
			case HorseMovement.Moving: {
				if (m_agent.isActiveAndEnabled && m_agent.isOnNavMesh) {
					m_agent.destination = m_targetPos;
				}
				_myEnemy.MoveTargetPosition = m_targetPos;
				if (m_animPhase >= 1.33f) {
					m_ehorseMovement = HorseMovement.Check;
					TurnAgent(false);
					_myEnemy.MoveTargetPosition = transform.position;
				}
				break;
			}
		}
	}

	/// <summary>
	/// Fires the opening stomp once the animation time reaches 0.5, on the side facing the target:
	/// index 0 when the enemy is left of the target. The same side is used by the first main stomp
	/// for the opposite index choice. After the crack is added, a list of three or more hands its
	/// two oldest entries to the fade. For example, with [A, B] a new C gives [A, B, C], then A and
	/// B fade, leaving [C].
	/// </summary>
	private void StartInitialAttack() {
		if (m_initialAttack) { return; }
		int a;
		int b;
		if (IsHorseOnTheLeft()) {
			a = 0;
			b = 1;
		} else {
			a = 1;
			b = 0;
		}
		if (m_animPhase >=0.5f) {
			m_initialAttack = true;
			particles[a].Clear();
			particles[a].Play();
			EnableExplosion(a);
			DisableExplosion(b);
			var newCrack = Instantiate(floorCrack, particles[a].transform.position, floorCrack.transform.rotation);
			newCrack.transform.SetParent(GameGlobals.Instance.Building.CurrentFloor.CurrentRoom.RootTransform());
			m_allCracks.Add(newCrack);
			// The loop always removes index 0, so the two oldest cracks go first.
			if (m_allCracks != null && m_allCracks.Count >= 3) {
				for (int i = 0; i < 2; i++) {

					m_allCracks[0].GetComponent<SpriteRenderer>().DOFade(0, 2.0f).OnComplete(DestroyCracks);
					m_destroyedCracks.Add(m_allCracks[0]);
					m_allCracks.Remove(m_allCracks[0]);
				}
			}
		}
		// Played on every frame until the stomp fires, including the firing frame.
		AudioManager.Instance.PlaySFX(transform, "GhostHorseWobble");
	}

	/// <summary>
	/// Walks Hit1 to HitEnd at animation times 0.2, 0.5, 0.77, 1.06, 1.31, 1.6 and 1.85, at most
	/// one step per frame. A frame that jumps past several thresholds therefore fires the rest on
	/// the following frames. Sides alternate a, b, a, b, a, b, a, and the side is re-read every
	/// frame. Only the first stomp leaves a crack, with the same three-or-more pruning as the
	/// opening stomp.
	/// </summary>
	private void StartMainAttack() {
		int a;
		int b;
		if (IsHorseOnTheLeft()) {
			a = 1;
			b = 0;
		} else {
			a = 0;
			b = 1;
		}
		switch (m_eGroundParticles) {
			case GroundParticles.Hit1: {
				if(m_animPhase >= 0.2f) {
					m_eGroundParticles = GroundParticles.Hit2;
					particles[a].Clear();
					particles[a].Play();
					DisableExplosion(a);
					EnableExplosion(a);
					DisableExplosion(b);
					var newCrack = Instantiate(floorCrack, particles[a].transform.position, floorCrack.transform.rotation);
					newCrack.transform.SetParent(GameGlobals.Instance.Building.CurrentFloor.CurrentRoom.RootTransform());
					m_allCracks.Add(newCrack);
					if (m_allCracks != null && m_allCracks.Count >= 3) {
						for (int i = 0; i < 2; i++) {
							m_allCracks[0].GetComponent<SpriteRenderer>().DOFade(0, 2f).OnComplete(DestroyCracks);
							m_destroyedCracks.Add(m_allCracks[0]);
							m_allCracks.Remove(m_allCracks[0]);
						}
					}
				}
				break;
			}
			case GroundParticles.Hit2: {
				if(m_animPhase >= 0.5f) {
					m_eGroundParticles = GroundParticles.Hit3;
					particles[b].Clear();
					particles[b].Play();
					EnableExplosion(b);
					DisableExplosion(a);
				}
				break;
			}
			case GroundParticles.Hit3: {
				if(m_animPhase >= 0.77f) {
					m_eGroundParticles = GroundParticles.Hit4;
					particles[a].Clear();
					particles[a].Play();
					EnableExplosion(a);
					DisableExplosion(b);
				}
				break;
			}
			case GroundParticles.Hit4: {
				if(m_animPhase >= 1.06f) {
					m_eGroundParticles = GroundParticles.Hit5;
					particles[b].Clear();
					particles[b].Play();
					EnableExplosion(b);
					DisableExplosion(a);
				}
				break;
			}
			case GroundParticles.Hit5: {
				if(m_animPhase >= 1.31f) {
					m_eGroundParticles = GroundParticles.Hit6;
					particles[a].Clear();
					particles[a].Play();
					EnableExplosion(a);
					DisableExplosion(b);
				}
				break;
			}
			case GroundParticles.Hit6: {
				if(m_animPhase >= 1.6f) {
					m_eGroundParticles = GroundParticles.Hit7;
					particles[b].Clear();
					particles[b].Play();
					EnableExplosion(b);
					DisableExplosion(a);
				}
				break;
			}
			case GroundParticles.Hit7: {
				if(m_animPhase >= 1.85f) {
					m_eGroundParticles = GroundParticles.HitEnd;
					particles[a].Clear();
					particles[a].Play();
					EnableExplosion(a);
					DisableExplosion(b);
				}
				break;
			}
			case GroundParticles.HitEnd: {
				break;
			}
		}
	}

	/// <summary>
	/// Activates the explosion object, has it deal damage and shakes the camera by screenShake.
	/// </summary>
	private void EnableExplosion(int attack) {
		explosionDamage[attack].gameObject.SetActive(true);
		explosionDamage[attack].TriggerDamage();
		CameraShake.Instance.TriggerShake(screenShake, -1);
	}

	private void DisableExplosion(int attack) {
		explosionDamage[attack].gameObject.SetActive(false);
	}

	/// <summary>
	/// Uses the direction from the target to the enemy. A positive x means the enemy is to the
	/// right. An x of exactly 0, including when both share a position and the normalized vector is
	/// zero, counts as left.
	/// </summary>
	private bool IsHorseOnTheLeft() {
		m_horseDirection = ((Vector2)transform.position - (Vector2)_myEnemy.CurrentTarget.transform.position).normalized;
		if (m_horseDirection.x > 0) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// The point is the target position plus the unit vector from the enemy toward the target, plus
	/// the side offset. Example: target (100,0), enemy (0,0), distance 50, height 20 gives
	/// (1,0)+(100,0)+(-50,20) = (51,20). If IsInsideRoom rejects it, the other side is used:
	/// (151,20). The result is then clamped to the room and snapped to the nav mesh when a nearby
	/// point is found.
	/// </summary>
	private void ChooseTargetCoords() {
		if (IsHorseOnTheLeft()) {
			m_targetPos = ((Vector2)_myEnemy.CurrentTarget.transform.position - (Vector2)transform.position).normalized + (Vector2)_myEnemy.CurrentTarget.transform.position + new Vector2(-targetPosDistance, targetPosHeight);
			if (!GameGlobals.Instance.Building.CurrentFloor.CurrentRoom.IsInsideRoom(m_targetPos, 32f)) {
				m_targetPos = ((Vector2)_myEnemy.CurrentTarget.transform.position - (Vector2)transform.position).normalized + (Vector2)_myEnemy.CurrentTarget.transform.position + new Vector2(targetPosDistance, targetPosHeight);
			}
		} else {
			m_targetPos = ((Vector2)_myEnemy.CurrentTarget.transform.position - (Vector2)transform.position).normalized + (Vector2)_myEnemy.CurrentTarget.transform.position + new Vector2(targetPosDistance, targetPosHeight);
			if (!GameGlobals.Instance.Building.CurrentFloor.CurrentRoom.IsInsideRoom(m_targetPos, 32f)) {
				m_targetPos = ((Vector2)_myEnemy.CurrentTarget.transform.position - (Vector2)transform.position).normalized + (Vector2)_myEnemy.CurrentTarget.transform.position + new Vector2(-targetPosDistance, targetPosHeight);
			}
		}
		m_targetPos = GameGlobals.Instance.CurrentRoom.ClampToRoom(m_targetPos);
		Vector2 nearestPoint;
		if (NavMeshUtils2D.ClosestPositionOnNavMesh(m_targetPos, 100, out nearestPoint)) {
			m_targetPos = nearestPoint;
		}
		AWDebug.DrawDebugCross(m_targetPos, Color.cyan, 5);
		// Makes ProcessIdle keep this point for one second before recomputing.
		m_updateTimer = 1f;
	}

}
