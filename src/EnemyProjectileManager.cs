/*
 * A singleton that creates enemy projectiles as its own children and acts on all of them at once
 * by scanning its child hierarchy. Fire picks the prefab from the projectile data's type, parents
 * the new projectile here and hands it the firing parameters. The bulk methods gather the
 * EnemyProjectile components (or lights) under this object to despawn, destroy, collide or switch
 * them off. A duplicate instance destroys itself in Awake.
 */
using System;
using UnityEngine;

public class EnemyProjectileManager : MonoBehaviour {

	[NonSerialized]
	public static EnemyProjectileManager Instance;

public GameObject[] _projectilePrefab;

	public Transform BlackHole { get; set; }

	void Awake() {
		// The first instance is kept; any later duplicate destroys its own GameObject immediately.
		if (Instance && Instance != this) {
			DestroyImmediate(gameObject);
			return;
		}
		Instance = this;
	}

	void Update() {
	}

	/// <summary>
	/// Create and fire a projectile.
	/// </summary>
	public void Fire(Vector2 Position, Vector2 Destination, EnemyProjectileData ProjectileData, Enemy FiringEnemy) {
	
        // The projectile type enum, cast to int, indexes _projectilePrefab, so the array order has
        // to follow the enum values.
        GameObject Projectile = Instantiate(_projectilePrefab[(int)ProjectileData._projectileType], transform.position, transform.rotation);
        
        // Parenting here is what lets the bulk methods reach the projectile through
        // GetComponentsInChildren.
        Projectile.transform.parent = transform;
		 Projectile.GetComponent<EnemyProjectile>().Fire(Position, Destination, ProjectileData, FiringEnemy);
	}

	public void StopAllProjectiles() {
		EnemyProjectile[] List = GetComponentsInChildren<EnemyProjectile>();
		for (int i = 0; i < List.Length; i++) {
			((Component)List[i]).GetComponent<EnemyProjectile>().State = EnemyProjectile.ProjectileState.PS_despawning;
		}
	}

	public void DeleteAllProjectiles() {
		EnemyProjectile[] List = GetComponentsInChildren<EnemyProjectile>();
		for (int i = 0; i < List.Length; i++) {
			Destroy(((Component)List[i]).gameObject);
		}
	}

	/// <summary>
	/// Used to clear the room after all enemies are killed
	/// </summary>
	public void RoomCleared() {
		EnemyProjectile[] List = GetComponentsInChildren<EnemyProjectile>();
		for (int i = 0; i < List.Length; i++) {
			// Only projectiles flagged IsMiniEnemy are ended, through Collided with no colliding
			// object.
			if (List[i].IsMiniEnemy) {
				List[i].Collided(null);
			}
		}
	}

	public void DestroyProjectilesWithinArea(Vector2 OriginPoint, float Radius) {
		EnemyProjectile[] List = GetComponentsInChildren<EnemyProjectile>();
		for (int i = 0; i < List.Length; i++) {
			// The comparison is strict, so a projectile exactly at Radius is kept.
			if (((Vector2)((Component)List[i]).transform.position - OriginPoint).magnitude < Radius) {
				List[i].State = EnemyProjectile.ProjectileState.PS_despawning;
			}
		}
	}


	public void SwitchOffAllProjectileLights() {
		Light[] List = GetComponentsInChildren<Light>();
		for (int i = 0; i < List.Length; i++) {
			((Behaviour)List[i]).enabled = false;
		}
	}
}
