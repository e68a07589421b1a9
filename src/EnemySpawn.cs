/*
 * A plain data record for one enemy spawn: a position and whether it is random. The type starts at
 * NOT_FOUND and the counts and delay start at zero until the spawner fills them in.
 */
using UnityEngine;

public class EnemySpawn {

	public Vector2 Position;
	public bool IsRandom;
	public EnemyType Type;
	public int SwarmCount;
	public int Difficulty;
	public int BonusDifficulty;
	public int KillCount;
	public int RewardCount;
	public int WaveNumber;
	public int MaxConcurrentEnemies;
	public float SpawnDelay;
	/// <summary>
	/// BonusDifficulty is not assigned here but starts at zero as an int field default.
	/// </summary>
	public EnemySpawn(Vector2 position, bool isRandom) {
		Position = position;
		IsRandom = isRandom;
		Type = EnemyType.NOT_FOUND;
		SwarmCount = 0;
		Difficulty = 0;
		WaveNumber = 0;
		MaxConcurrentEnemies = 0;
		SpawnDelay = 0;
		KillCount = 0;
		RewardCount = 0;
	}
}
