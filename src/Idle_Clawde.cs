/*
 * Runs a melee enemy's idle loop as a state machine that never rests. It walks to a point level
 * with its target on one side, attacks with extended arm colliders for a fixed time while damaging
 * the environment, then walks back into position for the next attack. ProcessIdle checks each
 * state's exit condition every frame and assigns State. The State setter toggles invincibility,
 * knockback, firing and animations before passing the value to the base class. The enemy is
 * invincible while moving and vulnerable throughout the attack states.
 */
using UnityEngine;

public class Idle_Clawde : IdleBehaviour {

	[Space]
	[Header("Attack")]
	[Tooltip("Distance in X from the player when approaching for attack")]
	[SerializeField] float targetPosOffset;
	[Tooltip("Distance from the player that I'll stop to attack")]
	[SerializeField] Vector2 targetPosDistance;
	[Space]
	[Header("Melee Collision")]
	[Tooltip("Colliders that will be enabled for colliding with the player")]
	[SerializeField] GameObject[] extendedArmsCollision;
	[Tooltip("Colliders that will be enabled for damaging the environment")]
	[SerializeField] GameObject[] environmentDamageCollision;

	float m_updateTimer;
	/// <summary>
	/// Seconds spent in IS_Attack, measured with _stateTimer, before the attack winds down.
	/// </summary>
	[SerializeField] float maxTimeForAttack = 3;

	Vector2 m_targetPos;
	
	/// <summary>
	/// Parallel to environmentDamageCollision, index for index.
	/// </summary>
	EnemyEnvironmentDamage[] envDamage;

	protected override void Start () {
		base.Start();
		CreateNavAgentIfNeeded();
		// Slots stay null when an object has no EnemyEnvironmentDamage, and the loops that call
		// CauseDamage skip them.
		envDamage = new EnemyEnvironmentDamage[environmentDamageCollision.Length];
		for (int i = 0; i < environmentDamageCollision.Length; i++ ){
			if ( environmentDamageCollision[i].GetComponent<EnemyEnvironmentDamage>() != null){
				envDamage[i] = environmentDamageCollision[i].GetComponent<EnemyEnvironmentDamage>();
			}
		}	
	}
	
	protected override IdleState State {
		get{
			return _idleState;
		}
		set{
			switch ( value ){
				case IdleState.IS_Idle:
					TurnAgent(true);
					// Zeroing the timer makes the first charge frame pick a target at once.
					m_updateTimer = 0;
					_myEnemy.DoNotFire(true);
					_myEnemy.CanBeInterruptedBySuck = true;
					_myEnemy.CanKnockBack = true;
					_myEnemy.CanHitPause = false;
					_myEnemy.Invincible(true);
					break;
			
				case IdleState.IS_Charge_Charge:
					TurnAgent(true);
					_myEnemy.DoNotFire(true);
					_myEnemy.CanBeInterruptedBySuck = true;
					_myEnemy.CanKnockBack = true;
					_myEnemy.CanHitPause = false;
					_myEnemyAnimationController.IdleMove();
					_myEnemyAnimationController.Facing(false);
					_myEnemy.Invincible(true);
					m_updateTimer = 0;
				break;

				case IdleState.IS_Attack_In:
					TurnAgent(false);
					// Environment damage fires on entering IS_Attack_In and again on entering
					// IS_Attack.
					for (int i = 0; i < envDamage.Length; i++ ){
						if (envDamage[i] != null) envDamage[i].CauseDamage();
					}
					_myEnemy.DoNotFire(true);
					_myEnemy.CanKnockBack = false;
					_myEnemy.MoveTargetPosition = transform.position;
					_myEnemyAnimationController.PlayAnim("Charge_Pre", false, true);
					_myEnemyAnimationController.Facing(false);
					_myEnemy.Invincible(false);
					AudioManager.Instance.PlayGhostAttack(_myEnemy);
					AudioManager.Instance.PlaySFX(transform, "EnemyAttack_ClawdeArms");
				break;
			
				case IdleState.IS_Attack:
					// The arm colliders are active only from IS_Attack until IS_Attack_Out turns
					// them off.
					SetMeleeCollision();
					for (int i = 0; i < envDamage.Length; i++ ){
						if (envDamage[i] != null) envDamage[i].CauseDamage();
					}
					_myEnemy.DoNotFire(true);
					_myEnemy.CanBeInterruptedBySuck = false;
					_myEnemy.CanKnockBack = false;
					_myEnemy.Invincible(false);
					_myEnemyAnimationController.PlayAnim("Charge", true, true);
					_myEnemyAnimationController.Facing(false);
				break;
				
				case IdleState.IS_Attack_Out:
					_myEnemy.DoNotFire(true);
					_myEnemy.CanKnockBack = false;
					SetMeleeCollision(false);
					_myEnemy.Invincible(false);
					_myEnemyAnimationController.PlayAnim("Charge_End", false, true);
					_myEnemyAnimationController.Facing(false);
				break;
			}
			
			base.State = value;
		}
	}
	
	public override void ProcessIdle(){
		base.ProcessIdle();
		
		switch ( State ){
			case IdleState.IS_Idle:
				// IS_Idle has no wait here. It moves straight to the chase on its first frame.
				State = IdleState.IS_Charge_Charge;
				break;
				
			case IdleState.IS_Charge_Charge:
				if (m_updateTimer <= 0){
					ChooseTargetCoords();
				}else{
					m_updateTimer -= Time.deltaTime;
				}
				
				// Besides arriving at the target point, the enemy attacks once it is inside a box
				// around the target. For example, with targetPosDistance (48,16), a target 30 to
				// the right and 10 below triggers the attack.
				if (_myEnemy.AtPosition(m_targetPos) || (Mathf.Abs(transform.position.x - _myEnemy.CurrentTarget.transform.position.x) <= targetPosDistance.x
				   && Mathf.Abs (transform.position.y - _myEnemy.CurrentTarget.transform.position.y) <= targetPosDistance.y)){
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
				if (_stateTimer >= maxTimeForAttack){
					State = IdleState.IS_Attack_Out;
				}
			break;
			
			case IdleState.IS_Attack_Out:
				if (_animationFinished){
					// Stops the arm sound that was started on entering IS_Attack_In, then returns
					// to the chase for the next attack.
					AudioManager.Instance.StopSFX(transform);
					State = IdleState.IS_Charge_Charge;
				}
			break;
		}
	}
		
	public override void IdleStarts(){
		base.IdleStarts();
		State = IdleState.IS_Charge_Charge;
	}

	public override void IdleEnds(){
		base.IdleEnds();
	}
	
	public override void CleanUp(){
		base.CleanUp();
		// The sound is also stopped here, so cleanup during an attack does not leave it playing.
		AudioManager.Instance.StopSFX(transform);
	}
	
	private void SetMeleeCollision(bool bEnable = true){
		if (bEnable){
			for (int i = 0; i < extendedArmsCollision.Length; i++ ){
				extendedArmsCollision[i].SetActive(true);
			}
		}else{
			for (int i = 0; i < extendedArmsCollision.Length; i++ ){
				extendedArmsCollision[i].SetActive(false);
			}
		}
	}
	
	private bool IsEnemyOnTheLeft(){
		// A positive x means this object is right of the target. Equal x counts as left.
		if ( ((Vector2)transform.position - (Vector2)_myEnemy.CurrentTarget.transform.position).x > 0 ){
			return false;
		}
		
		return true;
	}
	
	private void ChooseTargetCoords(){
		
		// The sign keeps the approach on the side the enemy is already on. For example, target at
		// x=100 with targetPosOffset 40 gives x=60 when this object is left of it, or 140 when
		// right.
		float offset = -1;
		
		if (!IsEnemyOnTheLeft()){
			offset = 1;
		}
		
		m_targetPos = new Vector2(_myEnemy.CurrentTarget.transform.position.x + offset * targetPosOffset,_myEnemy.CurrentTarget.transform.position.y);
		
		// If that side falls outside the room with a margin of 32, the opposite side is used.
		if ( !GameGlobals.Instance.CurrentRoom.IsInsideRoom(m_targetPos,32) ){
			m_targetPos = new Vector2(_myEnemy.CurrentTarget.transform.position.x + -offset * targetPosOffset,_myEnemy.CurrentTarget.transform.position.y);
		}
		
		// The point is clamped to the room, then snapped to the nav mesh within 100, falling back
		// to the clamped point.
		m_targetPos = GameGlobals.Instance.CurrentRoom.ClampToRoom(m_targetPos, 0, 0, 0, 0);

		Vector2 storeValue;
		bool pointAvailable = NavMeshUtils2D.ClosestPositionOnNavMesh(m_targetPos, 100, out storeValue);
		
		if (pointAvailable){
			m_targetPos = storeValue;
		}

		if (m_agent.isActiveAndEnabled && m_agent.isOnNavMesh){
			m_agent.destination = m_targetPos;
		}
			
		_myEnemy.MoveTargetPosition = m_targetPos;
		
		AWDebug.DrawDebugCross(m_targetPos,Color.cyan,5);
		
		// Retargeting happens again after one second while the chase continues.
		m_updateTimer = 1;
	}
}
