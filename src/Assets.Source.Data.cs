/*
 * Declares the shared data types for achievements, bonuses and items, challenges, cutscenes and
 * dialogue, spawn difficulty, directions and enemy audio. None of the types has behaviour. The
 * structs are plain value types, and all of them except CaptureRecord are marked [Serializable],
 * so Unity can store them in inspector-edited assets. Most enums take implicit sequential values,
 * so their declaration order fixes the integers that any serialized data holds.
 */
using System;
using UnityEngine;
/// <summary>
/// As a struct, reading an element out of an array of these gives a copy, so edits must be written
/// back into the array.
/// </summary>
[Serializable]
public struct AchievementData
{
  public AchievementNames name;
  public Sprite icon;
  public bool unlocksItem;
  /// <summary>
  /// The attribute gets the literal "id", which matches the field name in AchievementStatData. If
  /// that field is renamed, this string no longer matches it.
  /// </summary>
  [ArrayElementTitle("id")]
  public AchievementStatData[] stats;
}

/// <summary>
/// Values are implicit, so inserting or reordering entries shifts the integer of every later entry,
/// including any already stored as an integer.
/// </summary>
public enum AchievementNames
{
  Defeat_Clippy,
  Defeat_Bin,
  Defeat_Chicken,
  Defeat_Foundry,
  Defeat_Ghosts,
  Promo_Level,
  Promo_total,
  Rooms_Cleared,
  Unlock_Park,
  Unlock_Restaurant,
  Unlock_Factory,
  Unlock_Ghost,
  Rescue_Beryl,
  First_Job,
  Complete_Jobs,
  Complete_Office,
  Complete_Park,
  Complete_Restaurant,
  Complete_Factory,
  No_Damage_Office,
  No_Damage_Park,
  No_Damage_Restaurant,
  No_Damage_Factory,
  No_Damage_Ghost,
  Collect_One,
  Collect_25,
  Collect_50,
  Collect_75,
  Month_End_1,
  Month_End_2,
  Month_End_3,
  Use_Disco,
  Use_Music,
  Use_Unicorn,
  Use_Verbal_Perk,
  Destroy_Picnic_Baskets,
  /// <summary>
  /// END takes the value 36, one past Destroy_Picnic_Baskets, so it equals the number of entries
  /// before it.
  /// </summary>
  END,
}

[Serializable]
public struct AchievementStatData
{
  public string id;
  public float value;
}

[Serializable]
public struct ActorColour
{
  /// <summary>
  /// Typed as CutsceneElements, so nothing in the type limits it to the Actor_ entries.
  /// </summary>
  public CutsceneElements actor;
  public Color colour;
}

[Serializable]
public enum BonusCategory
{
  Unassigned,
  Hector,
  Weapon,
  Misc,
}

public enum BonusEffectItemType
{
  Electric,
  IcyFloor,
  BoostPickupValue,
  Coffee,
  EnergyDrink,
  FloppyDisk,
  Honey,
  IrnBru,
  Soda,
  Dart,
  Potion,
  CrowsFeet,
  Sofa,
  BrokenClock,
  Fire,
  Unicorn,
  Shamrock,
  BrokenMirror,
  BeetleJuice,
  SweatBand,
  PhoneBook,
  Trainers,
  Headstone,
  LightSwitch,
  MagnifyingGlass,
  Teddybear,
  RadioactiveRod,
}

/// <summary>
/// Every entry has an explicit number, so reordering the lines leaves each stored integer mapped to
/// the same bonus.
/// </summary>
[Serializable]
public enum BonusID
{
  /// <summary>
  /// -1 sits outside the 0–49 range of real bonuses.
  /// </summary>
  NO_FORCE = -1,
  Smartbomb = 0,
  Heart_Add = 1,
  Heart_Lose = 2,
  Weapon_Cold = 3,
  Weapon_Hot = 4,
  Active_Cooling = 5,
  Weapon_Accuracy_Up = 6,
  Weapon_Damage_Up = 7,
  Weapon_Fire_Rate_Up = 8,
  Map_Hostages = 9,
  Map_Traps = 10,
  Bonus_Rate_Up = 11,
  Multi_Shot = 12,
  Recycling = 13,
  Money_Shot = 14,
  Use_That_Anger = 15,
  Slow_Recovery = 16,
  Sick_Pay = 17,
  Bouncy_Plasma = 18,
  Key_Enemy = 19,
  Slime_Good = 20,
  Smash_Everything = 21,
  Time_Out = 22,
  Speed_Demon = 23,
  Fast_Money = 24,
  Sweet_Revenge = 25,
  Got_Your_Back = 26,
  Pickup_Magnet = 27,
  Cold_Plasma = 28,
  Lead_Pants = 29,
  Cool_Sucker = 30,
  Verbal_Warning = 31,
  Promotion_Health = 32,
  Pension = 33,
  Sluggish_Plasma = 34,
  Longer_Timers = 35,
  Poison_Plasma = 36,
  Slow_Enemy_Shots = 37,
  Enemy_Explosion_Damage = 38,
  Overheat_Damage = 39,
  Lucky = 40,
  Penetration = 41,
  Wide_Load = 42,
  Always_XP = 43,
  Clear_Smoke = 44,
  Super_Vacuum = 45,
  Slime_Vents = 46,
  Cash_Converter = 47,
  Combo_Bonus = 48,
  ScatterGun = 49,
}

/// <summary>
/// Without [Serializable], Unity does not show or save this struct in inspector fields.
/// </summary>
public struct CaptureRecord
{
  public EnemyType Type;
  public int Count;
  public int Money;
}

[Serializable]
public enum ChallengeReward
{
  Cash,
  Tokens,
}

[Serializable]
public enum ChallengeType
{
  KillEnemies,
  ClearRooms,
  ClearFloors,
  CompleteJob,
  UseItem,
  /// <summary>
  /// MAX is 5, one past UseItem.
  /// </summary>
  MAX,
}

[Serializable]
public enum CutsceneElements
{
  /// <summary>
  /// None is 0, so a default or unset field of this enum reads as None.
  /// </summary>
  None,
  Actor_Hector,
  Actor_Beryl,
  Actor_TMann,
  Actor_Louise,
  Actor_Agent,
  Set_Establishing_Office_Day,
  Set_Establishing_Office_Night,
  Set_Establishing_Park,
  Set_Office_Ext,
  Set_Office_Int,
  Set_Office_Int_Ruined,
  Set_Office_Int_Lockers,
  Set_Office_Int_Computer,
  Set_Park_Ext_Day,
  Flashing_Text_1,
  Prop,
  Foreground_Detail,
  /// <summary>
  /// END is 18, one past Foreground_Detail.
  /// </summary>
  END,
}

[Serializable]
public enum CutsceneEmotions
{
  Normal,
  Secretive,
  Critical,
  Confused,
  Enthusiastic,
  Nervous,
  Sad,
  Shocked,
  Tired,
  Happy,
  Suspicious,
}

[Serializable]
public enum CutsceneManagerState
{
  NotPlaying,
  WipeToBlack,
  LoadingCutscene,
  SettingUp,
  Playing,
  WipeToEnd,
  Cleanup,
}

[Serializable]
public enum CutsceneState
{
  None,
  PreAction,
  Action,
  PostAction,
  Ending,
}

[Serializable]
public enum Cutscenes
{
  NONE,
  Start_Month,
  Job_Passed,
  Job_Failed,
  Four_Jobs_Complete,
  Nine_Jobs_Complete,
  Twelve_Jobs_Complete,
  Park_Unlocked,
  Two_Park_Jobs_Complete,
  Restaurant_Unlocked,
  Industrial_Unlocked,
  Final_Zone_Unlocked_Part_1,
  Final_Zone_Unlocked_Part_2,
  Month_Failed_1,
  Month_Succeeded_1,
  Time_Reset_After_Fail,
  Time_Reset_After_Success,
  Time_Reset_After_Success_After_Fail,
  Park_Unlocked_2,
  Three_Park_Jobs_Complete_Post_Reset,
  Time_Reset_2,
  Five_Jobs_Complete_After_Reset_2,
  Park_Unlocked_3,
  Handspook_Intro,
  Handspook_Intro_After_Reset,
  Challenge_intro,
  First_Challenge_Complete,
  First_Challenge_Complete_After_Reset,
  Month_Failed_Without_Reaching_End,
  Time_Reset_Eventual_Success_After_Multiple_Fails,
}

[Serializable]
public enum DialogueIntensity
{
  Standard,
  Shouted,
}

[Serializable]
public enum DialoguePositions
{
  TopLeft,
  TopRight,
  BottomLeft,
  BottomRight,
}

[Serializable]
public struct DifficultyBandForActiveSpawns
{
  public int TotalActiveSpawnsPerRoom;
  public int MaxDifficultyBand;
}

public enum Direction
{
  /// <summary>
  /// The four directions run clockwise as 0–3.
  /// </summary>
  North,
  East,
  South,
  West,
  /// <summary>
  /// Invalid is 4, just past the four real directions.
  /// </summary>
  Invalid,
}

public enum EnemyAudioActions
{
  Spawn,
  Attack,
  BeingSucked,
  Dazed,
  Hit,
  HurtPlayer,
  Idle,
  SuckedUp,
  TransformUp,
  TransformDown,
  IsAngry,
  GettingAngry,
}

public enum EnemyAudioSets
{
  Generic,
  Feral,
  Big,
  Computer,
  Small,
  Medic,
  Slimy,
  Fly,
  Doggie,
  Horse,
  Chicken,
  Robot,
  Big2,
  Cute,
  Small2,
}

public enum EnemyProjectileFireAudio
{
  /// <summary>
  /// None is 0, so an unset field of this type means no firing sound.
  /// </summary>
  None,
  SingleBubble,
  MultiBubble,
  Electric,
  Chicken,
  Fireball,
  Knife,
  MiniCreature,
}

public enum EnemyProjectileImpactAudio
{
  /// <summary>
  /// None is 0 here as well, so default values mean no impact sound.
  /// </summary>
  None,
  Squishy,
  Fireball,
  Knife,
  MiniCreature,
}
