using UnityEngine;

/// <summary>
/// difficulty of job, 
/// 
/// CompleteReward- Cash received for completing the floor
/// RushBonus    - Cash received for completing a floor
/// </summary>

public class JobDifficultyDef : MonoBehaviour {

    /// <summary>
    /// Difficulty is taken from this field rather than derived from the floor settings.
    /// </summary>
    [Tooltip( "What difficulty level does this pretend to be?")]
    public JobDifficulty Difficulty;

    public JobType Type;
    public bool Tutorial;

    [Space( 5f)]
    public int CompleteReward;

    [Space( 5f)]
    public RushBonusDef RushBonus;

    [Space( 5f)]
    public FloorDifficultyDef[] Floors;
}
