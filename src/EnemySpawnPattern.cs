/*
 * A serializable inspector entry for one enemy in a wave. It holds either a slot index into the
 * wave's own type list or, when SpawnLiteralType is not NONE, a direct enemy type, plus swarm and
 * size flags and a delay after the previous spawn.
 */
using UnityEngine;

[System.Serializable]
public class EnemySpawnPattern {
	[HideInInspector]
	public string name = "Pattern";
	[Tooltip("Not a direct mapping to the enemy types, but a type within this wave")]
	[Range(0, 60)]
	public int TypeReferenceInWave;
	[Tooltip("Should we spawn an enemy type directly, rather than using wave references?")]
	public EnemyType SpawnLiteralType = EnemyType.NONE;
	[Tooltip("Can this reference type be a swarm")]
	public bool CanBeSwarm;
	[Tooltip("Should this reference type be a large enemy")]
	public bool LargeEnemy;
	[Tooltip("Delay from previous spawn to spawn this enemy")]
	[Range(0, 10)]
	public float SpawnDelay = 0.5f;
}
