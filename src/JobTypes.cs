/*
 * Inspector-edited settings for building job floors. Each floor has ranges for rooms, trap rooms
 * and waves, hostages and items, most of them with an AnimationCurve, and an enemy difficulty
 * curve. The file also holds six difficulty levels, end-screen art and a rush time bonus. The
 * Space, Tooltip and Range attributes only shape the Inspector.
 */
using UnityEngine;

public enum JobType
{
	Exterminate,
	Rescue
}

[System.Serializable]
public struct FloorDifficultyDef
{
	[Space(5f)]
	[Tooltip("How many rooms on this floor?")]
	public FloorRoomNumbersDef RoomNumbers;

	[Space(5f)]
	[Tooltip("What difficulty level should enemies on this floor be?")]
	public FloorEnemyDifficultyDef EnemyDifficulty;
	[Space(5f)]
	[Tooltip("What percentage of rooms should be trap rooms?")]
	public FloorTrapRoomsDef TrapRooms;

	[Space(5f)]
	[Tooltip("How many hostages on this floor?")]
	public FloorHostagesDef Hostages;

	[Space(5f)]
	[Tooltip("How many items, and what rarity?")]
	public FloorItemsDef Items;
}

[System.Serializable]
public struct FloorRoomNumbersDef
{
	/// <summary>
	/// Range clamps Min and Max each on its own in the Inspector, and nothing here keeps Min at or
	/// below Max, so both ends must be set by hand.
	/// </summary>
	[Range (1, 25)]
	public int Min;
	[Range (1, 25)]
	public int Max;
	public AnimationCurve Distribution;
	[Space(5f)]
	[Tooltip("Chance of creating an extra door between two unconnected rooms")]
	[Range(0f, 1f)]
	public float ExtraDoorChance;
}

[System.Serializable]
public struct FloorTrapRoomsDef
{
	/// <summary>
	/// Per the tooltip these are percentages of rooms, so 0 to 100, while the wave counts below run
	/// 1 to 5.
	/// </summary>
	[Range (0, 100)]
	public int Min;
	[Range (0, 100)]
	public int Max;
	public AnimationCurve Distribution;
	[Range (1, 5)]
	public int MinWaves;
	[Range (1, 5)]
	public int MaxWaves;
	public AnimationCurve WaveDistribution;
	[Tooltip("How close to the entrance can trap rooms be?")]
	[Range (1, 5)]
	public int MinDistanceFromEntrance;
}

[System.Serializable]
public struct FloorHostagesDef
{
	[Range (0, 10)]
	public int Min;
	[Range (0, 10)]
	public int Max;
	public AnimationCurve Distribution;
	[Tooltip("How much do you get for rescuing this chump?")]
	public int RewardValue;
}

[System.Serializable]
public struct FloorItemsDef
{
	[Range (0, 25)]
	public int Min;
	[Range (0, 25)]
	public int Max;
	[Space(5f)]
	[Range (0, 3)]
	public int Special;
	// No need for "Common", as that's what we get with the Min/Max
	public bool BlockUncommon;
	public bool BlockRare;
	public bool BlockMuseum;
}

[System.Serializable]
public struct FloorEnemyDifficultyDef
{
	[Tooltip("The general difficulty that an enemy can be. X = distance from entrance")]
	public FloorEnemyDifficultyCurve Base;
}

[System.Serializable]
public struct FloorEnemyDifficultyCurve
{
	public float Min;
	public float Max;
	public AnimationCurve Distribution;
}

[System.Serializable]
public enum JobDifficulty
{
	/// <summary>
	/// The values run 0 to 5, so One is 0 and Six is 5.
	/// </summary>
	One,
	Two,
	Three,
	Four,
	Five,
	Six
}

[System.Serializable]
public struct JobEndGraphicSet
{
	public Sprite background;
	public Sprite[] foregroundPieces;
	public Color[] particleColourRange;
}

[System.Serializable]
public struct RushBonusDef
{
	/// <summary>
	/// Both times use the same unit, and the tooltips fix only the ends: full Bonus below TimeMin,
	/// none above TimeMax.
	/// </summary>
	[Tooltip("Completing the job under Min time earns maximum bonus")]
	public int TimeMin;
	[Tooltip("Completing the job over Max time earns no bonus")]
	public int TimeMax;
	[Space(5f)]
	[Tooltip("Maximum bonus amount up for grabs")]
	public int Bonus;
}
