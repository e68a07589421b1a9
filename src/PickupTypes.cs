/*
 * Pickup ids and rarities, and the Inspector record for each pickup: its prefab, reclaim value and
 * rarity, and its spawn rules. These rules cover uniqueness per floor, building or game, allowed
 * and barred environments, minimum level and months, and a required earlier pickup, achievement or
 * stat value. A flag also disables the pickup in show builds.
 */
using UnityEngine;

[System.Serializable]
public enum PickupID
{
	NONE = -1,
	/// <summary>
	/// Burger is 0 and MagnifyingGlass is 99, so the ids cover 100 pickups. The values are
	/// implicit, and inserting one renumbers every later pickup.
	/// </summary>
	Burger,             
	Cake,
	EyeOfNewt,
	HolyHandGrenade,
	IcePack,
	PiggyBank,
	Pizza,
	SkeletonKey,
	SnakeOil,
	TV,
	SaucyPicture,
	SpiritLevel,
	ProtonGlitterball,
	NavigatorsHead,
	TerribleJoke,
	EvilGlitterball,
	Beans,
	MegaBeans,
	RancidBeans,
	Bubble,
	UmbrellaShield,
	Earthquake,
	RustyKey,
	Battery,
	HarshLanguage,
	Snowflake,
	Scissors,
	Teddybear,
	Wallet,
	Safe,
	LightningRod,
	CandyRing,
	Dollars,
	BronzeMedal,
	SilverMedal,
	GoldMedal,
	Diamond,
	BigHead,
	Coffee,
	EnergyDrink,
	FloppyDisk,
	Honey,
	IrnBru,
	Soda,
	Dart,
	Potion,
	Tea,
	CrowsFeet,
	Sofa,
	BrokenClock,
	PoppingCandy,
	RadioactiveRod,
	ScienceFlask,
	Fireball,
	Unicorn,
	Shotgun,
	Machinegun,
	Railgun,
	Cricket,
	Rocketlauncher,
	Shamrock,
	BrokenMirror,
	BerylSoul,
	Ark,
	Bumbag,
	BirthdayCake,
	BirthdayPresent,
	Magic8Ball,
	Slinky,
	LemonCake,
	BeetleJuice,
	MineralWater,
	Dynamite,
	PartyPopper,
	PandorasBox,
	LavaLamp,
	SweatBand,
	Marshmallow,
	Phonebook,
	RainCharm,
	StormCloud,
	Artillery,
	Trainers,
	FireAlarm,
	Headstone,
	ProximityMine,
	FBICard,
	Pinata,
	Mobile,
	Wormhole,
	BoomBox,
	Bagpipes,
	LightSwitch,
	CrystalMaze,
	Decoy,
	BlackHole,
	Boomerang,
	SentryGun,
	RubberChicken,
	MagnifyingGlass
}

[System.Serializable]
public enum PickupRarity
{
	/// <summary>
	/// Common is 0 and Unique is 4; MAX is 5, one past the last rarity.
	/// </summary>
	Common,
	Uncommon,
	Rare,
	Museum,
	Unique,
	MAX
}

[System.Serializable]
public struct PickupData
{
	public PickupID ID;
	public GameObject Prefab;

	[Space(5f)]
	[Header("Values")]
	public int ReclaimValue;

	[Space(5f)]
	[Header("Spawning")]
	public PickupRarity Rarity;
	[Tooltip("Does this become common on a birthday?")]
	public bool CommonOnBirthday;
	[Tooltip("Can there only be one of this pickup per floor?")]
	public bool UniquePerFloor;
	[Tooltip("Can there only be one of this pickup per building?")]
	public bool UniquePerBuilding;
	[Tooltip("Can the player only ever find & use one of this pickup? (Only for very special cases)")]
	public bool UniquePerGame;

	[Space(5f)]
	[Tooltip("Use this if you want to make a pickup only appear in one or two specific environments")]
	public JobEnvironment[] ValidEnvironments;
	[Tooltip("Use this if you want to make a pickup only NOT appear in one or two specific environments")]
	public JobEnvironment[] InvalidEnvironments;

	[Space(5f)]
	[Tooltip("What promotion level does the player have to be for this to spawn?")]
	public int MinimumPlayerLevel;
	[Tooltip("How many months must the player have started for this to spawn?")]
	public int MinimumMonthsStarted;

	[Space(5f)]
	[Tooltip("Does the player have to have found something else before this will spawn?")]
	public bool MustHaveCollectedAnotherPickupFirst;
	/// <summary>
	/// A new PickupData leaves this at 0, which is Burger, not NONE.
	/// </summary>
	public PickupID PickupRequirement;

	[Space(5f)]
	[Tooltip("Does the player have to have earned an achievement before this will spawn?")]
	public bool MustHaveAchievement;
	public AchievementNames AchievementRequirement;

	[Space(5f)]
	[Tooltip("Does the player have to have hit a certain value in a stat?")]
	public int MustHaveSpecialStatAtLeast;
	public string SpecialStat;

	[Space(5f)]		
	[Header("Disabled Builds")]
	public bool DisableInShowBuild;
}
