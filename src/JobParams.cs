/// <summary>
/// Serializable settings for one job: seed, environment, difficulty definition, name and three
/// flags.
/// </summary>
[System.Serializable]
public class JobParams {
    public uint Seed;
    public JobEnvironment Environment;
    public JobDifficultyDef Difficulty;
    public string Name;

    public bool PotentialWinJob;
    public bool PotentialLoseJob;
    public bool Disabled;

    public JobParams(uint seed, JobEnvironment environment, JobDifficultyDef difficulty, string name, bool potentialWinJob, bool potentialLoseJob, bool disabled) {
        Seed = seed;
        Environment = environment;
        Difficulty = difficulty;
        Name = name;

        PotentialWinJob = potentialWinJob;
        PotentialLoseJob = potentialLoseJob;
        Disabled = disabled;
    }

    public void RandomiseSeed() {
	    var r = new System.Random();
        // Next() is non-negative and OR 1 sets the low bit, so the seed is always odd, never zero,
        // and at most int.MaxValue.
        Seed = ((uint) (r.Next() | 1));
    }
}
