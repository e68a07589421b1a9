using UnityEngine;
using UnityEngine.AI;
using System.Collections.Generic;

/// <summary>
/// Medic idle loop: follows the enemy chosen by Target_NearestEnemy, then charges a wave that heals
/// or grants medic invincibility depending on m_EnemyBehaviour.
/// </summary>
public class Idle_Medic : IdleBehaviour
{
	private enum EnemyBehaviour
	{
		Office_Healer,
		Park_Healer,
		Restaurant_Healer,
		Factory_Healer,
		Ghostworld_Healer
	};

	#region Serialized Fields
	[Space]
	[Header("Follow")]
	[Tooltip("How close to it's target does this ghost want to be?")]
	[SerializeField]
	private Vector2 minimumFollowDistance;
	[Tooltip("How fast to follow target")]
	[SerializeField]
	private float followSpeed;
	[Tooltip("When should I speed up to catch up to the target?")]
	[SerializeField]
	private float speedUpDistance = 200.0f;
	[Tooltip("How fast to catch up to target")]
	[SerializeField]
	private float catchUpSpeed;
	[Tooltip("Time I spend following between heals")]
	[SerializeField]
	private ScalingValue followTime;
	[Tooltip("How much health does a target enemy must have left before we can call a spontaneous heal?")]
	[SerializeField]
	private int healthPercentage = 20;

	[Space]
	[Header("Healing")]
	[Tooltip("How long to heal for")]
	[SerializeField]
	private float healTime = 4.0f;
	[Tooltip("How much I can heal each enemy - percentage to their StartHealth value")]
	[SerializeField]
	private ScalingValue healPercentage;
	[Tooltip("Prefab for explosion and healer VFX")]
	[SerializeField]
	private GameObject medicExplosion;
	[Tooltip("Prefab for enemy VFX")]
	[SerializeField]
	private GameObject enemyVFX;

	[Space]
	[Tooltip("Choose Healer type")]
	[SerializeField]
	private EnemyBehaviour m_EnemyBehaviour;

	[Space]
	[Header("Debug")]
	[SerializeField]
	private float m_calculatedFollowTime;
	[SerializeField]
	private int m_calculatedHealPercentage;
	#endregion

	private System.Collections.Generic.List<GameObject> allObjectsInExplosion = new System.Collections.Generic.List<GameObject>();
	private System.Collections.Generic.List<GameObject> allVFX = new System.Collections.Generic.List<GameObject>();
	private System.Collections.Generic.List<GameObject> m_healedObjects = new System.Collections.Generic.List<GameObject>();
	private Vector2 m_targetPos;
	private Vector2 m_enemyDirection;
	private Vector2 navMeshpoint;
	private float m_EnemyAngle;
	private float m_updateTimer;
	private float m_healTime;
	private float m_cooldownHealTime;
	private bool m_FindAllEnemies;
	private GameObject m_medicWave;
	private GameObject m_enemyVFX;
	private Explosion m_explosion;
	private Target_NearestEnemy m_targetEnemy;

	/// <summary>
	/// Scaled values are computed once here, so a later change to Difficulty has no effect on this
	/// medic.
	/// </summary>
	protected override void Start()
	{
		base.Start();

		m_calculatedFollowTime = followTime.ScaledValue(_myEnemy.Difficulty);
		m_calculatedHealPercentage = (int)healPercentage.ScaledValue(_myEnemy.Difficulty);
		m_targetEnemy = gameObject.GetComponent<Target_NearestEnemy>();

		CreateNavAgentIfNeeded();
		// High acceleration lets the agent switch between followSpeed and catchUpSpeed almost at
		// once.
		if (m_agent)
			m_agent.acceleration = 200;
	}

	//when the medic is dazed, removes medic invincibility on enemies and destroys the medic wave and enemy VFX
	protected override void Update()
	{
		// This runs every frame while dazed, so the cleanup below must stay repeatable; Destroy on
		// an already destroyed object is ignored by Unity.
		if (_myEnemy.State == Enemy.EnemyState.ES_dazed)
		{
			switch (m_EnemyBehaviour)
			{
				case EnemyBehaviour.Factory_Healer:
				case EnemyBehaviour.Ghostworld_Healer:
					RemoveMedicInvincibility();
					break;
			}

			if (m_medicWave != null)
			{
				Destroy(m_medicWave);
			}
			if (allVFX != null)
			{
				if (allVFX.Count > 0)
				{
					for (int i = 0; i < allVFX.Count; i++)
					{
						Destroy(allVFX[i]);
					}
				}
			}
		}
	}

	/// <summary>
	/// The setter runs the entry actions of the new state before base.State stores it, so
	/// base.State still holds the old state while they run.
	/// </summary>
	protected override IdleState State
	{
		get { return _idleState; }
		set
		{
			switch (value)
			{
				case IdleState.IS_Move_Moving:
					//Remove medic invincibility on placement
					switch (m_EnemyBehaviour)
					{
						case EnemyBehaviour.Factory_Healer:
						case EnemyBehaviour.Ghostworld_Healer:
							RemoveMedicInvincibility();
							break;
					}
					switch (m_EnemyBehaviour)
					{
						case EnemyBehaviour.Office_Healer:
						case EnemyBehaviour.Park_Healer:
						case EnemyBehaviour.Restaurant_Healer:
							// Gives a 2 second delay before ShouldHealTarget can trigger another
							// low health heal.
							m_cooldownHealTime = 2;
							// Undoes the self invincibility that IS_Attack_In sets for these three
							// types.
							_myEnemy.Invincible(false);
							break;
					}
					TurnAgent(true);
					SetSpeed(followSpeed, m_agent.acceleration, _myEnemy._angrySpeedMultiplier);
					_myEnemy.CanBeInterruptedBySuck = true;
					_myEnemy.CanHitPause = false;
					_myEnemy.CanKnockBack = true;
					_myEnemyAnimationController.IdleMove();
					_stateTimerMax = m_calculatedFollowTime;
					UpdateMoveTargetPos();
					// The lists are only emptied here and not destroyed; the VFX objects stay
					// parented to the healed enemies.
					if (allObjectsInExplosion != null)
					{
						if (allObjectsInExplosion.Count > 0)
						{
							allObjectsInExplosion.Clear();
						}
					}
					if (allVFX != null)
					{
						if (allVFX.Count > 0)
						{
							allVFX.Clear();
						}
					}
					break;

				case IdleState.IS_Attack_In:
					TurnAgent(false);
					_myEnemy.MoveTargetPosition = transform.position;
					_myEnemy.CanBeInterruptedBySuck = false;
					_myEnemy.CanHitPause = false;
					_myEnemy.CanKnockBack = false;
					switch (m_EnemyBehaviour)
					{
						case EnemyBehaviour.Office_Healer:
						case EnemyBehaviour.Park_Healer:
						case EnemyBehaviour.Restaurant_Healer:
							_myEnemy.Invincible(true);
							break;
					}
					_myEnemyAnimationController.PlayAnim("Charge_Pre", false, true);
					AudioManager.Instance.PlayGhostAttack(_myEnemy);
					// Lets HealEnemies read the explosion hit list during this attack.
					m_FindAllEnemies = true;
					m_healedObjects.Clear();
					break;

				case IdleState.IS_Attack:
					//Create wave
					m_medicWave = Instantiate(medicExplosion, _myEnemy.midPosition.position, transform.rotation);			
					// The explosion may be inactive in the prefab; passing true still finds it.
					m_explosion = m_medicWave.transform.GetComponentInChildren<Explosion>(true);

					switch (m_EnemyBehaviour)
					{
						//Heal enemy instantly
						case EnemyBehaviour.Office_Healer:
							_myEnemyAnimationController.PlayAnim("Charge", false, true);
							// Office heals only the followed target, so the wave moves with the
							// medic and serves as the heal source.
							m_medicWave.transform.SetParent(gameObject.transform);
							if (_myEnemy.CurrentTarget != null)
							{
								//heals a percentage of the target's StartHealth (amount of health they start with)
								m_targetEnemy.TargetEnemy.HitByExplosion(m_explosion.gameObject, -(m_targetEnemy.TargetEnemy.StartHealth * m_calculatedHealPercentage / 100f), false, false, false);
								EnemyVFX(m_targetEnemy.TargetEnemy);
							}
							break;

						//Heals enemies instantly as they enter spherical explosion wave
						case EnemyBehaviour.Park_Healer:
							_myEnemyAnimationController.PlayAnim("Charge", false, true);
							m_explosion.enabled = true;							
							break;

						//Adds Medic Invincibility to enemies for X amount of time by radius
						case EnemyBehaviour.Factory_Healer:
							m_healTime = healTime;
							_myEnemyAnimationController.PlayAnim("Charge", true, true);
							m_explosion.enabled = true;
							break;

						//Restaurant idle attack - same as Park_Healer Idle (placed seperatly in case new animations are wanted)
						case EnemyBehaviour.Restaurant_Healer:
							_myEnemyAnimationController.PlayAnim("Charge", false, true);
							m_explosion.enabled = true;
							// Start and end scale are the same, so the wave appears at full size
							// at once instead of growing.
							m_explosion._startScale = 1500f;
							m_explosion._endScale = 1500f;
							break;

						//Heals enemies and adds Medic Invincibility to all enemies for X amount of time by radius
						case EnemyBehaviour.Ghostworld_Healer:
							m_healTime = healTime;
							_myEnemyAnimationController.PlayAnim("Charge", true, true);
							m_explosion.enabled = true;
							m_explosion._startScale = 1500f;
							m_explosion._endScale = 1500f;
							break;
					}
					break;

				case IdleState.IS_Attack_Out:
					_myEnemyAnimationController.PlayAnim("Charge_End", false, true);
					break;

				case IdleState.IS_Charge_Charge:
					TurnAgent(false);
					if (_myEnemy.CurrentTarget != null)
					{
						m_targetPos = _myEnemy.CurrentTarget.transform.position;
					}
					_myEnemy.MoveTargetPosition = m_targetPos;
					_myEnemyAnimationController.PlayAnim("Move_Panic", true, true);
					break;
			}
			base.State = value;
		}
	}

	public override void ProcessIdle()
	{
		base.ProcessIdle();

		switch (State)
		{
			case IdleState.IS_Move_Moving:
				// Falls back to chasing the player when the medic is the last enemy or has no
				// enemy to follow.
				if (EnemyManager.Instance.LastEnemy() || m_targetEnemy.TargetEnemy == null)
				{
					State = IdleState.IS_Charge_Charge;
					break;
				}
				else
				{
					// Recomputes the follow point about once a second, because UpdateMoveTargetPos
					// resets m_updateTimer to 1.
					if (m_updateTimer <= 0)
					{
						AdjustFollowSpeedOnDistance();
						UpdateMoveTargetPos();
					}
					else
						m_updateTimer -= Time.deltaTime;

					if (_myEnemy.CurrentTarget != null)
					{
						switch (m_EnemyBehaviour)
						{
							//keep following until assigned timer has run out or if target enemy is in lower health
							case EnemyBehaviour.Office_Healer:
							case EnemyBehaviour.Park_Healer:
							case EnemyBehaviour.Restaurant_Healer:
								// The lower health shortcut applies only to the three types that
								// heal a single target or nearby enemies.
								if (_stateTimer > _stateTimerMax || ShouldHealTarget())
								{
									State = IdleState.IS_Attack_In;
								}
								break;

							//keep following until assigned timer has run out
							case EnemyBehaviour.Factory_Healer:
							case EnemyBehaviour.Ghostworld_Healer:
								if (_stateTimer > _stateTimerMax)
								{
									State = IdleState.IS_Attack_In;
								}
								break;
						}

						break;
					}
				}				
				break;

			case IdleState.IS_Attack_In:
				if (_animationFinished)
				{
					State = IdleState.IS_Attack;
				}
				break;

			case IdleState.IS_Attack:
				// This call is made on every frame of IS_Attack.
				AudioManager.Instance.PlaySFX(transform, "EnemyAttack_Medic");

				switch (m_EnemyBehaviour)
				{
					case EnemyBehaviour.Office_Healer:
						if (_animationFinished)
						{
							State = IdleState.IS_Attack_Out;
						}
						break;

					case EnemyBehaviour.Park_Healer:
					case EnemyBehaviour.Restaurant_Healer:
						HealEnemies();	
						
						if (_animationFinished)//Find all nearby enemies and heal for set amount - no temp invincibility
						{						
							State = IdleState.IS_Attack_Out;
						}
						break;

					// Factory and Ghostworld stay in IS_Attack for healTime seconds, not for the
					// length of the animation.
					case EnemyBehaviour.Factory_Healer:
						HealEnemies(false, true);
						m_healTime -= Time.deltaTime;

						if (m_healTime <= 0)
						{
							State = IdleState.IS_Attack_Out;
						}
						break;

					case EnemyBehaviour.Ghostworld_Healer:
						HealEnemies(true, true);
						m_healTime -= Time.deltaTime;

						if (m_healTime <= 0)
						{
							State = IdleState.IS_Attack_Out;
						}
						break;					
				}			
				break;

			case IdleState.IS_Attack_Out:
				if (_animationFinished)
				{
					State = IdleState.IS_Move_Moving;
				}
				break;

			case IdleState.IS_Charge_Charge:
				if (_myEnemy.AtPosition(m_targetPos))
				{
					if (_myEnemy.CurrentTarget != null)
					{
						m_targetPos = _myEnemy.CurrentTarget.transform.position;
					}
					_myEnemy.MoveTargetPosition = m_targetPos;
				}

				// A new follow target makes the medic leave the player chase and go back to
				// following.
				if (m_targetEnemy.TargetEnemy != null)
				{
					State = IdleState.IS_Move_Moving;
				}
				break;
		}
	}

	public override void IdleStarts()
	{
		base.IdleStarts();
		State = IdleState.IS_Move_Moving;
	}


	public override void IdleEnds()
	{
		base.IdleEnds();
	}

	public override void CleanUp()
	{
		base.CleanUp();

		switch (m_EnemyBehaviour)
		{
			case EnemyBehaviour.Factory_Healer:
			case EnemyBehaviour.Ghostworld_Healer:
				RemoveMedicInvincibility();
				break;
		}

		if (m_medicWave != null)
		{
			Destroy(m_medicWave);
		}
		if (allVFX != null)
		{
			if (allVFX.Count > 0)
			{
				for (int i = 0; i < allVFX.Count; i++)
				{
					Destroy(allVFX[i]);
				}
			}
		}		
	}

	//if enemy target found, add object to explosion radius list. if in radius allow healing on current enemy target
	private void HealEnemies(bool _heal = true, bool _addInvincibility = false)
	{
		if (_myEnemy.CurrentTarget == null)
		{
			return;
		}

		if (m_FindAllEnemies)
		{
			// This stores a reference to the explosion's list, so clearing allObjectsInExplosion
			// later clears that same list.
			allObjectsInExplosion = m_explosion.ObjectsDamaged;

			if (allObjectsInExplosion.Count > 0)
			{
				foreach (GameObject damagedObject in allObjectsInExplosion)
				{
					if (m_healedObjects.Contains(damagedObject))
						continue;
					m_healedObjects.Add(damagedObject);
					if (damagedObject != null)
					{				
						// Layer 18 is treated as the enemy layer. The medic itself is skipped.
						if (damagedObject.layer == 18 && damagedObject != gameObject)//Enemies only && cannot heal self
						{
							Enemy enemy = damagedObject.GetComponent<EnemyShotCollision>().Enemy;

							if (enemy != null)
							{
								if (enemy._isABoss || enemy._isAMedic)//exclude bosses and medics
								{
									continue;
								}
								// Dazed enemies get neither a heal nor invincibility.
								if (enemy.State != Enemy.EnemyState.ES_dazed)
								{
									if (_heal)
									{
										//heals a percentage of the enemy's StartHealth (amount of health they start with)
										enemy.HitByExplosion(m_explosion.gameObject, -(enemy.StartHealth * m_calculatedHealPercentage / 100f), false, false, false);
									}
									if (_addInvincibility)
									{
										enemy.MedicInvincibility(true);
									}
									EnemyVFX(enemy);
								}
							}
						}						
					}
				}
			}
		}		
	}

	/// <summary>
	/// Clears medic invincibility on every Enemy under EnemyManager, including enemies this medic
	/// never buffed.
	/// </summary>
	private void RemoveMedicInvincibility()
	{
		Enemy[] allEnemies = EnemyManager.Instance.GetComponentsInChildren<Enemy>();
		for (int i = 0; i < allEnemies.Length; i++)
		{
			allEnemies[i].MedicInvincibility(false);
		}
	}

	private void EnemyVFX(Enemy enemy)
	{
		if (enemyVFX == null || enemy == null)
		{
			return;
		}
		m_enemyVFX = Instantiate(enemyVFX);
		m_enemyVFX.transform.SetParent(enemy.transform);
		m_enemyVFX.transform.localPosition = Vector2.zero;
		// The VFX follows its parent enemy and is placed at the enemy's midPosition.
		m_enemyVFX.transform.position = enemy.midPosition.position;
		allVFX.Add(m_enemyVFX);
	}

	private void AdjustFollowSpeedOnDistance()
	{
		//speed up to object if distance is X away
		if (_myEnemy.CurrentTarget != null)
		{
			if (Vector2.Distance(transform.position, _myEnemy.CurrentTarget.transform.position) >= speedUpDistance)
			{
				SetSpeed(catchUpSpeed, m_agent.acceleration, _myEnemy._angrySpeedMultiplier);
			}
			else
			{
				SetSpeed(followSpeed, m_agent.acceleration, _myEnemy._angrySpeedMultiplier);
			}
		}
	}

	//checks if current target enemy needs a health boost - used in state transition
	private bool ShouldHealTarget()
	{
		// The cooldown only counts down while this method is being called, which happens during
		// IS_Move_Moving.
		if (m_cooldownHealTime > 0)
		{
			m_cooldownHealTime -= Time.deltaTime;
			return false;
		}

		//if current target <= X amount of its health - can be set to health percentage or even just by amount of health the target has
		if (_myEnemy.CurrentTarget != null)
		{
			// Example: StartHealth 200 and healthPercentage 20 means a heal is called at 40 health
			// or less.
			if (m_targetEnemy.TargetEnemy.State != Enemy.EnemyState.ES_dazed && m_targetEnemy.TargetEnemy.State != Enemy.EnemyState.ES_getangry && m_targetEnemy.TargetEnemy.Health <= m_targetEnemy.TargetEnemy.StartHealth * healthPercentage / 100f)
			{
				return true;
			}
		}	
		return false;
	}

	//Calculates if target enemy is on left or right
	private bool IsEnemyOnTheLeft()
	{
		// This vector points from the target to the medic, so left and right are judged as seen
		// from the target.
		m_enemyDirection = ((Vector2)transform.position - (Vector2)_myEnemy.CurrentTarget.transform.position).normalized;
		// Atan2 takes x first here, so 0 degrees means straight up and positive angles are to the
		// right.
		m_EnemyAngle = Mathf.Atan2(m_enemyDirection.x, m_enemyDirection.y) * Mathf.Rad2Deg;

		if (m_enemyDirection.x > 0)
		{
			return false;
		}
		else
		{
			return true;
		}
	}

	//Calculates if target enemy is on bottom or top
	private bool IsEnemyAtTheBottom()
	{
		m_enemyDirection = ((Vector2)transform.position - (Vector2)_myEnemy.CurrentTarget.transform.position).normalized;
		m_EnemyAngle = Mathf.Atan2(m_enemyDirection.x, m_enemyDirection.y) * Mathf.Rad2Deg;

		if (m_enemyDirection.y > 0)
		{
			return false;
		}
		else
		{
			return true;
		}
	}

	//Use Enemy angle to set target pos
	private void UpdateMoveTargetPos()
	{
		if (_myEnemy.CurrentTarget == null)
		{
			return;
		}

		//if enemy is on left - EnemyAngle less than -45 degrees or EnemyAangle greater than -135
		if (IsEnemyOnTheLeft() && m_EnemyAngle < -45.0f && m_EnemyAngle > -135.0f)
		{
			// Adds a one unit step in the direction of travel to the offset point next to the
			// target.
			m_targetPos = ((Vector2)_myEnemy.CurrentTarget.transform.position - (Vector2)transform.position).normalized + (Vector2)_myEnemy.CurrentTarget.transform.position + new Vector2(-minimumFollowDistance.x, 0);
		}

		//if enemy is on right - EnemyAngle greater than 45 degrees and less than 135
		if (!IsEnemyOnTheLeft() && m_EnemyAngle > 45.0f && m_EnemyAngle < 135.0f)
		{
			m_targetPos = ((Vector2)_myEnemy.CurrentTarget.transform.position - (Vector2)transform.position).normalized + (Vector2)_myEnemy.CurrentTarget.transform.position + new Vector2(minimumFollowDistance.x, 0);
		}

		if (IsEnemyAtTheBottom())
		{
			//if enemy is on bottom - EnemyAngle less than minus 135 or greater than 135
			if (m_EnemyAngle > 135.0f || m_EnemyAngle < -135.0f)
			{
				m_targetPos = ((Vector2)_myEnemy.CurrentTarget.transform.position - (Vector2)transform.position).normalized + (Vector2)_myEnemy.CurrentTarget.transform.position + new Vector2(0, -minimumFollowDistance.y);
			}
		}

		//if enemy is on top - EnemyAngle greater than 0 degrees and less than 45 or EnemyAngle less than 0 and greater than -45
		if (!IsEnemyAtTheBottom() && m_EnemyAngle > 0.0f && m_EnemyAngle < 45.0f
			|| m_EnemyAngle < 0 && m_EnemyAngle > -45.0f)
		{
			m_targetPos = ((Vector2)_myEnemy.CurrentTarget.transform.position - (Vector2)transform.position).normalized + (Vector2)_myEnemy.CurrentTarget.transform.position + new Vector2(0, minimumFollowDistance.y);
		}

		// The point is kept inside the room and then snapped to the nav mesh within 100 units. If
		// no nav mesh point is found, the clamped point is used.
		m_targetPos = GameGlobals.Instance.CurrentRoom.ClampToRoom(m_targetPos, 0f, 0f, 0f, 0f);
		if (NavMeshUtils2D.ClosestPositionOnNavMesh(m_targetPos, 100, out navMeshpoint))
		{
			m_targetPos = navMeshpoint;
		}

		// Check if the agent's active, because this might get called during our location transition animation.
		if (m_agent.isActiveAndEnabled && m_agent.isOnNavMesh)
		{
			m_agent.destination = m_targetPos;
		}
		_myEnemy.MoveTargetPosition = m_targetPos;
		AWDebug.DrawDebugCross(m_targetPos, Color.cyan, 5.0f);
		m_updateTimer = 1.0f;
	}
}
