/*
 * Runs an enemy's idle loop as a state machine. The enemy waits a random time, chases a spot
 * beside its current target, plays a three-step charge attack, then flees to a random point in the
 * room and waits again. Each frame ProcessIdle checks the current state's exit condition and
 * assigns State. The State setter applies that state's agent, flag and animation changes before
 * passing the value to the base class. ChooseTargetCoords and FleeToRandomSpot both clamp their
 * point to the room, snap it to the nav mesh, and push it to both the agent and
 * MoveTargetPosition.
 */
using UnityEngine;
using UnityEngine.Events;

public class Idle_Chicken : IdleBehaviour {

	[Space]
	[Header("Idle Times")]
	[Tooltip("For how long will the idle last?")]
	[SerializeField] ScalingValue idleTimeMin;
	[SerializeField] ScalingValue idleTimeMax;

	[Space]
	[Header("Attack")]
	[Tooltip("Distance in X and Y from the player when approaching for attack. Use the offset to offset the position of the attack")]
	[SerializeField] Vector2 targetPosDistance;
	/// <summary>
	/// targetPosDistance.x and .y set how far left/right or above/below the target
	/// ChooseTargetCoords aims. targetPosOffset.x shifts side approaches vertically, and
	/// targetPosOffset.y shifts top and bottom approaches horizontally.
	/// </summary>
	[SerializeField] Vector2 targetPosOffset;
	/// <summary>
	/// Chase destination, recomputed at most once per second while in IS_Charge_Charge.
	/// </summary>
	Vector2 m_targetPos;

	Vector2 m_randomPos;
	[Space]
	[Header("Follow")]
	[Tooltip("Adjust follow speed and acceleration")]
	[SerializeField] float followSpeed = 65;
	[SerializeField] float followAcceleration = 70;
	[SerializeField] float maxTimeToFollow = 8;

	[Space]
	[Header("Flee")]
	[Tooltip("Adjust flee speed, acceleration and time when retreating")]
	[SerializeField] float fleeSpeed = 150;
	[SerializeField] float fleeAcceleration = 130f;
	[SerializeField] float maxTimeToFlee = 5;

	private Vector2 m_enemyDirection;
	/// <summary>
	/// Degrees written as a side effect of IsEnemyOnTheLeft and IsEnemyAtTheBottom.
	/// ChooseTargetCoords reads it only after one of them has run.
	/// </summary>
	private float m_EnemyAngle;

	/// <summary>
	/// Seconds left before the chase target is recomputed. ChooseTargetCoords resets it to 1.
	/// </summary>
	private float m_updateTimer;

	[Space]
	[Header("Debug")]
	[SerializeField] float m_calculatedIdleTimeMin;
	[SerializeField] float m_calculatedIdleTimeMax;

	protected override void Start () {
		base.Start();
		// Both bounds are fixed once from the enemy's difficulty here, and every later IS_Idle
		// entry draws its wait time between them.
		m_calculatedIdleTimeMin = idleTimeMin.ScaledValue(_myEnemy.Difficulty);
		m_calculatedIdleTimeMax = idleTimeMax.ScaledValue(_myEnemy.Difficulty);
		CreateNavAgentIfNeeded();
	}

	protected override IdleState State {
		get{
			return _idleState;
		}
		set{
			switch (value){
				case IdleState.IS_Idle:
					TurnAgent(true);
					_myEnemy.DoNotFire(true);
					_myEnemy.CanBeInterruptedBySuck = true;
					_myEnemy.CanKnockBack = true;
					_myEnemy.CanHitPause = false;
					_myEnemyAnimationController.IdleStill();
					_myEnemy.FaceTarget();
					// Float Random.Range, so the wait can land anywhere between the two bounds,
					// both included.
					_stateTimerMax = Random.Range(m_calculatedIdleTimeMin,m_calculatedIdleTimeMax);
					break;

				case IdleState.IS_Charge_Charge:
					TurnAgent(true);
					SetSpeed(followSpeed,followAcceleration,_myEnemy._angrySpeedMultiplier);
					_myEnemy.CanKnockBack = false;
					_myEnemyAnimationController.PlayAnim("Idle_Move", true, false);
				break;

			case IdleState.IS_Attack_In:
					TurnAgent(false);
					// Pins the move target to the current spot so the enemy stays put during the
					// wind-up.
					_myEnemy.MoveTargetPosition = transform.position;
					_myEnemy.DoNotFire(true);
					_myEnemy.FaceTarget();
					_myEnemyAnimationController.PlayAnim("Charge_Pre", false, true);
					AudioManager.Instance.PlayGhostAttack(_myEnemy);
				break;
			
			case IdleState.IS_Attack:
					_myEnemy.CanBeInterruptedBySuck = false;
					_myEnemy.DoNotFire(false);
					_myEnemyAnimationController.PlayAnim("Charge", false, true);
				break;
				
			case IdleState.IS_Attack_Out:
					_myEnemy.DoNotFire(true);
					_myEnemyAnimationController.PlayAnim("Charge_End", false, true);
				break;
				
			case IdleState.IS_Retreat:	
					TurnAgent(true);
					SetSpeed(fleeSpeed,fleeAcceleration,_myEnemy._angrySpeedMultiplier);
					_myEnemy.CanBeInterruptedBySuck = true;
					_myEnemyAnimationController.PlayAnim("Move_Panic", true, false);
					FleeToRandomSpot();
			   break;
			}
			
			// The state-specific changes above run first. The base class is only then handed the
			// new value.
			base.State = value;
		}
	}

	public override void ProcessIdle(){
		base.ProcessIdle();
		
		switch (State){
			case IdleState.IS_Idle:
				if (_stateTimer > _stateTimerMax){
					State = IdleState.IS_Charge_Charge;
				}
			break;

			case IdleState.IS_Charge_Charge:
					if (m_updateTimer <= 0){
						ChooseTargetCoords();
					}else{
						m_updateTimer -= Time.deltaTime;
					}
					
				// Because the two distance checks are OR'ed, the chase stops within the larger of
				// targetPosDistance.x and .y. For example, with (40, 24), any distance up to 40
				// ends it. Running past maxTimeToFollow also ends it.
				if (_myEnemy.AtPosition(m_targetPos) || _stateTimer > maxTimeToFollow ||
				    Vector2.Distance( transform.position, m_targetPos ) <= targetPosDistance.x
				    || Vector2.Distance( transform.position, m_targetPos ) <= targetPosDistance.y){
					// The destination is only written when the agent is enabled and on the nav
					// mesh. MoveTargetPosition is set either way.
					if (m_agent.isActiveAndEnabled && m_agent.isOnNavMesh){
						m_agent.destination = transform.position;
					}
					_myEnemy.MoveTargetPosition = transform.position;
					State = IdleState.IS_Attack_In;
				}
			break;

			case IdleState.IS_Attack_In:
				if (_animationFinished){
					State = IdleState.IS_Attack;
				}
			break;
			
			case IdleState.IS_Attack:
				if (_animationFinished){
					State = IdleState.IS_Attack_Out;
				}
			break;
			
			case IdleState.IS_Attack_Out:
				if (_animationFinished){
					State = IdleState.IS_Retreat;
				}
			break;
			
			case IdleState.IS_Retreat:
				// Retreat ends on arrival at the point FleeToRandomSpot chose, or after
				// maxTimeToFlee seconds, whichever comes first.
				if (_myEnemy.AtPosition(_myEnemy.MoveTargetPosition) || _stateTimer > maxTimeToFlee ){
					if (m_agent.isActiveAndEnabled && m_agent.isOnNavMesh){
						m_agent.destination = transform.position;
					}
					_myEnemy.MoveTargetPosition = transform.position;
					State = IdleState.IS_Idle;
				}
			break;
		}
	}
		
	public override void IdleStarts(){
		base.IdleStarts();
		// A fresh idle phase opens with the attack wind-up rather than the random wait.
		State = IdleState.IS_Attack_In;
	}

	public override void IdleEnds(){
		base.IdleEnds();
	}
	
	public override void CleanUp(){
		base.CleanUp();
	}

	private bool IsEnemyOnTheLeft(){
		// Direction from the target to this object. An x of zero counts as left.
		m_enemyDirection = ((Vector2)transform.position - (Vector2)_myEnemy.CurrentTarget.transform.position).normalized;
		// atan2(x, y) measures from straight up: 0 is above the target, 90 to its right, -90 to
		// its left, and ±180 below it.
		m_EnemyAngle = Mathf.Atan2(m_enemyDirection.x, m_enemyDirection.y) * Mathf.Rad2Deg;
		
		if (m_enemyDirection.x > 0){
			return false;
		}
			
		return true;
	}
	
	private bool IsEnemyAtTheBottom(){
		m_enemyDirection = ((Vector2)transform.position - (Vector2)_myEnemy.CurrentTarget.transform.position).normalized;
		m_EnemyAngle = Mathf.Atan2(m_enemyDirection.x, m_enemyDirection.y) * Mathf.Rad2Deg;
		
		if (m_enemyDirection.y > 0){
			return false;
		}
		
		return true;
	}
	
	private void ChooseTargetCoords(){
		
		// Left case example: self at (-10,0) and target at (0,0) give angle -90. The point becomes
		// (1,0) + (0,0) + (-targetPosDistance.x, targetPosOffset.x). The added unit vector points
		// from self past the target. If that point falls outside the room with a margin of 32, the
		// right side is used instead.
		if (IsEnemyOnTheLeft() && m_EnemyAngle < -45 && m_EnemyAngle > -135){
			m_targetPos = ( (Vector2)_myEnemy.CurrentTarget.transform.position - (Vector2)transform.position ).normalized + (Vector2)_myEnemy.CurrentTarget.transform.position + new Vector2(-targetPosDistance.x, targetPosOffset.x);
			if ( !GameGlobals.Instance.Building.CurrentFloor.CurrentRoom.IsInsideRoom(m_targetPos,32)){
				m_targetPos = ( (Vector2)_myEnemy.CurrentTarget.transform.position - (Vector2)transform.position ).normalized + (Vector2)_myEnemy.CurrentTarget.transform.position + new Vector2(targetPosDistance.x, targetPosOffset.x);
			}		
		}
		
		if (!IsEnemyOnTheLeft() && m_EnemyAngle > 45 && m_EnemyAngle < 135){
			m_targetPos = ( (Vector2)_myEnemy.CurrentTarget.transform.position - (Vector2)transform.position ).normalized + (Vector2)_myEnemy.CurrentTarget.transform.position + new Vector2(targetPosDistance.x, targetPosOffset.x);
			if ( !GameGlobals.Instance.Building.CurrentFloor.CurrentRoom.IsInsideRoom(m_targetPos,32)){
				m_targetPos = ( (Vector2)_myEnemy.CurrentTarget.transform.position - (Vector2)transform.position ).normalized + (Vector2)_myEnemy.CurrentTarget.transform.position + new Vector2(-targetPosDistance.x, targetPosOffset.x);
			}	
		}
		
		if (IsEnemyAtTheBottom()){ 
			if (m_EnemyAngle > 135 || m_EnemyAngle < -135){ 
				m_targetPos = ( (Vector2)_myEnemy.CurrentTarget.transform.position - (Vector2)transform.position ).normalized + (Vector2)_myEnemy.CurrentTarget.transform.position + new Vector2(targetPosOffset.y, -targetPosDistance.y);
				if ( !GameGlobals.Instance.Building.CurrentFloor.CurrentRoom.IsInsideRoom(m_targetPos,32)){
					m_targetPos = ( (Vector2)_myEnemy.CurrentTarget.transform.position - (Vector2)transform.position ).normalized + (Vector2)_myEnemy.CurrentTarget.transform.position + new Vector2(targetPosOffset.y, targetPosDistance.y);
				}	
			}
		
		}
		
		// This branch covers angles between -45 and 45 other than 0. An angle of exactly 0, ±45 or
		// ±135 matches none of the four branches, so m_targetPos keeps its previous value.
		if (!IsEnemyAtTheBottom() && m_EnemyAngle > 0 && m_EnemyAngle < 45 || m_EnemyAngle < 0 && m_EnemyAngle > -45){ 
			m_targetPos = ( (Vector2)_myEnemy.CurrentTarget.transform.position - (Vector2)transform.position ).normalized + (Vector2)_myEnemy.CurrentTarget.transform.position + new Vector2(targetPosOffset.y, targetPosDistance.y);
			if ( !GameGlobals.Instance.Building.CurrentFloor.CurrentRoom.IsInsideRoom(m_targetPos,32)){
				m_targetPos = ( (Vector2)_myEnemy.CurrentTarget.transform.position - (Vector2)transform.position ).normalized + (Vector2)_myEnemy.CurrentTarget.transform.position + new Vector2(targetPosOffset.y, -targetPosDistance.y);
			}	
		}

		// Zero margins clamp the point to the room's own bounds.
		m_targetPos = GameGlobals.Instance.CurrentRoom.ClampToRoom(m_targetPos, 0, 0, 0, 0);

		Vector2 storeValue;
		// The point snaps to the nearest nav mesh position within 100. If none is found, the
		// clamped point is used as is.
		bool pointAvailable = NavMeshUtils2D.ClosestPositionOnNavMesh(m_targetPos, 100, out storeValue);
		
		if (pointAvailable){
			m_targetPos = storeValue;
		}

		if (m_agent.isActiveAndEnabled && m_agent.isOnNavMesh){
			m_agent.destination = m_targetPos;
		}
			
		_myEnemy.MoveTargetPosition = m_targetPos;
		
		AWDebug.DrawDebugCross(m_targetPos,Color.cyan,5);
		
		// Retargeting happens again after one second, so the chase follows a moving target.
		m_updateTimer = 1;
	}
	
	private void FleeToRandomSpot(){
		// Only the first EnemyProjectile under the manager is checked. It replaces this object's
		// position as the flee origin only when it is a grenade.
		EnemyProjectile grenade = EnemyProjectileManager.Instance.GetComponentInChildren<EnemyProjectile>();
		
		//If there's a grenade flying, it picks that as the source for fleeing
		Vector2 origin = (Vector2)gameObject.transform.position;
		
		if (grenade && grenade.IsGrenade ){
			origin = grenade.GetProjectileEndPosition;
		}

		//Get a random position in the room away from the player
		m_randomPos = GameGlobals.Instance.Building.CurrentFloor.CurrentRoom.GetRoomPositionAwayFrom(origin, _myEnemy.fleeDistance, true);

		// Same clamp and nav mesh snap as ChooseTargetCoords, applied to the flee point.
		m_randomPos = GameGlobals.Instance.CurrentRoom.ClampToRoom(m_randomPos, 0, 0, 0, 0);

		Vector2 storeValue;
		bool pointAvailable = NavMeshUtils2D.ClosestPositionOnNavMesh(m_randomPos, 100, out storeValue);
		
		if (pointAvailable){
			m_randomPos = storeValue;
		}

		if (m_agent.isActiveAndEnabled && m_agent.isOnNavMesh){
			m_agent.destination = m_randomPos;
		}
		_myEnemy.MoveTargetPosition = m_randomPos;
		
		AWDebug.DrawDebugCross(m_randomPos,Color.cyan,5);
	}
}
