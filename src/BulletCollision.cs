using UnityEngine;

/// <summary>
/// Scenery that shots, explosions and quakes can hit. Every hit tells the damage effects; at zero
/// health it breaks, tells them it was destroyed and stops blocking shots.
/// </summary>
public class BulletCollision : MonoBehaviour
{
	[SerializeField]
	private int m_startHealth = 10;

	[Tooltip("Told about each hit and the break. Left empty, the effects on this object and its children are used")]
	public DamageEffect[] m_damageEffects;

	[Header("Debris")]
	[Tooltip("Thrown off by hits that spawn debris")]
	public DebrisBounce m_debrisPrefab;

	public Vector2 m_debrisLaunchMin = new Vector2(-60f, 80f);
	public Vector2 m_debrisLaunchMax = new Vector2(60f, 160f);

	[Header("Break")]
	public bool m_removeCollisionOnBreak = true;

	[Tooltip("Sound played when it breaks (empty = none)")]
	public string m_breakSFX;

	[Header("Debug")]
	public int m_health;

	public int StartHealth { get { return m_startHealth; } }

	private void Awake()
	{
		m_health = m_startHealth;

		if (m_damageEffects == null || m_damageEffects.Length == 0)
		{
			m_damageEffects = GetComponentsInChildren<DamageEffect>();
		}
	}

	/// <summary>
	/// Hits after the break are ignored. A zero-damage hit (a bouncing shot) still runs the hit
	/// effects. Hits from enemies make no hit sound; PlayerIndex is -1 when no player fired.
	/// </summary>
	public void Damage(int Amount, Vector2 Position, Vector2 Direction, bool FromEnemy = false, bool SpawnsDebris = false, int PlayerIndex = -1)
	{
		if (m_health <= 0)
		{
			return;
		}

		m_health = Mathf.Max(0, m_health - Amount);

		if (Amount > 0 && !FromEnemy)
		{
			AudioManager.Instance.PlayHittingScenery(Position);
		}

		for (int i = 0; i < m_damageEffects.Length; i++)
		{
			if (m_damageEffects[i])
			{
				m_damageEffects[i].TakeDamage();
			}
		}

		if (SpawnsDebris && m_debrisPrefab)
		{
			SpawnDebris(Position, Direction);
		}

		if (m_health <= 0)
		{
			Break();
		}
	}

	private void SpawnDebris(Vector2 Position, Vector2 Direction)
	{
		DebrisBounce debris = Instantiate(m_debrisPrefab, Position, transform.rotation);
		debris.transform.SetParent(GameGlobals.Instance.CurrentRoom.RootTransform());

		// The piece flies off the way the hit was going.
		Vector2 launch = new Vector2(Random.Range(m_debrisLaunchMin.x, m_debrisLaunchMax.x), Random.Range(m_debrisLaunchMin.y, m_debrisLaunchMax.y));
		launch.x += Direction.x * Mathf.Abs(launch.x);
		debris.Launch(Position, launch, Color.white);
	}

	private void Break()
	{
		for (int i = 0; i < m_damageEffects.Length; i++)
		{
			if (m_damageEffects[i])
			{
				m_damageEffects[i].Destroyed();
			}
		}

		if (m_removeCollisionOnBreak)
		{
			Collider2D[] colliders = GetComponents<Collider2D>();
			for (int i = 0; i < colliders.Length; i++)
			{
				colliders[i].enabled = false;
			}
		}

		if (!string.IsNullOrEmpty(m_breakSFX))
		{
			AudioManager.Instance.PlaySFX(transform, m_breakSFX);
		}
	}
}
