/*
 * Each frame while the game is playing, scans every Enemy under the EnemyManager and sets
 * TargetEnemy to the closest one whose state counts as in play, skipping this object's own Enemy.
 * When no other enemy qualifies, TargetEnemy becomes null.
 */
using UnityEngine;

/// <summary>
/// Keeps TargetEnemy on the nearest other enemy that is in play, or null when there is none.
/// </summary>
public class Target_NearestEnemy : MonoBehaviour
{
	public Enemy TargetEnemy { get; private set; }

	private Enemy m_myEnemy;

	private void Start()
	{
		m_myEnemy = GetComponent<Enemy>();
	}

	private void Update()
	{
		// While the game is not playing, the last target is kept rather than cleared.
		if (!GameGlobals.Instance.IsPlaying())
		{
			return;
		}

		Enemy nearest = null;
		float nearestDistance = float.MaxValue;

		Enemy[] enemies = EnemyManager.Instance.GetComponentsInChildren<Enemy>();
		for (int i = 0; i < enemies.Length; i++)
		{
			if (enemies[i] == m_myEnemy || !InPlay(enemies[i].State))
			{
				continue;
			}

			float distance = Vector2.Distance(enemies[i].transform.position, transform.position);
			if (distance < nearestDistance)
			{
				nearestDistance = distance;
				nearest = enemies[i];
			}
		}

		TargetEnemy = nearest;
	}

	/// <summary>
	/// Only these six states return true; every other state leaves the enemy out of the search.
	/// </summary>
	private static bool InPlay(Enemy.EnemyState state)
	{
		switch (state)
		{
			case Enemy.EnemyState.ES_idle:
			case Enemy.EnemyState.ES_knockback:
			case Enemy.EnemyState.ES_dazed:
			case Enemy.EnemyState.ES_getangry:
			case Enemy.EnemyState.ES_beingsucked:
			case Enemy.EnemyState.ES_fleeing:
				return true;
		}

		return false;
	}
}
