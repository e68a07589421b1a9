/*
 * A serializable wave built from an EnemyWaveDef. It copies the def's concurrency limit and
 * difficulty, shares its Patterns array, and starts a WaveReference table of 60 slots, each set to
 * -1.
 */
using UnityEngine;

[System.Serializable]
public class EnemyWavePattern {

	[HideInInspector]
	public string name = "Wave";
	[Tooltip("Maximum number of concurrent enemies to spawn - setting this lower than the size of the wave will break spawn delays for later enemies")]
	public int MaxConcurrentEnemies;
	[Tooltip("Spawns for this wave")]
	public EnemySpawnPattern[] Patterns;

	[Tooltip("The relative difficulty of this wave, in terms of how deep in to the job should it be allowed")]
	public int WaveDifficulty = 1;

	[HideInInspector]
	public int[] WaveReference;

	/// <summary>
	/// Creates a wave referencing the definition
	/// </summary>
	/// <param name="toCopy">A copy of a wave to reference</param>
	public EnemyWavePattern(EnemyWaveDef toCopy) {
		MaxConcurrentEnemies = toCopy.MaxConcurrentEnemies;
		WaveDifficulty = toCopy.WaveDifficulty;
		// This is an array reference assignment, so the wave and the def share the same pattern
		// objects, and changes through either one show in both.
		Patterns = toCopy.Patterns;
		WaveReference = new int[60];
		for(int i = 0; i < WaveReference.Length; i++) {
			WaveReference[i] = -1;
		}


	}
}
