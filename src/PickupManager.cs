using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Holds the data for every pickup, chooses which ones a building gets and spawns them. World and
/// inventory pickups all live under this object.
/// </summary>
public class PickupManager : MonoBehaviour
{
	public static PickupManager Instance;

	////////////////////////////////////////
	// Inspector vars
	////////////////////////////////////////

	[Header("Pickups")]
	public PickupData[] _pickups;

	[Tooltip("Tutorial pickups, in SCENERY_PICKUPS order")]
	public PickupID[] m_sceneryPickups;

	[Tooltip("Items the boss fight hands out between the food")]
	public PickupID[] m_bossFightPickups;

	[Header("Prefabs")]
	public GameObject m_pickupShine;

	public GameObject m_shell;

	public PickupThrowHolder m_throwHolder;

	[Header("Rarity")]
	[Tooltip("Chance of a special pickup being rare (the rest of the roll is uncommon)")]
	[Range(0f, 1f)]
	public float m_rareChance = 0.3f;

	[Tooltip("Chance of a special pickup being a museum piece")]
	[Range(0f, 1f)]
	public float m_museumChance = 0.1f;

	[Tooltip("How far full luck (1) moves the rarity roll")]
	public float m_luckRarityShift = 0.25f;

	[Tooltip("Chance of a pickup being locked in a shell until the room is cleared, in PickupRarity order")]
	public float[] m_shellChance = { 0.25f, 0.5f, 0.75f, 1f, 1f };

	[Tooltip("Seconds a thrown pickup can't be collected when it is thrown from the player")]
	public float m_thrownCollectDelay = 1f;

	////////////////////////////////////////
	// Internal vars
	////////////////////////////////////////

	public float DamageEffectPickupWeighter { get; set; }

	public bool BoostPickupValue { get { return m_boostTimer > 0f; } }

	[Header("Debug")]
	[SerializeField]
	float m_boostTimer;

	BonusEffectItemHUD m_boostEffectHUD;

	List<PickupID> m_buildingPickups = new List<PickupID>();
	Dictionary<int, List<PickupID>> m_floorPickups = new Dictionary<int, List<PickupID>>();

	////////////////////////////////////////
	// Setup
	////////////////////////////////////////

	private void Awake()
	{
		if ((bool)Instance && Instance != this)
		{
			DestroyImmediate(gameObject);
			return;
		}

		Instance = this;
	}

	////////////////////////////////////////
	// Update
	////////////////////////////////////////

	private void Update()
	{
		if (GameGlobals.Instance == null || !GameGlobals.Instance.IsPlaying())
		{
			return;
		}

		// The boost only runs down while playing, so pausing holds it.
		if (m_boostTimer > 0f)
		{
			m_boostTimer -= Time.deltaTime;

			if (m_boostTimer <= 0f)
			{
				m_boostTimer = 0f;
				if (m_boostEffectHUD)
				{
					m_boostEffectHUD.TurnOff();
				}
			}
		}
	}

	////////////////////////////////////////
	// Data
	////////////////////////////////////////

	public static string GetLocaleKey(PickupID id)
	{
		// For example, Burger gives ITEM_BURGER.
		return "ITEM_" + id.ToString().ToUpper();
	}

	public PickupRarity GetRarityForPickup(PickupID id)
	{
		PickupData data;
		if (!TryGetData(id, out data))
		{
			return PickupRarity.Common;
		}

		return data.Rarity;
	}

	public int GetPickupReclaimValue(PickupID id)
	{
		PickupData data;
		if (!TryGetData(id, out data))
		{
			return 0;
		}

		return data.ReclaimValue;
	}

	bool TryGetData(PickupID id, out PickupData data)
	{
		for (int i = 0; i < _pickups.Length; i++)
		{
			if (_pickups[i].ID == id)
			{
				data = _pickups[i];
				return true;
			}
		}

		Debug.LogWarning("No pickup data for " + id);
		data = default(PickupData);
		return false;
	}

	////////////////////////////////////////
	// Choosing
	////////////////////////////////////////

	/// <summary>
	/// Ordinary pickups are common. Special ones roll uncommon, rare or museum, with luck pushing
	/// the roll up, then step down past any rarity the floor blocks. Returns a PickupID as an int.
	/// </summary>
	public int ChoosePickup(MersenneTwister rng, bool IsSpecial, int FloorIndex)
	{
		PickupRarity rarity = PickupRarity.Common;

		if (IsSpecial)
		{
			float luck = PlayerControls.Instance ? PlayerControls.Instance.LuckModifier : 0f;
			float roll = rng.Float() + luck * m_luckRarityShift;

			if (roll >= 1f - m_museumChance)
			{
				rarity = PickupRarity.Museum;
			}
			else if (roll >= 1f - m_museumChance - m_rareChance)
			{
				rarity = PickupRarity.Rare;
			}
			else
			{
				rarity = PickupRarity.Uncommon;
			}

			JobParams job = CurrentJob();
			if (job != null && FloorIndex >= 0 && FloorIndex < job.Difficulty.Floors.Length)
			{
				FloorItemsDef items = job.Difficulty.Floors[FloorIndex].Items;

				if (rarity == PickupRarity.Museum && items.BlockMuseum)
				{
					rarity = PickupRarity.Rare;
				}
				if (rarity == PickupRarity.Rare && items.BlockRare)
				{
					rarity = PickupRarity.Uncommon;
				}
				if (rarity == PickupRarity.Uncommon && items.BlockUncommon)
				{
					rarity = PickupRarity.Common;
				}
			}
		}

		return (int)ChooseFromRarity(rng, rarity, FloorIndex);
	}

	public PickupID GetRandomPickupFromRarity(MersenneTwister rng, PickupRarity rarity)
	{
		return ChooseFromRarity(rng, rarity, CurrentFloorIndex());
	}

	/// <summary>
	/// Picks evenly among the pickups of this rarity that may spawn now; with none, it tries the
	/// next rarity down. The choice is recorded for the unique-per-floor and per-building rules.
	/// </summary>
	PickupID ChooseFromRarity(MersenneTwister rng, PickupRarity rarity, int FloorIndex)
	{
		List<PickupID> choices = new List<PickupID>();

		for (int r = (int)rarity; r >= 0 && choices.Count == 0; r--)
		{
			for (int i = 0; i < _pickups.Length; i++)
			{
				if ((int)_pickups[i].Rarity == r && IsAvailable(_pickups[i], FloorIndex))
				{
					choices.Add(_pickups[i].ID);
				}
			}
		}

		if (choices.Count == 0)
		{
			Debug.LogWarning("No pickup available of rarity " + rarity);
			return PickupID.NONE;
		}

		PickupID id = choices[rng.Range(0, choices.Count)];

		m_buildingPickups.Add(id);
		FloorPickups(FloorIndex).Add(id);

		return id;
	}

	bool IsAvailable(PickupData data, int FloorIndex)
	{
		if (data.Prefab == null)
		{
			return false;
		}

		if (data.UniquePerFloor && FloorPickups(FloorIndex).Contains(data.ID))
		{
			return false;
		}

		if ((data.UniquePerBuilding || data.UniquePerGame) && m_buildingPickups.Contains(data.ID))
		{
			return false;
		}

		if (data.UniquePerGame && StatManager.Instance.GetItemCollected(data.ID, false) > 0)
		{
			return false;
		}

		JobParams job = CurrentJob();
		if (job != null)
		{
			if (data.ValidEnvironments != null && data.ValidEnvironments.Length > 0 && System.Array.IndexOf(data.ValidEnvironments, job.Environment) < 0)
			{
				return false;
			}

			if (data.InvalidEnvironments != null && System.Array.IndexOf(data.InvalidEnvironments, job.Environment) >= 0)
			{
				return false;
			}
		}

		if (data.MinimumPlayerLevel > 0 && StatManager.Instance.GetCurrentPlayerPromotion() < data.MinimumPlayerLevel)
		{
			return false;
		}

		if (data.MinimumMonthsStarted > 0 && StatManager.Instance.GetMonthsStarted() < data.MinimumMonthsStarted)
		{
			return false;
		}

		if (data.MustHaveCollectedAnotherPickupFirst && StatManager.Instance.GetItemCollected(data.PickupRequirement, false) < 1)
		{
			return false;
		}

		if (data.MustHaveAchievement && (!AchievementManager.Instance || !AchievementManager.Instance.HasGotAchievement(data.AchievementRequirement)))
		{
			return false;
		}

		if (data.MustHaveSpecialStatAtLeast > 0 && StatManager.Instance.GetSpecialStat(data.SpecialStat) < data.MustHaveSpecialStatAtLeast)
		{
			return false;
		}

		return true;
	}

	List<PickupID> FloorPickups(int FloorIndex)
	{
		List<PickupID> list;
		if (!m_floorPickups.TryGetValue(FloorIndex, out list))
		{
			list = new List<PickupID>();
			m_floorPickups.Add(FloorIndex, list);
		}

		return list;
	}

	JobParams CurrentJob()
	{
		if (GameGlobals.Instance && GameGlobals.Instance.Building)
		{
			return GameGlobals.Instance.Building.JobParams;
		}

		return null;
	}

	int CurrentFloorIndex()
	{
		if (GameGlobals.Instance && GameGlobals.Instance.Building && GameGlobals.Instance.Building.CurrentFloor)
		{
			return GameGlobals.Instance.Building.CurrentFloor.Index;
		}

		return -1;
	}

	/// <summary>
	/// One roll per call, whatever the pickup, so the building's rng use stays the same.
	/// </summary>
	public bool ShouldHaveShell(MersenneTwister rng, int type)
	{
		float roll = rng.Float();
		int rarity = (int)GetRarityForPickup((PickupID)type);

		if (m_shellChance == null || rarity >= m_shellChance.Length)
		{
			return false;
		}

		return roll < m_shellChance[rarity];
	}

	/// <summary>
	/// Food is any pickup that heals. Uses Unity's random, not a seeded rng.
	/// </summary>
	public PickupID GetRandomFood()
	{
		List<PickupID> choices = new List<PickupID>();
		int floorIndex = CurrentFloorIndex();

		for (int i = 0; i < _pickups.Length; i++)
		{
			if (IsAvailable(_pickups[i], floorIndex) && _pickups[i].Prefab.GetComponent<PickupEffect_Health>() != null)
			{
				choices.Add(_pickups[i].ID);
			}
		}

		if (choices.Count == 0)
		{
			Debug.LogWarning("No food pickups available");
			return PickupID.NONE;
		}

		return choices[Random.Range(0, choices.Count)];
	}

	public PickupID GetRandomBossFight()
	{
		if (m_bossFightPickups == null || m_bossFightPickups.Length == 0)
		{
			Debug.LogWarning("No boss fight pickups set");
			return PickupID.NONE;
		}

		return m_bossFightPickups[Random.Range(0, m_bossFightPickups.Length)];
	}

	////////////////////////////////////////
	// Spawning
	////////////////////////////////////////

	/// <summary>
	/// Spawns the room's chosen pickup if it hasn't been collected. It's spawned again on every
	/// entry, as leaving a room destroys the pickups lying in it.
	/// </summary>
	public void SpawnPickup(Room room)
	{
		PickupSpawn spawn = room.SelectedPickupSpawn;

		if (!room.WantPickup || spawn == null || spawn.collected)
		{
			return;
		}

		// Still lying here from an earlier entry.
		Pickup[] pickups = GetComponentsInChildren<Pickup>();
		for (int i = 0; i < pickups.Length; i++)
		{
			if (pickups[i].Spawn == spawn)
			{
				return;
			}
		}

		// Tutorial rooms store a SCENERY_PICKUPS index rather than a PickupID.
		PickupID id = room.IsTutorial ? m_sceneryPickups[spawn.type] : (PickupID)spawn.type;

		Pickup pickup = SpawnPickup(id, room.Origin() + spawn.position, false);
		if (pickup == null)
		{
			return;
		}

		pickup.Bind(spawn);

		if (spawn.shell && !room.IsCleared)
		{
			pickup.SetShell();

			// Pickup.RoomCleared turns the collider back on.
			CircleCollider2D collision = pickup.GetComponent<CircleCollider2D>();
			if (collision)
			{
				collision.enabled = false;
			}
		}
	}

	/// <summary>
	/// PopIn grows the pickup from nothing instead of it just appearing.
	/// </summary>
	public Pickup SpawnPickup(PickupID id, Vector2 position, bool PopIn)
	{
		PickupData data;
		if (id == PickupID.NONE || !TryGetData(id, out data) || data.Prefab == null)
		{
			return null;
		}

		GameObject pickupObject = Instantiate(data.Prefab, position, transform.rotation);
		pickupObject.transform.SetParent(transform);
		pickupObject.SetActive(true);

		Pickup pickup = pickupObject.GetComponent<Pickup>();
		pickup.ID = id;
		pickup.Rarity = data.Rarity;
		pickup.RecoveryValue = data.ReclaimValue;

		if (PopIn)
		{
			Vector3 scale = pickupObject.transform.localScale;
			pickupObject.transform.localScale = Vector3.zero;
			pickupObject.transform.DOScale(scale, 0.3f).SetEase(Ease.OutQuad);
		}

		return pickup;
	}

	/// <summary>
	/// Throws the pickup from position at the angle in degrees (0 = east). FromPlayer holds off
	/// collection for a moment so it isn't picked straight back up.
	/// </summary>
	public void SpawnThrownPickup(PickupID id, Vector2 position, float angle, bool FromPlayer)
	{
		Pickup pickup = SpawnPickup(id, position, false);
		if (pickup == null)
		{
			return;
		}

		PickupThrowHolder holder = Instantiate(m_throwHolder, position, transform.rotation);
		holder.transform.SetParent(transform);
		pickup.transform.SetParent(holder.transform);

		if (FromPlayer)
		{
			pickup.SetCollectDelay(m_thrownCollectDelay);
		}

		holder.Throw(angle);
	}

	/// <summary>
	/// Puts a new pickup straight into the player's inventory, as when a save is restored.
	/// </summary>
	public void GivePlayerPickup(PickupID id)
	{
		Pickup pickup = SpawnPickup(id, PlayerControls.Instance.transform.position, false);
		if (pickup == null)
		{
			return;
		}

		// Pickup.Start hides it and moves it under this object once it sees its slot.
		if (!PlayerControls.Instance.Inventory.TryAdd(pickup.gameObject))
		{
			Debug.LogWarning("No inventory slot for " + id);
			Destroy(pickup.gameObject);
		}
	}

	////////////////////////////////////////
	// Room and floor events
	////////////////////////////////////////

	public void RoomCleared()
	{
		Pickup[] pickups = GetComponentsInChildren<Pickup>();
		for (int i = 0; i < pickups.Length; i++)
		{
			pickups[i].RoomCleared();
		}
	}

	/// <summary>
	/// Thrown pickups still in the air go with their holder.
	/// </summary>
	public void DestroyAllPickups(bool IncludeInventory)
	{
		Pickup[] pickups = GetComponentsInChildren<Pickup>();
		for (int i = 0; i < pickups.Length; i++)
		{
			if (IncludeInventory || !pickups[i].IsInInventory)
			{
				Destroy(pickups[i].gameObject);
			}
		}

		PickupThrowHolder[] holders = GetComponentsInChildren<PickupThrowHolder>();
		for (int i = 0; i < holders.Length; i++)
		{
			Destroy(holders[i].gameObject);
		}
	}

	/// <summary>
	/// The room clean-up of a room change, with the pickups left where they are. Bosses survive it.
	/// </summary>
	public void DestroyAllExceptPickups()
	{
		EnemyManager.Instance.DeleteAllEnemies(false);
		PlayerProjectileManager.Instance.DeleteAllProjectiles();
		EnemyProjectileManager.Instance.DeleteAllProjectiles();
		ShockwaveManager.Instance.DeleteAllShockwaves();
		FloorSlimeManager.Instance.DeleteAllSlime();
		ExplosionManager.Instance.DeleteAllExplosions();
	}

	public void ResetPickupsForBuilding()
	{
		m_buildingPickups.Clear();
		m_floorPickups.Clear();
		DamageEffectPickupWeighter = 0f;
		m_boostTimer = 0f;
		if (m_boostEffectHUD)
		{
			m_boostEffectHUD.TurnOff();
		}
	}

	public void ResetPickupsForFloor()
	{
		DamageEffectPickupWeighter = 0f;
	}

	////////////////////////////////////////
	// Boost
	////////////////////////////////////////

	/// <summary>
	/// A new boost replaces the time left on a running one.
	/// </summary>
	public void SetPickupBoost(float Duration)
	{
		m_boostTimer = Duration;

		if (m_boostEffectHUD == null)
		{
			m_boostEffectHUD = BonusEffectPanelHUD.Instance.GetBonusEffectHUD(BonusEffectItemType.BoostPickupValue);
		}
		m_boostEffectHUD.TurnOn(Duration);
	}
}
