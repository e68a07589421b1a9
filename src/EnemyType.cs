/*
 * Lists the enemy kinds by setting, from the base set through the park, restaurant, factory and
 * native variants to the bosses, with NONE at -1. The values are implicit, so each member's number
 * is its position counted from Buzznessman at 0.
 */
using UnityEngine;

[System.Serializable]
public enum EnemyType
{
	NONE = -1,

	Buzznessman,
	Charger,
	Computer,
	Clippy,
	Shroom,
	WanderingSwarmer,
	Waterghouler,
	
	BuzzPark,
	ChargerPark,
	InsectSwarmer,
	ShroomPark,						//10
	
	DoggieBin,
	PlaygroundHorse,
	HealerPark,
	IceCreamGreen,
	IceCreamPink,
	IceCreamYellow,
	Sandy,
	IScream,

	BuzzRestaurant,					//19
	
	ChargerRestaurant,
	SwarmerRestaurant,
	ShroomRestaurant,
	HealerRestaurant,					//23
	SquitRestaurant,
	
	Candle,
	Chicken,
	Cloche,
	Pizza,
	PotsDrone,
	Spookgetti,
	
	BuzzFactory,						//31
	
	ChargerFactory,
	SwarmerFactory,
	ShroomFactory,
	HealerFactory,
	SquitFactory,
	Hardy,
	SawSpot,
	Smokey,
	Magnet,
	Clawde,
	Foundry,

	BuzzNative,						//43

	ChargerNative,
	SwarmerNative,					//45
	ShroomNative,					//46
	HealerNative,					//47
	SquitNative,
	Boss,
	
	HealerOffice,
	SquitOffice,
	BlinkyOffice,

	SquitPark,
	BlinkyPark,

	BlinkyRestaurant,

	BlinkyFactory,

	BlinkyNative,
	Boss2,
	Killawatt,
	/// <summary>
	/// END is 60, one past Killawatt, and NOT_FOUND is 61. Inserting a member above them shifts
	/// both, and any value saved as an integer would then name a different enemy.
	/// </summary>
	END,

	NOT_FOUND
}
