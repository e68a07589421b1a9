using UnityEngine;

/// <summary>
/// One tracked stat, Jobs_Completed at 0, then END at 1.
/// </summary>
public enum SteamStats
{
	Jobs_Completed,
	
	END
}
