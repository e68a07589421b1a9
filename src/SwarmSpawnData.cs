using UnityEngine;

/// <summary>
/// How an enemy type spawns as a swarm: how many together, how far apart and how quickly.
/// </summary>
[System.Serializable]
public class SwarmSpawnData
{
	public bool isASwarm;

	[Tooltip("How many spawn together, scaled by room difficulty")]
	public ScalingValue swarmAmount = new ScalingValue();

	[Tooltip("How far from the spawn point members can appear")]
	public float swarmRadius;

	[Tooltip("Is the radius scaled by the room's swarm radius scale?")]
	public bool radiusScales;

	[Tooltip("Seconds between each member appearing")]
	public float spawnDelay;

	/// <summary>
	/// Rounded to the nearest whole enemy and never below one.
	/// </summary>
	public int ScaledSwarmAmount(int difficulty)
	{
		return Mathf.Max(1, Mathf.RoundToInt(swarmAmount.ScaledValue(difficulty)));
	}
}
