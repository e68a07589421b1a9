/*
 * Holds the data written to and read from saves: SaveState groups one shared SaveData, an ID
 * string and PlayerSaveData entries keyed by string. SaveData's constructor resets every field
 * through InitialiseSaveData(true). Calling it with false empties only the completion records and
 * keeps unlock, upgrade, cash and XP progress.
 */
using System.Collections.Generic;
using UnityEngine;

public class SaveState
{
	public SaveData SharedState = null;
	public string ID = null;
	public Dictionary<string, PlayerSaveData> Characters = null;
}

public partial class SaveData
{
	public Dictionary<int, List<CompletionStats>> Completions;
	public int InRoomReward_Player;
	public int RunReward_Big;
	public int RunReward_Small;
	public int LevelReward_Player;
	public int LevelReward_WeaponHeat;
	public int LevelReward_VacHeat;
	public int ArmDecrementAmount;
	public int ArmDefenceLevel;
	public int ArmArmourLevel;
	public int ArmPushLevel;
	public int ArmBadEffectLevel;
	public float ArmBadEffectLength;
	public bool ArmMoveChance;
	public int ArmMoveAmount;
	public float ArmMoveCooldown;
	public bool ArmIncorporeal;
	public float ArmIncorporealCooldown;
	public float ArmIncorporealLength;
	public int NetArcSpeed;
	public int ParaSpeed;
	public float ParaCooldown;
	public int WandererGroup;
	public int WandererMoveChance;
	public int AngryPeopleLevel;
	public int SlimebluffMaxRooms;
	public int ExecutionerCount;
	/// <summary>
	/// Maps a bonus ID to an int. A progress reset replaces it with an empty dictionary.
	/// </summary>
	public Dictionary<BonusID, int> Unlocks;
	public int ProjectileFX;
	public int BloodLevel;
	public int BuildingNumber;
	public int NoJobTime;
	public int CashTotal;
	public bool IntroComplete;
	public int CurrentXPLevel;
	public int CurrentXP;
	public int TravelTipsShown;

	public SaveData()
	{
		InitialiseSaveData(true);
	}

	//too many variables to type out in a constructor, just init using new
	public void InitialiseSaveData(bool resetProgress)
	{
		Debug.Log("[SaveData] RESETTING SAVE DATA");
		// Completion records are cleared on every call, whatever the value of resetProgress.
		Completions = new Dictionary<int, List<CompletionStats>>();

		if (resetProgress)
		{
			InRoomReward_Player = 0;
			RunReward_Big = 0;
			RunReward_Small = 0;
			LevelReward_Player = 0;
			LevelReward_WeaponHeat = 0;
			LevelReward_VacHeat = 0;
			ArmDecrementAmount = 0;
			ArmDefenceLevel = 0;
			ArmArmourLevel = 0;
			ArmPushLevel = 0;
			ArmBadEffectLevel = 1;
			ArmBadEffectLength = 1f;
			ArmMoveChance = false;
			ArmMoveAmount = 1;
			ArmMoveCooldown = 0.75f;
			ArmIncorporeal = false;
			ArmIncorporealCooldown = 8;
			ArmIncorporealLength = 2;
			NetArcSpeed = 3;
			ParaSpeed = 3;
			ParaCooldown = 1;
			WandererGroup = 6;
			WandererMoveChance = 4;
			AngryPeopleLevel = 0;
			SlimebluffMaxRooms = 1;
			ExecutionerCount = 3;

			Unlocks = new Dictionary<BonusID, int>();
			ProjectileFX = 1;
			BloodLevel = 0;
			BuildingNumber = 1;
			NoJobTime = 0;
			// A fresh save starts with 100 cash, building 1 and XP level 0.
			CashTotal = 100;
			IntroComplete = false;
			CurrentXPLevel = 0;
			CurrentXP = 0;
			TravelTipsShown = 0;
		}

	}
}

public class PlayerSaveData
{
	public Dictionary<int, Completable.CompletionState> BuildingData;
}
