/*
 * Makes an object stop player projectiles. On 2D collision enter or trigger enter/stay it tells
 * any object in the projectile layer that it hit this one. With bulletImpact off, bullets pass
 * through.
 */
using UnityEngine;

public class GroundHazard : MonoBehaviour {

	private const int PLAYER_PROJECTILE_LAYER = 16;

	[Tooltip("Can bullets hit this? Otherwise they go through it")]
	[SerializeField]
	private bool bulletImpact = true;

	void OnCollisionEnter2D(Collision2D Coll) {
		Collided(Coll.gameObject);
	}

	void OnTriggerEnter2D(Collider2D Coll) {
		Collided(Coll.gameObject);
	}

	void OnTriggerStay2D(Collider2D Coll) {
		Collided(Coll.gameObject);
	}

	public void Collided(GameObject Coll) {

		// A null object is ignored, so callers outside the physics callbacks may pass null.
		if(Coll == null) {
			return;
		}

		if (bulletImpact) {
			//----------------------------------
			//----=== Player Projectile ===----
			if(Coll.layer == PLAYER_PROJECTILE_LAYER) {

				PlayerProjectile PP = Coll.GetComponent<PlayerProjectile>();
				// An object in the projectile layer with no PlayerProjectile only logs a warning
				// and is skipped.
				if(PP == null) {
					Debug.LogWarning("Enemy hit by something in Player Projectile layer that has no PlayerProjectile: " + Coll.name);
					return;
				}

				PP.Collided(gameObject);
			}
		}
	}
}
