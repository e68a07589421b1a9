/*
 * Throws one random pickup from the chosen group when hit, gated by a luck-adjusted chance and
 * limited to one scenery pickup per room. A shared weighter on PickupManager links all spawners:
 * each miss raises it by 0.1 and each spawn lowers it by 0.3. Spawners that opt in add it to their
 * own chance.
 */
using UnityEngine;

public class DamageEffectPickupSpawner : DamageEffect
{
	[Tooltip("What group of pickups will this pick from randomly?")]
	public GroupToChooseFrom ChoiceGroup;

	[Range(0f, 1f)]
	public float ChanceOfSpawn = 1;

	[Tooltip("0 = east, -90 = north, 90 = south, 180 = west")]
	public float MinLaunchAngle;

	public float MaxLaunchAngle;

	[Tooltip("Can this paper fountain fire more than once?")]
	public bool Repeatable;

	[Tooltip("Should this fire immediately? (Probably only if it's under a DestructionObject)")]
	public bool FireOnAwake;

	public bool UniversalCounterAffectsThis = true;

	public bool DestroyGameObjectOnFire;

	private bool _hasFired;

	public enum GroupToChooseFrom
	{
		Food,
		Common,
		Uncommon,
		Rare,
		Museum
	}

	#region Unity Functions
	protected override void Start()
	{
		if(FireOnAwake)
		{
			this.TakeDamage();
		}
	}
	#endregion

	#region Public Functions
	public override void TakeDamage()
	{
		if(this._hasFired && !Repeatable)
		{
			return;
		}

		// Marked as fired before any check, so a non-repeatable spawner gets exactly one attempt,
		// whether or not it spawns.
		this._hasFired = true;

		// Once any scenery spawner has placed a pickup in the current room, the remaining spawners
		// return here.
		if(GameGlobals.Instance.CurrentRoom.ScenerySpawnedPickups >= 1)
		{
			return;
		}

		float randNum = Random.Range(0f, 1f);

		// A higher luck modifier lowers the roll, which makes a spawn more likely.
		randNum -= PlayerControls.Instance.LuckModifier;

		if(UniversalCounterAffectsThis)
		{
			// The weighter is added into this spawner's stored chance. For example, 0.5 with a
			// weighter of 0.2 becomes 0.7.
			ChanceOfSpawn += PickupManager.Instance.DamageEffectPickupWeighter;
		}

		if(randNum > this.ChanceOfSpawn)
		{
			//Nothing spawned. Add more to the chance of the next one spawning:
			PickupManager.Instance.DamageEffectPickupWeighter += 0.1f;
			return;
		}

		//Something has spawned. The next things to spawn are less likely to spawn:
		PickupManager.Instance.DamageEffectPickupWeighter -= 0.3f;

		PickupID pickupToSpawnID;

		// Food has its own picker; every other group picks by rarity, and Museum is the fallback
		// branch.
		if(ChoiceGroup == GroupToChooseFrom.Food)
		{
			pickupToSpawnID = PickupManager.Instance.GetRandomFood();
		}
		else if(ChoiceGroup == GroupToChooseFrom.Common)
		{
			pickupToSpawnID = PickupManager.Instance.GetRandomPickupFromRarity(new MersenneTwister(), PickupRarity.Common);
		}
		else if(ChoiceGroup == GroupToChooseFrom.Uncommon)
		{
			pickupToSpawnID = PickupManager.Instance.GetRandomPickupFromRarity(new MersenneTwister(), PickupRarity.Uncommon);
		}
		else if(ChoiceGroup == GroupToChooseFrom.Rare)
		{
			pickupToSpawnID = PickupManager.Instance.GetRandomPickupFromRarity(new MersenneTwister(), PickupRarity.Rare);
		}
		else
		{
			pickupToSpawnID = PickupManager.Instance.GetRandomPickupFromRarity(new MersenneTwister(), PickupRarity.Museum);
		}

		float launchAngle = Random.Range(this.MinLaunchAngle, this.MaxLaunchAngle);

		PickupManager.Instance.SpawnThrownPickup(pickupToSpawnID, transform.position, launchAngle, false);

		Debug.Log("DamageEffectPickupSpawner spawned a " + pickupToSpawnID);

		// Counting the spawn here is what makes the room check above stop later spawners.
		GameGlobals.Instance.CurrentRoom.ScenerySpawnedPickups += 1;

		if(DestroyGameObjectOnFire)
		{
			Destroy(this.gameObject);
		}
	}
	#endregion
}
