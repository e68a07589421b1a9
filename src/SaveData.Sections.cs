/*
 * Groups everything written to a save into section objects held by the partial SaveData class.
 * Each section is a plain serializable class whose public fields are serialized, and the field
 * initialisers are the values a fresh save starts with. Lists and nested objects inside the
 * sections are created by those initialisers. The section fields on SaveData itself have none, so
 * they are null in a newly constructed SaveData.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public partial class SaveData
{
    [SerializeField]
    public int SaveDataVersion = 1;

    [SerializeField]
    public SaveOptions Options;

    [SerializeField]
    public SaveChallenges Challenges;

    [SerializeField]
    public SaveSharedState SharedState;

    [SerializeField]
    public SaveStats Stats;

    [SerializeField]
    public SaveBonus Bonus;

    [SerializeField]
    public SaveIDCard IDCard;

    [SerializeField]
    public SaveNicknames Nicknames;

    [SerializeField]
    public SaveCutscenes Cutscenes;

    [SerializeField]
    public SaveConceptArt ConceptArt;

    [SerializeField]
    public SaveAchievements Achievements;

    [SerializeField]
    public SaveInventory Inventory;

    [SerializeField]
    public SaveHandbookSeen HandbookSeen;
}

[System.Serializable]
public class SaveOptions
{
    [SerializeField]
    public bool m_AutoAimOnFire = true;

    [SerializeField]
    public bool m_Rumble = true;

    [SerializeField]
    public bool m_Screenshake = true;

    /// <summary>
    /// Stored as an int rather than a bool, so it can hold more than two settings; it starts at 1.
    /// </summary>
    [SerializeField]
    public int m_BossIntros = 1;

    [SerializeField]
    public bool m_Southpaw = false;

    [SerializeField]
    public bool m_AutoUseHealth = false;

    [SerializeField]
    public bool m_SpeechBubbles = true;

    /// <summary>
    /// Sound effect and music levels both start at 10.
    /// </summary>
    [SerializeField]
    public int m_sfx = 10;

    [SerializeField]
    public int m_music = 10;

    [SerializeField]
    public bool m_Screenflash = true;

    [SerializeField]
    public P2Controls m_P2Controls = P2Controls.Disabled;

    [SerializeField]
    public int m_streamServiceType = -1;

    [SerializeField]
    public Languages m_chosenLanguage = Languages.NONE;

    [SerializeField]
    public string m_twitchChannelName = string.Empty;

    [SerializeField]
    public int m_shoutRateIndex = 1;
}

[System.Serializable]
public class SaveChallenges
{
    [SerializeField]
    public List<Challenge> m_Challenges = new List<Challenge>();

    [SerializeField]
    public int m_TokenCounter = 0;
}

[System.Serializable]
public class SaveBonus
{
    [SerializeField]
    public BonusData m_Data = new BonusData();

    /// <summary>
    /// Both unlock lists hold the same element type, but they are separate lists, so changing one
    /// leaves the other untouched.
    /// </summary>
    [SerializeField]
    public List<BonusWrapper> m_Unlocks = new List<BonusWrapper>();

    [SerializeField]
    public List<BonusWrapper> m_lifetimeUnlocks = new List<BonusWrapper>();
}

[System.Serializable]
public class SaveSharedState
{
    [SerializeField]
    public int Day;

    [SerializeField]
    public int NextXPTarget;

    [SerializeField]
    public int PreviousXPTarget;

    [SerializeField]
    public int LevelUpTargetBase;

    [SerializeField]
    public int CurrentXP;

    /// <summary>
    /// A fresh save gets a Company built by its parameterless constructor.
    /// </summary>
    [SerializeField]
    public Company Company = new Company();

    /// <summary>
    /// A fresh save's own employee record is built in human control mode, with 0 as the second
    /// constructor argument.
    /// </summary>
    [SerializeField]
    public Employee PlayerEmployee = new Employee(Employee.ControlModes.Human, 0);

    [SerializeField]
    public float LevelUpTargetCurve = 1.0f;   //LevelUpTarget multiplier from when player purchases multiplier upgrade.

    [SerializeField]
    public int CurrentXPLevel = 1;

    [SerializeField]
    public List<string> EnemyIntroSeen = new List<string>();

    [SerializeField]
    public int FloorAccumulator; //Floors Descended over the Lifetime of a save-

    /// <summary>
    /// Zones waiting to unlock and zones already unlocked are kept as separate name lists.
    /// </summary>
    [SerializeField]
    public List<string> MapZoneWantsToUnlock = new List<string>();

    [SerializeField]
    public List<string> MapZoneUnlocked = new List<string>();

    [SerializeField]
    public int NewMoney;

    [SerializeField]
    public bool Started = false;

    [SerializeField]
    public int Tokens;

    /// <summary>
    /// The length is fixed at construction to the number of values in TutorialOverlay.Tutorial,
    /// giving one flag per value.
    /// </summary>
    [SerializeField]
    public bool[] TutorialSeen = new bool[System.Enum.GetValues(typeof(TutorialOverlay.Tutorial)).Length];
}

[System.Serializable]
public class SaveStats
{
    [SerializeField]
    public List<PlayStat> m_Stats = new List<PlayStat>();
}

[System.Serializable]
public class SaveIDCard
{
    [SerializeField]
    public int m_photo = 0;

    [SerializeField]
    public string m_name = "Hector Plasm";

    /// <summary>
    /// Rank, skill and warning start at -1, while photo starts at 0.
    /// </summary>
    [SerializeField]
    public int m_rank = -1;

    [SerializeField]
    public int m_skill = -1;

    [SerializeField]
    public int m_warning = -1;
}

[System.Serializable]
public class SaveNicknames
{
    [SerializeField]
    public List<EnemyNickname> m_names = new List<EnemyNickname>();
}

[System.Serializable]
public class SaveCutscenes
{
    [SerializeField]
    public List<Cutscenes> m_playedScenes = new List<Cutscenes>();

    /// <summary>
    /// This field has no initialiser, so it starts at the enum's zero value.
    /// </summary>
    [SerializeField]
    public OfficeBackgroundStates m_officeBackgroundState;
}

[System.Serializable]
public class SaveConceptArt
{
    /// <summary>
    /// Holds plain ints, unlike the enum-typed achievement and inventory lists below.
    /// </summary>
    [SerializeField]
    public List<int> m_boughtConcept = new List<int>();
}

[System.Serializable]
public class SaveAchievements
{
    [SerializeField]
    public List<AchievementNames> m_achievements = new List<AchievementNames>();
}

[System.Serializable]
public class SaveInventory
{
    [SerializeField]
    public List<PickupID> m_inventory = new List<PickupID>();
}
