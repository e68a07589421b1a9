/*
 * Routes player hits onto an enemy. Every 2D collision or trigger enter/stay event goes through
 * Collision, which branches on the other object's layer. Player projectiles are notified, may
 * refund gun energy or, by chance, turn into money instead of damage, and are then reported to the
 * Enemy. Explosions and lightning deal damage and knockback under the explosion's own rules. The
 * Enemy is found on this object or its parent, and LateUpdate keeps this object on an optional
 * anchor.
 */
using System;
using UnityEngine;

public class EnemyShotCollision : MonoBehaviour {

	/// <summary>
	/// Sentinel y for LastCollisionPosition until a projectile hit is recorded.
	/// </summary>
	public const float INVALID_POSITION_Y = -9999f;

	private const int PLAYER_PROJECTILE_LAYER = 16;
	private const int PLAYER_EXPLOSION_LAYER = 20;
	private const int PLAYER_LIGHTNING_LAYER = 21;

public Transform _anchorTransform;

public Enemy m_enemy;

	private Collider2D m_collision;

	private BonusState m_bonus;

	public Enemy Enemy {
		get {
			return m_enemy;
		}
	}

	public Vector2 LastCollisionPosition { get; private set; }

	// Use this for initialization
	void Start () {
		SetEnemy();
		SetCollider();
		
		m_bonus = BonusState.Instance;

		LastCollisionPosition = new Vector2(0, INVALID_POSITION_Y);
	}
	
	// Update is called once per frame
	void LateUpdate () {
		if(_anchorTransform) {
			transform.position = _anchorTransform.position;
		}
	}

	void OnCollisionEnter2D(Collision2D Coll) {
		Collision(Coll.gameObject);
	}

	void OnCollisionStay2D(Collision2D Coll) {
		// Stay callbacks repeat every physics step while overlapping; repeat hits are screened by
		// HasHitEnemyCollision for projectiles and by CanDamageGameObject for explosions.
		Collision(Coll.gameObject);
	}

	void OnTriggerEnter2D(Collider2D Coll) {
		Collision(Coll.gameObject);
	}

	void OnTriggerStay2D(Collider2D Coll) {
		Collision(Coll.gameObject);
	}

	void Collision(GameObject go) {

		// The lookup is repeated here because collisions can arrive before Start has resolved the
		// enemy.
		SetEnemy();

		if(go.layer == PLAYER_PROJECTILE_LAYER) {
			PlayerProjectile PP = go.GetComponent<PlayerProjectile>();
			if(PP == null) {
				Debug.LogWarning("Enemy hit by something in Player Projectile layer that has no PlayerProjectile: " + go.name);
				return;
			}

			if (PP.HasHitEnemyCollision(this)) {
				return;
			}

			PP.Collided(gameObject);

			// The refund is deplete speed times the recycling factor, so 10 and 0.5 give 5 energy.
			if(PP.PlayerIndex == PlayerControls.One && m_bonus.m_Data.GunShotRecycling > 0f) {
				//recycling energy without consuming it
				PlayerControls.Instance.Vacuum.BoostEnergy(m_bonus.m_Data.GunEnergyDepleteSpeed * m_bonus.m_Data.GunShotRecycling);
			}

			// This flag goes to HitByBullet. It is cleared when the enemy cannot take damage or
			// when the shot turns into money.
			bool HitFromBullet = true;
			if (!m_enemy.CanTakeDamage()) {
				HitFromBullet = false;
			}

			if (PP.PlayerIndex == PlayerControls.One) {
				if(m_bonus.m_Data.GunMoneyShot > 0f && HitFromBullet) {
					// Random.value lies between 0 and 1, so a GunMoneyShot of 0.25 converts
					// roughly one hit in four.
					if(UnityEngine.Random.value < m_bonus.m_Data.GunMoneyShot) {
						HitFromBullet = false;
						MoneySpawner.Instance.Spawn(go.transform.position, 1, 2, 1, 2);
					}
				}
			}

			if (m_enemy) {
				if (m_enemy.CanTakeDamage()) {
					AudioManager.Instance.PlayHittingGhost(transform.position);
				} else {
					AudioManager.Instance.PlayHittingInvincibleGhost(transform.position);
				}

				m_enemy.HitByBullet(go, PP, HitFromBullet);
			}

			LastCollisionPosition = go.transform.position;

		}

		if(go.layer == PLAYER_EXPLOSION_LAYER || go.layer == PLAYER_LIGHTNING_LAYER) {

			if (!m_enemy.CanTakeDamage()) {
				return;
			}

			// These defaults are overwritten from the Explosion; without one, nothing is applied.
			float Damage = 1f;
			bool InstaKill = true;

			Explosion E = go.GetComponent<Explosion>();
			if (E) {
				Damage = E._damageEnemies;
				InstaKill = E._canInstantlyKill;

				if (m_enemy) {
					// Bosses only take explosions flagged _canDamageBoss.
					if (!m_enemy._isABoss || E._canDamageBoss) {
						if (E._damageEnemies != 0f && E.CanDamageGameObject(gameObject) && !E.IsGameObjectImmune(m_enemy.gameObject)) {
							m_enemy.HitByExplosion(go, Damage, InstaKill, false, E._flashEnemy);

							E.DamagedGameObject(gameObject);

							if (E._knockbackEnemies) {
								m_enemy.KnockbackFromPoint(go.transform.position, E._pushRadius, E._enemyPushDistance);
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Lazy lookup that tries this object's Enemy first, then the parent's; the object needs a
	/// parent when it has no Enemy itself.
	/// </summary>
	void SetEnemy() {
		if(!m_enemy) {
			m_enemy = GetComponent<Enemy>();
			if(!m_enemy) {
				m_enemy = transform.parent.GetComponent<Enemy>();
			}
		}
	}

	void SetCollider() {
		if(!m_collision) {
			m_collision = GetComponent<Collider2D>();
		}
	}
}
