using UnityEngine;

/// <summary>
/// Can be directly added to the enemy spawner prefab
/// </summary>
public class EnemyWaveDef : MonoBehaviour {

	[Tooltip("Maximum number of concurrent enemies to spawn - setting this lower than the size of the wave will break spawn delays for later enemies")]
	public int MaxConcurrentEnemies;

	[Tooltip("Spawns for this wave")]
	public EnemySpawnPattern[] Patterns;

	/// <summary>
	/// The wave index whose patterns this definition copies; zero by default.
	/// </summary>
	public int WaveIndexToCopy = 0;

	[Tooltip("The relative difficulty of this wave, in terms of how deep in to the job should it be allowed")]
	public int WaveDifficulty = 1;
}
