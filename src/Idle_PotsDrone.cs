/*
 * Runs a ranged enemy through wander, attack and an optional hide-and-reveal loop. Wandering
 * steers a nav agent toward a point at the target's height, to one side of it. The enemy starts
 * attacking when it arrives, when time runs out or once it is vertically close to the target, and
 * a health drop while wandering sends it into hiding instead. The attack enables up to four ranged
 * attacks one after another by animation time, and after it ends the enemy hides or wanders again.
 * Hiding turns off damage, colliders, light and health bar until a time limit, a distance check or
 * a last-enemy check starts the reveal.
 */
using UnityEngine;

public class Idle_PotsDrone : IdleBehaviour {

	[Space,Header("Wander Times"), Tooltip("For how long will the enemy wander before attacking")]
	[SerializeField] ScalingValue wanderTimeMin;
	[SerializeField] ScalingValue wanderTimeMax;
	/// <summary>
	/// Compared against _stateTimer while hiding, so the reveal starts once the time spent hidden
	/// exceeds this value.
	/// </summary>
	[SerializeField] float maxHidingTime;

	[Header("Hide"), Tooltip("Hiding behaviour")]
	[SerializeField] float hideDistance = 400f;
	/// <summary>
	/// The hidden enemy reveals itself once the target is at least this far away.
	/// </summary>
	[SerializeField] float revealDistance = 400f;

	[Header("Ranged Attack")]
	[SerializeField] RangedAttack[] rangedAttack;

	[Header("Attack"), Tooltip("Distance in Y from the player that I'll stop to attack")]
	[SerializeField] float targetPosDistance;
	[Tooltip("Distance in X from the player that I'll try and move to")]
	[SerializeField] float targetPosOffset;

	private float m_animPhase;
	private Vector2 m_targetPos;
	private float m_updateTimer;
	/// <summary>
	/// Health baseline for spotting damage. It is updated every wander frame, so the wander check
	/// compares against the previous frame. It is set on attack entry and not updated during the
	/// attack, so the post-attack check covers the whole attack.
	/// </summary>
	private float m_storedHealth;

	[Space,Header("Debug")]
	[SerializeField] float m_calculatedWanderTimeMin;
	[SerializeField] float m_calculatedWanderTimeMax;

	protected override void Start() {
		base.Start();

		m_calculatedWanderTimeMin = wanderTimeMin.ScaledValue(_myEnemy.Difficulty);
		m_calculatedWanderTimeMax = wanderTimeMax.ScaledValue(_myEnemy.Difficulty);

		CreateNavAgentIfNeeded();
	}

	protected override IdleState State {
		get
		{
			return _idleState;
		}
		set
		{
			switch (value) {
				case IdleBehaviour.IdleState.IS_Wander: {
					// Every ranged attack is switched off and reset, so the next attack enables
					// them from the start.
					for (int i=0; i<rangedAttack.Length; i++) {
						if (rangedAttack[i]) {
							rangedAttack[i].enabled = false;
							rangedAttack[i].Reset();
						}
					}
					TurnAgent(true);
					m_storedHealth = _myEnemy.Health;
					_myEnemy.FaceTarget();
					_myEnemy.DoNotFire();
					_myEnemy.CanBeInterruptedBySuck = true;
					_myEnemy.CanKnockBack = true;
					_myEnemy.CanHitPause = false;
					ChooseTargetCoords();
					_myEnemyAnimationController.IdleMove();
					_stateTimerMax = Random.Range(m_calculatedWanderTimeMin, m_calculatedWanderTimeMax);
					break;
				}
				case IdleBehaviour.IdleState.IS_Attack: {
					TurnAgent(false);
					_myEnemy.MoveTargetPosition = transform.position;
					_myEnemy.FaceTarget();
					_myEnemy.CanBeInterruptedBySuck = false;
					_myEnemy.CanHitPause = false;
					// Firing is allowed here, and ProcessIdle keeps allowing it each attack frame.
					_myEnemy.DoNotFire(false);
					_myEnemyAnimationController.PlayAnim("Charge", false, true);
					AudioManager.Instance.PlayGhostAttack(_myEnemy);
					m_storedHealth = _myEnemy.Health;
					break;
				}
				case IdleBehaviour.IdleState.IS_HideStart: {
					TurnAgent(false);
					_myEnemy.MoveTargetPosition = transform.position;
					_myEnemyAnimationController.PlayAnim("Hide_Into", false, true);
					_myEnemy.Invincible();
					_myEnemy.CanKnockBack = false;
					// Colliders, light and health bar are switched off together with
					// invincibility, and IS_Reveal restores all four.
					_myEnemy.SwitchColliders(false);
					_myEnemy.PointLight.enabled = false;
					_myEnemy.DisableHealthBar();
					_myEnemy.DoNotFire();
					AudioManager.Instance.PlayGhostTransformDown(_myEnemy);
					m_storedHealth = _myEnemy.Health;
					break;
				}
				case IdleBehaviour.IdleState.IS_Hide: {
					TurnAgent(false);
					_myEnemy.MoveTargetPosition = transform.position;
					_myEnemy.DoNotFire();
					_myEnemyAnimationController.PlayAnim("Hide", true, false);
					break;
				}
				case IdleBehaviour.IdleState.IS_Reveal: {
					TurnAgent(false);
					_myEnemy.MoveTargetPosition = transform.position;
					_myEnemyAnimationController.PlayAnim("Hide_Out", false, true);
					_myEnemy.Invincible(false);
					_myEnemy.CanKnockBack = true;
					_myEnemy.SwitchColliders(true);
					_myEnemy.PointLight.enabled = true;
					_myEnemy.DisableHealthBar(false);
					_myEnemy.DoNotFire();
					AudioManager.Instance.PlayGhostTransformUp(_myEnemy);
					break;
				}
			}
			base.State = value;
		}
	}

	public override void ProcessIdle() {
		base.ProcessIdle();
		m_animPhase = _myEnemyAnimationController.AnimationTime;
		switch (State) {
			case IdleBehaviour.IdleState.IS_Wander: {
				// A new point is picked every two seconds or on arrival.
				if (m_updateTimer <= 0 || _myEnemy.AtPosition(m_targetPos)) {
					ChooseTargetCoords();
				} else {
					m_updateTimer -= Time.deltaTime;
				}
				// Checked before the hide test, so reaching any attack condition wins over hiding
				// in the same frame.
				if (_myEnemy.AtPosition(m_targetPos) || _stateTimer > _stateTimerMax || Mathf.Abs(transform.position.y - _myEnemy.CurrentTarget.transform.position.y) <= targetPosDistance) {
					if (m_agent.isActiveAndEnabled && m_agent.isOnNavMesh) {
						// Setting the destination to the current position stops the agent before
						// the attack.
						m_agent.destination = (Vector2)transform.position;
					}
					_myEnemy.MoveTargetPosition = transform.position;
					State = IdleBehaviour.IdleState.IS_Attack;
				}
				else if (CanIHide() && _myEnemy.Health < m_storedHealth) {
					State = IdleBehaviour.IdleState.IS_HideStart;
				}
				m_storedHealth = _myEnemy.Health;
				break;
			}
			case IdleBehaviour.IdleState.IS_Attack: {
				_myEnemy.DoNotFire(false);
				// Later attacks join as the animation time passes 0, 0.5, 1 and 1.5. Attacks
				// already enabled stay on until the next wander resets them.
				if (m_animPhase >= 0 && rangedAttack[0]) {
					rangedAttack[0].enabled = true;
				}
				if (m_animPhase >= 0.5 && rangedAttack[1]) {
					rangedAttack[1].enabled = true;
				}
				if (m_animPhase >= 1 && rangedAttack[2]) {
					rangedAttack[2].enabled = true;
				}
				if (m_animPhase >= 1.5 && rangedAttack[3]) {
					rangedAttack[3].enabled = true;
				}
				if (_animationFinished) {
					if (CanIHide()) {
						// Hides if the target is within hideDistance or health dropped at any
						// point since the attack began.
						if (IsPlayerCloseEnoughToHide() || _myEnemy.Health < m_storedHealth) {
							State = IdleBehaviour.IdleState.IS_HideStart;
						} else {
							State = IdleBehaviour.IdleState.IS_Wander;
						}
					} else {
						State = IdleBehaviour.IdleState.IS_Wander;
					}
				}
				break;
			}
			case IdleBehaviour.IdleState.IS_HideStart: {
				if (_animationFinished) {
					State = IdleBehaviour.IdleState.IS_Hide;
				}
				break;
			}
			case IdleBehaviour.IdleState.IS_Hide: {
				// The time limit is checked first, then distance, then whether this has become the
				// last enemy.
				if (_stateTimer > maxHidingTime) {
					State = IdleBehaviour.IdleState.IS_Reveal;
				}
				else if (Vector2.Distance(transform.position, _myEnemy.CurrentTarget.transform.position) >= revealDistance) {
					State = IdleBehaviour.IdleState.IS_Reveal;
				}
				else if (!CanIHide()) {
					State = IdleBehaviour.IdleState.IS_Reveal;
				}
				break;
			}
			case IdleBehaviour.IdleState.IS_Reveal: {
				if (_animationFinished) {
					State = IdleBehaviour.IdleState.IS_Wander;
				}
				break;
			}
		}
	}

	public override void IdleStarts() {
		base.IdleStarts();
		State = IdleBehaviour.IdleState.IS_Wander;
	}

	public override void IdleEnds() {
		base.IdleEnds();
	}

	public override void CleanUp() {
		base.CleanUp();
	}

	/// <summary>
	/// The last enemy never hides. Being the last enemy also ends an ongoing hide.
	/// </summary>
	private bool CanIHide() {
		if (EnemyManager.Instance.LastEnemy()) {
			return false;
		}
		return true;
	}

	private bool IsPlayerCloseEnoughToHide() {
		if (Vector2.Distance(transform.position, _myEnemy.CurrentTarget.transform.position) <= hideDistance) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// An equal x counts as left.
	/// </summary>
	private bool IsEnemyOnTheLeft() {
		if (((Vector2)transform.position - (Vector2)_myEnemy.CurrentTarget.transform.position).x > 0) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// The point is at the target's y, offset by targetPosOffset toward the enemy's side. Example:
	/// target (200,100), enemy at x 50, offset 120: the enemy is left, so the point is (80,100). If
	/// that is outside the room, (320,100) is used. The point is then clamped, snapped to the nav
	/// mesh when possible and sent to the agent.
	/// </summary>
	private void ChooseTargetCoords() {
		float direction = -1;
		if (!IsEnemyOnTheLeft()) {
			direction = 1;
		}
		m_targetPos = new Vector2(_myEnemy.CurrentTarget.transform.position.x + (direction*targetPosOffset), _myEnemy.CurrentTarget.transform.position.y);
		if (!GameGlobals.Instance.CurrentRoom.IsInsideRoom(m_targetPos, 32f)) {
			m_targetPos = new Vector2(_myEnemy.CurrentTarget.transform.position.x + (-direction*targetPosOffset), _myEnemy.CurrentTarget.transform.position.y);
		}
		m_targetPos = GameGlobals.Instance.CurrentRoom.ClampToRoom(m_targetPos);
		Vector2 nearestPoint;
		if (NavMeshUtils2D.ClosestPositionOnNavMesh(m_targetPos, 100, out nearestPoint)) {
			m_targetPos = nearestPoint;
		}
		if (m_agent.isActiveAndEnabled && m_agent.isOnNavMesh) {
			m_agent.destination = m_targetPos;
		}
		_myEnemy.MoveTargetPosition = m_targetPos;
		AWDebug.DrawDebugCross(m_targetPos, Color.cyan, 5);
		// Makes the wander loop keep this point for two seconds unless it is reached sooner.
		m_updateTimer = 2f;
	}

}
