using UnityEngine;

/// <summary>
/// Once its Throwable is armed, registers itself as the enemy projectile black hole for m_duration
/// seconds, then removes itself.
/// </summary>
public class Vortex : MonoBehaviour
{
	////////////////////////////////////////
	// Inspector vars
	////////////////////////////////////////

	[Header("Settings")]
	[Tooltip("How long does it last for?")]
	public float m_duration;

	////////////////////////////////////////
	// Internal vars
	////////////////////////////////////////

	float m_timer;
	bool m_setup;

	Throwable m_throwable;

	////////////////////////////////////////
	// Setup
	////////////////////////////////////////

	private void Start()
	{
		m_throwable = GetComponent<Throwable>();
	}

	////////////////////////////////////////
	// Update
	////////////////////////////////////////

	void Update()
	{
		if (!GameGlobals.Instance.IsPlaying())												// bail if not playing
		{
			return;
		}

		// PlaySFX is called every frame the game is playing; OnDestroy stops the sound by name.
		AudioManager.Instance.PlaySFX(transform, "Item_Vortex");

		if (!m_setup)																		// on first pass
		{
			if (m_throwable.IsArmed)														// once thrown and orbiting we are valid
			{
				m_setup = true;
				EnemyProjectileManager.Instance.BlackHole = transform;						// projectile manager has a concept fo a black hole it attracts projectiles to
			}
		}
		else
		{
			m_timer += Time.deltaTime;														// ellapsed time

			if (m_timer > m_duration)														// if run out of time
			{
				// Clears the black hole only if it still points at us, so a newer vortex that
				// replaced it is left alone.
				if (EnemyProjectileManager.Instance.BlackHole == transform)					// if we are the black hole
				{
					EnemyProjectileManager.Instance.BlackHole = null;						// delete us
				}

				Destroy(gameObject);														// bye
			}
		}
	}

	private void OnDestroy()
	{
		AudioManager.Instance.StopSFX("Item_Vortex");
	}
}
