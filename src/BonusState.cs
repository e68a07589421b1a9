/*
 * Keeps one persistent object that owns the player's bonus stats for a run and the record of which
 * bonuses were taken. Reset(true) rebuilds BonusData from the _initial constants and empties the
 * run list, while Reset(false) only drops the Verbal_Warning bonus and reports it to StatManager.
 * Apply counts a use in the run list, changes stats through DoBonusEffects, raises the lifetime
 * record to the run count, then notifies PlayerControls. IsBonusAllowed reads the same run list to
 * filter bonuses by enabled state, streaming, room state, blockers, use limit, XP level and
 * prerequisites. Save code moves the lists and BonusData in and out through the Get/Set pairs.
 */
using DG.Tweening;
using UnityEngine;

public class BonusState : MonoBehaviour
{
	/// <summary>
	/// Points at the first BonusState to reach Awake. Later copies destroy themselves, so every
	/// caller shares this one object's stats and lists.
	/// </summary>
	public static BonusState Instance = null;

	//NOTE: these bonus values get reset in REST, so will need to be set manually for testing
	public BonusData m_Data;

	#region Initial Values
	/// <summary>
	/// LevelUpBase and LevelUpCurve start from these values. Bonus_Rate_Up always recomputes the
	/// curve from _initialLevelUpCurve, not from the current value.
	/// </summary>
	private const int _initialLevelUpBase = 150;
	private const float _initialLevelUpCurve = 1.1f;

	private const int _initialMaxLives = 3;
	private const float _initialPlayerMass = 1f;
	private const float _initialFireMoveScale = 1f;
	private const float _initialSlimeMoveScale = 0.1f;

	private const float _initialScoreMultiplier = 1f;

	private const float _initialAngerDamageMultiplier = 1f;
	private const float _initialInvincibilityTimer = 5f;
	private const int _initialSickPayMultiplier = 0;
	private const float _initialAngryGhostXPMultiplier = 1f;
	private const float _initialRevengeAmount = 0f;
	private const float _initialExplosionAvoidChance = 0f;
	private const float _initialOverheatDamageMultiplier = 1f;
	private const float _initialPlayerLuckModifier = 0f;
	private const float _initialAlwaysXPMultiplier = 0f;

	private const float _initialCashConverterMultiplier = 1f;

	/// <summary>
	/// The heat, fire-rate and damage bonuses rebuild their stats from these starting values, e.g.
	/// GunEnergyDepleteSpeed = 0.2 × (100 + offset) / 100. Changing a constant here therefore also
	/// shifts every upgraded value built from it.
	/// </summary>
	private const float _initialGunEnergyDepleteSpeed = 0.2f;
	private const float _initialGunTimeBetweenShots = 0.25f;
	private const float _initialGunAimInaccuracy = 2.5f;
	private const float _initialGunDamagePerShot = 10f;
	private const int _initialGunBulletsPerShot = 1;
	private const float _initialGunShotRecyling = 0f;
	private const float _initialGunMoneyShot = 0f;
	private const float _initialGunBouncyPlasma = 0f;
	private const float _initialGunColdPlasmaTime = 0f;
	private const float _initialGunShotSpeedMultiplier = 1f;
	private const float _initialGunPoisonTime = 0f;
	private const float _initialGunPoisonAmount = 0f;
	private const float _initialGunPenetrationAmount = 0f;
	private const float _initialGunWideShotAngle = 0f;
	
	/// <summary>
	/// Weapon_Cold and Weapon_Hot scale the vacuum deplete speed from the 1.5 here, so one
	/// Weapon_Cold gives 1.5 × 80 / 100 = 1.2.
	/// </summary>
	private const float _initialVacuumEnergyDepleteSpeed = 1.5f;
	private const float _initialMaxEnergy = 7.5f;
	private const float _initialRechargeDelay = 2f;
	private const float _initialRechargeSpeed = 3f;
	private const float _initialVacuumDamage = 2f;
	private const float _initialVacuumLength = 160f;
	private const float _initialVacuumWidth = 25f;
	private const float _initialVacuumKillEnergyReward = 1f;
	private const float _initialVacuumPowerMultiplier = 1f;
	private const float _initialVacuumSlimeHeatMultiplier = 1f;

	private const int _initialSmartBombDamage = 2000;
	private const float _initialSpeedDemonMultiplier = 1f;
	private const float _initialLongerTimersMultiplier = 1f;

	private const float _initialEnemyShotSpeedMultiplier = 1f;
	private const float _initialEnemyExplosionDamageMultiplier = 1f;

	private const float _initialSmokeTimeMultiplier = 1f;
	#endregion

	#region Private Variables
	//bonuses
	[SerializeField]
	private System.Collections.Generic.List<BonusWrapper> _unlocks;
	/// <summary>
	/// _unlocks above holds this run's bonuses with their use counts. The lifetime list below
	/// keeps, per bonus, the highest use count reached in any run, and Reset never clears it.
	/// </summary>
	[SerializeField]
	private System.Collections.Generic.List<BonusWrapper> _lifetimeUnlocks;

	private const float _defaultNegativeBonusScoreMultiplierAddition = 1f;
	#endregion

	/// <summary>
	/// Creates the shared instance on demand and returns at once if one already exists. The new
	/// object survives scene loads. AddComponent runs Awake straight away, so Instance is set and
	/// fully reset before this method returns.
	/// </summary>
	public static void CreateBonusState()
	{
		if (Instance)
		{
			return;
		}
		
		GameObject instance = new GameObject();
		DontDestroyOnLoad(instance);

		instance.AddComponent<BonusState>();

		instance.name = "Bonus State";

		Debug.Log(" *********** Created a BonusState");
	}

	private void Awake()
	{
		// A second BonusState removes its whole GameObject at once, so Instance and the stats stay
		// with the first object.
		if (Instance && Instance != this)
		{
			DestroyImmediate(gameObject);
			return;
		}

		Instance = this;

		// A new instance always starts from a full reset, so m_Data and _unlocks exist before any
		// Apply or IsBonusAllowed call.
		Reset(true);
	}

	// Use this for initialization
	private void Start ()
	{

	}

	// Update is called once per frame
	private void Update ()
	{

	}

	//only call this on a menu/home screen reset
	public void Reset(bool DoFullReset)
	{
		// With DoFullReset true, empties the run list and rebuilds BonusData. With false, removes
		// the Verbal_Warning entry, so its use no longer counts toward its UseLimit, and reports
		// it to StatManager. Both paths clear the VerbalWarning flag at the end, and neither
		// touches the lifetime list.
		Debug.Log(" BONUS STATE is resetting");

		if (DoFullReset)
		{
			Debug.Log(" full reset ");
			_unlocks = new System.Collections.Generic.List<BonusWrapper>();
			// new BonusData() starts every field at zero, false or null. The assignments below
			// restore the non-zero starting values, and offsets not listed below, such as
			// _offsetVacuumHeatGen, are zeroed by this line.
			m_Data = new BonusData();

			m_Data._offsetInvincibilityTimer = 0;
			m_Data._offsetGunHeatGen = 0;
			m_Data._offsetGunDamagePerShot = 0;
			m_Data._offsetGunTimeBetweenShots = 0;

			m_Data.LevelUpBase = _initialLevelUpBase;
			m_Data.LevelUpCurve = _initialLevelUpCurve;

			m_Data.MaxLives = _initialMaxLives;
			m_Data.PlayerMass = _initialPlayerMass; 
			m_Data.FireMoveScale = _initialFireMoveScale;
			m_Data.SlimeMoveScale = _initialSlimeMoveScale;
			m_Data.IceMoveAddon = 0f;

			m_Data.ScoreMultiplier = _initialScoreMultiplier;

			m_Data.AngerDamageMultiplier = _initialAngerDamageMultiplier;
			m_Data.InvincibilityTimer = _initialInvincibilityTimer;
			m_Data.SickPayMultiplier = _initialSickPayMultiplier;
			m_Data.AngryGhostXPMultiplier = _initialAngryGhostXPMultiplier;
			m_Data.RevengeAmount = _initialRevengeAmount;
			m_Data.ExplosionAvoidChance = _initialExplosionAvoidChance;
			m_Data.PromotionHealth = 0;
			m_Data.OverheatDamageMultiplier = _initialOverheatDamageMultiplier;
			m_Data.PlayerLuckModifier = _initialPlayerLuckModifier;
			m_Data.AlwaysXPMultiplier = _initialAlwaysXPMultiplier;

			m_Data.CashConverterMultiplier = _initialCashConverterMultiplier;
			m_Data.ComboBonus = false;
			
			m_Data.GunEnergyDepleteSpeed = _initialGunEnergyDepleteSpeed;
			m_Data.GunTimeBetweenShots = _initialGunTimeBetweenShots;
			m_Data.GunAimInaccuracy = _initialGunAimInaccuracy;
			m_Data.GunDamagePerShot = _initialGunDamagePerShot;
			m_Data.GunBulletsPerShot = _initialGunBulletsPerShot;
			m_Data.GunShotRecycling = _initialGunShotRecyling;
			m_Data.GunMoneyShot = _initialGunMoneyShot;
			m_Data.GunBouncyPlasma = _initialGunBouncyPlasma;
			m_Data.GunShootBackwards = false;
			m_Data.GunColdPlasmaTime = _initialGunColdPlasmaTime;
			m_Data.GunShotSpeedMultiplier = _initialGunShotSpeedMultiplier;
			m_Data.GunPoisonTime = _initialGunPoisonTime;
			m_Data.GunPoisonAmount = _initialGunPoisonAmount;
			m_Data.GunPenetrationAmount = _initialGunPenetrationAmount;
			m_Data.GunWideShotAngle = _initialGunWideShotAngle;

			m_Data.VacuumEnergyDepleteSpeed = _initialVacuumEnergyDepleteSpeed;
			m_Data.MaxEnergy = _initialMaxEnergy;
			m_Data.RechargeDelay = _initialRechargeDelay;
			m_Data.RechargeSpeed = _initialRechargeSpeed;
			m_Data.VacuumDamage = _initialVacuumDamage;
			m_Data.VacuumLength = _initialVacuumLength;
			m_Data.VacuumWidth = _initialVacuumWidth;
			m_Data.VacuumKillEnergyReward = _initialVacuumKillEnergyReward;
			m_Data.VacuumNoHeatGeneration = false;
			m_Data.VacuumPowerMultiplier = _initialVacuumPowerMultiplier;
			m_Data.VacuumSlimeHeatMultiplier = _initialVacuumSlimeHeatMultiplier;

			m_Data.SmartBombDamage = _initialSmartBombDamage;
			m_Data.MapShowsHostages = false;
			m_Data.MapShowsTraps = false;
			m_Data.MapShowsItems = false;
			m_Data.KeyEnemyEnabled = false;
			m_Data.SmashEverythingEnabled = false;
			m_Data.SpeedDemonEnabled = false;
			m_Data.SpeedDemonMultiplier = _initialSpeedDemonMultiplier;
			m_Data.PickupMagnet = false;
			m_Data.Pension = 0;
			m_Data.LongerTimersMultiplier = _initialLongerTimersMultiplier;

			m_Data.EnemyShotSpeedMultiplier = _initialEnemyShotSpeedMultiplier;
			m_Data.EnemyExplosionDamageMultiplier = _initialEnemyExplosionDamageMultiplier;

			m_Data.SmokeTimeMultiplier = _initialSmokeTimeMultiplier;
		}
		else
		{
			Debug.Log(" Removing VerbalWarning from list of bonuses");
			// Find picks the first run entry whose bonus ID is Verbal_Warning. Only the run list
			// changes; the lifetime record keeps its count.
			BonusWrapper bonus = _unlocks.Find(x => (x.Bonus.ID == BonusID.Verbal_Warning));
			_unlocks.Remove(bonus);
			StatManager.Instance.RegisterVerbalWarning();
		}

		Debug.Log(" Resetting VerbalWarning");
		m_Data.VerbalWarning = false;
	}

	/// <summary>
	/// Bumps the bonus's run use count, or adds it with count 1, then runs its effect with that
	/// count and raises the lifetime count to match if the run count is higher. Example: a bonus
	/// already taken twice this run goes to 3 and DoBonusEffects gets 3; a lifetime entry at 2
	/// becomes 3, while one at 5 stays 5.
	/// </summary>
	public void Apply(BonusID bonusID)
	{
		//track visits/uses of the bonus, or add it as applied
		bool isBonusNew = true;
		int useCount = 0;
		for (int i = 0; i < _unlocks.Count; i++)
		{
			PlayerBonus bonusInList = _unlocks[i].Bonus;
			if (bonusInList.ID == bonusID)
			{
				//EXISTS
				BonusWrapper bonus = _unlocks[i];
				bonus.UseCount++;
				// The changed copy is written back into the list slot so the new count is stored.
				_unlocks[i] = bonus;
				isBonusNew = false;
				useCount = bonus.UseCount;
			}
		}

		//NEW - add it to the list of current bonuses
		if (isBonusNew)
		{
			useCount = 1;
			// The definition comes from the bonus tree via GetPlayerBonusForID, which returns null
			// when no tree entry has this ID.
			_unlocks.Add(new BonusWrapper(GetPlayerBonusForID(bonusID), useCount));
		}

		// useCount includes this use, e.g. 1 for a new bonus. Bonus_Rate_Up uses it to scale the
		// level-up curve.
		DoBonusEffects(bonusID, useCount);


		//track lifetime uses
		isBonusNew = true;
		for (int i = 0; i < _lifetimeUnlocks.Count; i++)
		{
			PlayerBonus bonusInList = _lifetimeUnlocks[i].Bonus;
			if (bonusInList.ID == bonusID)
			{
				//EXISTS - update the use count, if it's more than the lifetime count
				if (useCount > _lifetimeUnlocks[i].UseCount)
				{
					BonusWrapper bonus = _lifetimeUnlocks[i];
					bonus.UseCount = useCount;
					_lifetimeUnlocks[i] = bonus;
				}
				isBonusNew = false;
			}
		}

		if (isBonusNew)
		{
			// A bonus new to the lifetime list is recorded with count 1.
			_lifetimeUnlocks.Add(new BonusWrapper(GetPlayerBonusForID(bonusID), 1));
		}

		// PlayerControls is told only after the stats and both lists have been updated.
		PlayerControls.Instance.OnBonusApply();
	}

	public void OutputCurrentBonuses()
	{
		Debug.Log("---------------Current player bonuses");
		// Writes one log line per run bonus in the form "ID x count", e.g. "Smartbomb x 2".
		foreach (BonusWrapper bonus in _unlocks)
		{
			Debug.Log(bonus.Bonus.ID + " x " + bonus.UseCount);
		}
		Debug.Log("---------------");
	}

	//checks blocked by, prereqs, xp lvl and amount of repeats
	public bool IsBonusAllowed(PlayerBonus bonus)
	{
		//disabled bonus
		if (!bonus.Enabled)
		{
			return false;
		}

		//streaming and this is a negative bonus
		if (bonus.Negative && !LiveStreamManager.IsStreaming())
		{
			return false;
		}

		if (bonus.MustHaveEnemies && GameGlobals.Instance.CurrentRoom.IsCleared)
		{
			return false;
		}

		//check blocker
		if (bonus.BlockedBy.Length > 0)
		{
			// Any single blocking bonus already in the run list is enough to refuse this one.
			for (int i = 0; i < bonus.BlockedBy.Length; i++)
			{
				if (HasPlayerGotBonus(bonus.BlockedBy[i]))
				{
					return false;
				}
			}
		}

		//check counter
		int counter = 0;
		// counter ends as this bonus's current run use count, or 0 if it was never taken. A
		// UseLimit of 0 means no limit; otherwise, e.g., UseLimit 2 with 2 uses refuses the bonus.
		for (int i = 0; i < _unlocks.Count; i++)
		{
			PlayerBonus bonusInList = _unlocks[i].Bonus;
			if (bonus.ID == bonusInList.ID)
			{
				//FOUND
				counter = _unlocks[i].UseCount;
				if (bonus.UseLimit != 0 && counter >= bonus.UseLimit)
				{
					return false;
				}
			}
		}

		//check next bonus stats
		if (counter+1 <= bonus.Locks.Length)
		{
			// Locks[counter] describes the next use: with one use so far, Locks[1] sets the XP
			// level and prerequisites for the second. Once the uses reach Locks.Length, these
			// checks are skipped and only the use limit applies.
			if (bonus.Locks[counter].PlayerLevel > SaveManager.Save.SharedState.CurrentXPLevel)
			{
				return false;
			}

			//check prereqs
			if (bonus.Locks[counter].PreRequisites.Length > 0)
			{
				for (int i = 0; i < bonus.Locks[counter].PreRequisites.Length; i++)
				{
					// Every prerequisite must already be in the run list. A single missing one
					// refuses the bonus.
					if (!HasPlayerGotBonus(bonus.Locks[counter].PreRequisites[i]))
					{
						return false;
					}
				}
			}
		}

		//all possible checks passed
		return true;
	}

	/// <summary>
	/// Returns the run use count, but returns 0 for any bonus whose UseLimit is 0, even after it
	/// has been taken. Also returns 0 when the bonus isn't in the run list.
	/// </summary>
	public int GetBonusUseCount(PlayerBonus bonus)
	{
		if (bonus.UseLimit == 0)
		{
			return 0;
		}

		for (int i = 0; i < _unlocks.Count; i++)
		{
			PlayerBonus bonusInList = _unlocks[i].Bonus;
			if (bonus.ID == bonusInList.ID)
			{
				//FOUND
				return _unlocks[i].UseCount;
			}
		}

		return 0;
	}

	public System.Collections.Generic.List<BonusWrapper> GetAllUnlocks()
	{
		// Returns the live list rather than a copy, so changes made by the caller alter this run's
		// bonuses directly.
		return _unlocks;
	}

	public void SetAllUnlocks(System.Collections.Generic.List<BonusWrapper> Unlocks)
	{
		// Stores the caller's list itself rather than copying it.
		_unlocks = Unlocks;
	}

	public System.Collections.Generic.List<BonusWrapper> GetAllLifetimeUnlocks()
	{
		return _lifetimeUnlocks;
	}

	public void SetAllLifetimeUnlocks(System.Collections.Generic.List<BonusWrapper> Unlocks)
	{
		// A null list is replaced by an empty one, so the lifetime loops in Apply can run.
		if (Unlocks == null)
		{
			_lifetimeUnlocks = new System.Collections.Generic.List<BonusWrapper>();
		}
		else
		{
			_lifetimeUnlocks = Unlocks;
		}
	}

	public BonusData GetAllBonusData()
	{
		// BonusData is a struct, so this returns a copy. Edits to that copy reach this object only
		// when passed back through SetAllBonusData.
		return m_Data;
	}

	public void SetAllBonusData(BonusData Data)
	{
		m_Data = Data;
	}

	/// <summary>
	/// Searches the bonus tree from the start for the first entry with this ID, and logs and
	/// returns null when none matches.
	/// </summary>
	private PlayerBonus GetPlayerBonusForID(BonusID id)
	{
		//find the bonus matching the id enum
		for (int i = 0; i < GameGlobals.Instance.PlayerBonusTree.Length; i++)
		{
			if (GameGlobals.Instance.PlayerBonusTree.Bonus(i).ID == id)
			{
				return GameGlobals.Instance.PlayerBonusTree.Bonus(i);
			}
		}

		Debug.Log("oh no");
		return null;
	}

	private bool HasPlayerGotBonus(BonusID id)
	{
		// True if the ID appears in the current run list with any count. The lifetime list is not
		// consulted.
		for(int i = 0; i < _unlocks.Count; i++)
		{
			if (id == _unlocks[i].Bonus.ID)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Changes BonusData, and for some IDs the game world, for one use of a bonus. Percentage
	/// bonuses add points to an _offset field and rebuild the stat from its _initial constant, so
	/// repeats add rather than compound: two Weapon_Hot uses give offset 40 and 0.2 × 140 / 100 =
	/// 0.28. Cases that assign a fixed value, such as Sluggish_Plasma or Super_Vacuum, give the
	/// same stat on every repeat.
	/// </summary>
	private void DoBonusEffects(BonusID id, int useCount)
	{
		switch (id)
		{
			case BonusID.Smartbomb:
				Debug.Log("[BonusState.DoBonusEffects] Used \"" + id + "\"");
				// Damages enemies by the stored SmartBombDamage, which is 2000 after a full reset,
				// and deletes every enemy projectile.
				EnemyManager.Instance.DoSmartBomb(m_Data.SmartBombDamage);
				EnemyProjectileManager.Instance.DeleteAllProjectiles();
				break;
			case BonusID.Heart_Add:
				PlayerControls.Instance.GainAHeart(true);
				Debug.Log("[BonusState.DoBonusEffects] Used \"" + id + "\". Maximum is now " + m_Data.MaxLives);
				break;
			case BonusID.Heart_Lose:
				bool success = PlayerControls.Instance.LoseAHeart();
				if (success)
				{
					//reward adding a life. Don't do it again if player is on 1LP. Players shouldn't be able to lose lives with a cap, then heal
					m_Data.ScoreMultiplier += 1f;
				}
				else
				{
					Debug.Log("[BonusState.DoBonusEffects] Used \"" + id + "\". Nothing happened - on min health");
				}
				Debug.Log("[BonusState.DoBonusEffects] Used \"" + id + "\". Maximum is now " + m_Data.MaxLives);
				break;
			case BonusID.Weapon_Cold:
				// Cold and Hot move the same two offsets, so one of each returns both deplete
				// speeds to their starting values. One Weapon_Cold gives 0.2 × 80 / 100 = 0.16 for
				// the gun.
				m_Data._offsetGunHeatGen -= 20;
				m_Data.GunEnergyDepleteSpeed = _initialGunEnergyDepleteSpeed * (100 + m_Data._offsetGunHeatGen) / 100f;
				Debug.Log("[BonusState.DoBonusEffects] Used \"" + id + "\". GunEnergyDepleteSpeed is now " + m_Data.GunEnergyDepleteSpeed);
				m_Data._offsetVacuumHeatGen -= 20;
				m_Data.VacuumEnergyDepleteSpeed = _initialVacuumEnergyDepleteSpeed * (100 + m_Data._offsetVacuumHeatGen) / 100f;
				Debug.Log("[BonusState.DoBonusEffects] Used \"" + id + "\". VacuumEnergyDepleteSpeed is now " + m_Data.VacuumEnergyDepleteSpeed);
				break;
			case BonusID.Weapon_Hot:
				// One use gives 0.2 × 120 / 100 = 0.24 for the gun and 1.5 × 120 / 100 = 1.8 for
				// the vacuum. Each use also adds 1 to ScoreMultiplier.
				m_Data._offsetGunHeatGen += 20;
				m_Data.GunEnergyDepleteSpeed = _initialGunEnergyDepleteSpeed * (100 + m_Data._offsetGunHeatGen) / 100f;
				Debug.Log("[BonusState.DoBonusEffects] Used \"" + id + "\". GunEnergyDepleteSpeed is now " + m_Data.GunEnergyDepleteSpeed);
				m_Data._offsetVacuumHeatGen += 20;
				m_Data.VacuumEnergyDepleteSpeed = _initialVacuumEnergyDepleteSpeed * (100 + m_Data._offsetVacuumHeatGen) / 100f;
				Debug.Log("[BonusState.DoBonusEffects] Used \"" + id + "\". VacuumEnergyDepleteSpeed is now " + m_Data.VacuumEnergyDepleteSpeed);
				m_Data.ScoreMultiplier += 1f;
				break;
			case BonusID.Active_Cooling:
				// This offset is a plain amount, not a percentage: the reward is 1 + 2 = 3 after
				// one use and 5 after two.
				m_Data._offsetVacuumKillEnergyReward += 2;
				m_Data.VacuumKillEnergyReward = _initialVacuumKillEnergyReward + m_Data._offsetVacuumKillEnergyReward;
				Debug.Log("[BonusState.DoBonusEffects] Used \"" + id + "\". VacuumKillEnergyReward is now " + m_Data.VacuumKillEnergyReward);
				break;
			case BonusID.Weapon_Accuracy_Up:
				// Clamped at 0: from the starting 2.5, one use gives max(0, -0.5) = 0.
				m_Data.GunAimInaccuracy = Mathf.Max(0f, m_Data.GunAimInaccuracy - 3f);
				Debug.Log("[BonusState.DoBonusEffects] Used \"" + id + "\". GunAimInaccuracy is now " + m_Data.GunAimInaccuracy);
				break;
			case BonusID.Weapon_Damage_Up:
				// Adds 25 percentage points: from a zero offset, damage goes from 10 to 12.5.
				UpdateDamagePerShot(25);
				break;
			case BonusID.Weapon_Fire_Rate_Up:
				// Each use takes 17 points off the shot delay and adds 3 to inaccuracy. One use
				// from the start gives 0.25 × 83 / 100 = 0.2075 and 2.5 + 3 = 5.5.
				m_Data._offsetGunTimeBetweenShots -= 17;
				m_Data.GunTimeBetweenShots = _initialGunTimeBetweenShots * (100 + m_Data._offsetGunTimeBetweenShots) / 100f;
				m_Data.GunAimInaccuracy = m_Data.GunAimInaccuracy + 3;
				Debug.Log("[BonusState.DoBonusEffects] Used \"" + id + "\". GunTimeBetweenShots is now " + m_Data.GunTimeBetweenShots);
				Debug.Log("[BonusState.DoBonusEffects] Used \"" + id + "\". GunAimInaccuracy is now " + m_Data.GunAimInaccuracy);
				break;
			case BonusID.Map_Hostages:
				Debug.Log("[BonusState.DoBonusEffects] Used \"" + id + "\".");
				m_Data.MapShowsHostages = true;
				// Besides setting the flag, reveals hostages on the floor currently in play at
				// once.
				GameGlobals.Instance.Building.CurrentFloor.RevealHostages();
				break;
			case BonusID.Map_Traps:
				Debug.Log("[BonusState.DoBonusEffects] Used \"" + id + "\".");
				m_Data.MapShowsTraps = true;
				GameGlobals.Instance.Building.CurrentFloor.RevealTraps();
				break;

			case BonusID.Bonus_Rate_Up:
				// Built from the run use count rather than accumulated: use 1 gives 1.1 × 97 / 100
				// = 1.067, and use 2 gives 1.1 × 94 / 100 = 1.034.
				m_Data.LevelUpCurve = _initialLevelUpCurve * (100 - (useCount * 3)) / 100f;

				Debug.Log("[BonusState.DoBonusEffects] Used \"" + id + "\". LevelUpCurve is now " + m_Data.LevelUpCurve);
				break;
			case BonusID.Multi_Shot:
				// Adds one more bullet per shot at a cost of 40 damage points. From the start this
				// gives 2 bullets at 10 × 60 / 100 = 6 damage each.
				m_Data.GunBulletsPerShot += 1;
				Debug.Log("[BonusState.DoBonusEffects] Used \"" + id + "\". GunBulletsPerShot is now " + m_Data.GunBulletsPerShot);
				UpdateDamagePerShot(-40);
				break;
			case BonusID.Recycling:
				m_Data.GunShotRecycling += 1;
				Debug.Log("[BonusState.DoBonusEffects] Used \"" + id + "\". GunShotRecycling is now " + m_Data.GunShotRecycling);
				break;
			case BonusID.Money_Shot:
				m_Data.GunMoneyShot += 0.1f;
				Debug.Log("[BonusState.DoBonusEffects] Used \"" + id + "\". GunMoneyShot is now " + m_Data.GunMoneyShot);
				break;
			case BonusID.Use_That_Anger:
				m_Data.AngerDamageMultiplier += 1;
				Debug.Log("[BonusState.DoBonusEffects] Used \"" + id + "\". AngerDamageMultiplier is now " + m_Data.AngerDamageMultiplier);
				break;
			case BonusID.Slow_Recovery:
				m_Data._offsetInvincibilityTimer += 50;
				// One use gives 5 × 150 / 100 = 7.5 seconds; two uses give 10.
				m_Data.InvincibilityTimer = _initialInvincibilityTimer * (100 + m_Data._offsetInvincibilityTimer) / 100f;
				Debug.Log("[BonusState.DoBonusEffects] Used \"" + id + "\". InvincibilityTimer is now " + m_Data.InvincibilityTimer);
				break;
			case BonusID.Sick_Pay:
				m_Data.SickPayMultiplier += 1;
				Debug.Log("[BonusState.DoBonusEffects] Used \"" + id + "\". SickPayMultiplier is now " + m_Data.SickPayMultiplier);
				break;
			case BonusID.Bouncy_Plasma:
				m_Data.GunBouncyPlasma += 0.25f;
				Debug.Log("[BonusState.DoBonusEffects] Used \"" + id + "\". GunBouncyPlasma is now " + m_Data.GunBouncyPlasma);
				break;
			case BonusID.Key_Enemy:
				m_Data.KeyEnemyEnabled = true;
				Debug.Log("[BonusState.DoBonusEffects] Used \"" + id + "\". KeyEnemyEnabled is now " + m_Data.KeyEnemyEnabled);
				break;
			case BonusID.Slime_Good:
				// From the starting 0.1, one use gives a slime scale of 0.4.
				m_Data.SlimeMoveScale += 0.3f;
				Debug.Log("[BonusState.DoBonusEffects] Used \"" + id + "\". SlimeMoveScale is now " + (m_Data.SlimeMoveScale * 100) + "%");
				m_Data.IceMoveAddon += 0.2f;
				Debug.Log("[BonusState.DoBonusEffects] Used \"" + id + "\". IceMoveAddon is now " + m_Data.IceMoveAddon);
				break;
			case BonusID.Smash_Everything:
				m_Data.SmashEverythingEnabled = true;
				Debug.Log("[BonusState.DoBonusEffects] Used \"" + id + "\". SmashEverythingEnabled is now " + m_Data.SmashEverythingEnabled);
				break;
			case BonusID.Time_Out:
				m_Data.AngryGhostXPMultiplier += 0.5f;
				Debug.Log("[BonusState.DoBonusEffects] Used \"" + id + "\". AngryGhostXPMultiplier is now " + m_Data.AngryGhostXPMultiplier);
				break;
			case BonusID.Speed_Demon:
				m_Data.SpeedDemonEnabled = true;
				// Also switches on the job timer HUD right away.
				JobTimeHUD.Instance.TurnOn();
				Debug.Log("[BonusState.DoBonusEffects] Used \"" + id + "\". SpeedDemonEnabled is now " + m_Data.SpeedDemonEnabled);
				break;
			case BonusID.Fast_Money:
				m_Data.SpeedDemonMultiplier += 0.5f;
				JobTimeHUD.Instance.SetMaxBonus();
				Debug.Log("[BonusState.DoBonusEffects] Used \"" + id + "\". SpeedDemonMultiplier is now " + m_Data.SpeedDemonMultiplier);
				break;
			case BonusID.Sweet_Revenge:
				m_Data.RevengeAmount += 0.2f;
				Debug.Log("[BonusState.DoBonusEffects] Used \"" + id + "\". RevengeAmount is now " + m_Data.RevengeAmount);
				break;
			case BonusID.Got_Your_Back:
				m_Data.GunShootBackwards = true;
				Debug.Log("[BonusState.DoBonusEffects] Used \"" + id + "\". GunShootBackwards is now " + m_Data.GunShootBackwards);
				// Trades 30 damage points and one bullet per shot for backward shooting. With no
				// other damage bonuses, damage goes from 10 to 7.
				UpdateDamagePerShot(-30);
				m_Data.GunBulletsPerShot -= 1;
				Debug.Log("[BonusState.DoBonusEffects] Used \"" + id + "\". GunBulletsPerShot is now " + m_Data.GunBulletsPerShot);
				break;
			case BonusID.Pickup_Magnet:
				m_Data.PickupMagnet = true;
				Debug.Log("[BonusState.DoBonusEffects] Used \"" + id + "\". PickupMagnet is now " + m_Data.PickupMagnet);
				break;
			case BonusID.Cold_Plasma:
				m_Data.GunColdPlasmaTime += 5f;
				Debug.Log("[BonusState.DoBonusEffects] Used \"" + id + "\". GunColdPlasmaTime is now " + m_Data.GunColdPlasmaTime);
				// Each use adds 5 seconds of cold plasma and removes 10 damage points.
				UpdateDamagePerShot(-10);
				break;
			case BonusID.Lead_Pants:
				m_Data.ExplosionAvoidChance += 0.25f;
				Debug.Log("[BonusState.DoBonusEffects] Used \"" + id + "\". ExplosionAvoidChance is now " + m_Data.ExplosionAvoidChance);
				break;
			case BonusID.Cool_Sucker:
				m_Data.VacuumNoHeatGeneration = true;
				Debug.Log("[BonusState.DoBonusEffects] Used \"" + id + "\". VacuumNoHeatGeneration is now " + m_Data.VacuumNoHeatGeneration);
				break;
			case BonusID.Verbal_Warning:
				m_Data.VerbalWarning = true;
				Debug.Log("[BonusState.DoBonusEffects] Used \"" + id + "\". VerbalWarning is now " + m_Data.VerbalWarning);
				break;
			case BonusID.Promotion_Health:
				m_Data.PromotionHealth++;
				Debug.Log("[BonusState.DoBonusEffects] Used \"" + id + "\". PromotionHealth is now " + m_Data.PromotionHealth);
				break;
			case BonusID.Pension:
				m_Data.Pension++;
				Debug.Log("[BonusState.DoBonusEffects] Used \"" + id + "\". Pension is now " + m_Data.Pension);
				break;
			case BonusID.Sluggish_Plasma:
				// The speed is assigned, not added, so repeats keep 0.25, but each repeat still
				// adds 1 to ScoreMultiplier.
				m_Data.GunShotSpeedMultiplier = 0.25f;
				Debug.Log("[BonusState.DoBonusEffects] Used \"" + id + "\". GunShotSpeedMultiplier is now " + m_Data.GunShotSpeedMultiplier);
				m_Data.ScoreMultiplier += 1f;
				break;
			case BonusID.Longer_Timers:
				m_Data.LongerTimersMultiplier += 0.1f;
				Debug.Log("[BonusState.DoBonusEffects] Used \"" + id + "\". LongerTimersMultiplier is now " + m_Data.LongerTimersMultiplier);
				break;
			case BonusID.Poison_Plasma:
				// Poison time is fixed at 5, while the poison amount grows by 5 per use. Each use
				// costs 20 damage points.
				m_Data.GunPoisonTime = 5f;
				m_Data.GunPoisonAmount += 5f;
				UpdateDamagePerShot(-20);
				Debug.Log("[BonusState.DoBonusEffects] Used \"" + id + "\". GunPoisonTime is now " + m_Data.GunPoisonTime + " GunPoisonAmount is now " + m_Data.GunPoisonAmount);
				break;
			case BonusID.Slow_Enemy_Shots:
				// From the starting 1, one use gives 0.5.
				m_Data.EnemyShotSpeedMultiplier -= 0.5f;
				Debug.Log("[BonusState.DoBonusEffects] Used \"" + id + "\". EnemyShotSpeedMultiplier is now " + m_Data.EnemyShotSpeedMultiplier);
				break;
			case BonusID.Enemy_Explosion_Damage:
				m_Data.EnemyExplosionDamageMultiplier += 1.5f;
				Debug.Log("[BonusState.DoBonusEffects] Used \"" + id + "\". EnemyExplosionDamageMultiplier is now " + m_Data.EnemyExplosionDamageMultiplier);
				break;
			case BonusID.Overheat_Damage:
				m_Data.OverheatDamageMultiplier = 3f;
				Debug.Log("[BonusState.DoBonusEffects] Used \"" + id + "\". OverheatDamageMultiplier is now " + m_Data.OverheatDamageMultiplier);
				break;
			case BonusID.Lucky:
				m_Data.PlayerLuckModifier += 10f;
				Debug.Log("[BonusState.DoBonusEffects] Used \"" + id + "\". PlayerLuckModifier is now " + m_Data.PlayerLuckModifier);
				break;
			case BonusID.Penetration:
				m_Data.GunPenetrationAmount += 0.25f;
				Debug.Log("[BonusState.DoBonusEffects] Used \"" + id + "\". GunPenetrationAmount is now " + m_Data.GunPenetrationAmount);
				break;
			case BonusID.Wide_Load:
				m_Data.GunWideShotAngle += 20f;
				Debug.Log("[BonusState.DoBonusEffects] Used \"" + id + "\". GunWideShotAngle is now " + m_Data.GunWideShotAngle);
				break;
			case BonusID.Always_XP:
				m_Data.AlwaysXPMultiplier += 0.125f;
				Debug.Log("[BonusState.DoBonusEffects] Used \"" + id + "\". AlwaysXPMultiplier is now " + m_Data.AlwaysXPMultiplier);
				break;
			case BonusID.Clear_Smoke:
				m_Data.SmokeTimeMultiplier = 0.25f;
				Debug.Log("[BonusState.DoBonusEffects] Used \"" + id + "\". SmokeTimeMultiplier is now " + m_Data.SmokeTimeMultiplier);
				break;
			case BonusID.Super_Vacuum:
				m_Data.VacuumPowerMultiplier = 2f;
				Debug.Log("[BonusState.DoBonusEffects] Used \"" + id + "\". VacuumPowerMultiplier is now " + m_Data.VacuumPowerMultiplier);
				break;
			case BonusID.Slime_Vents:
				m_Data.VacuumSlimeHeatMultiplier -= 0.5f;
				Debug.Log("[BonusState.DoBonusEffects] Used \"" + id + "\". VacuumSlimeHeatMultiplier is now " + m_Data.VacuumSlimeHeatMultiplier);
				break;
			case BonusID.Cash_Converter:
				m_Data.CashConverterMultiplier += 0.3f;
				Debug.Log("[BonusState.DoBonusEffects] Used \"" + id + "\". CashConverterMultiplier is now " + m_Data.CashConverterMultiplier);
				break;
			case BonusID.Combo_Bonus:
				m_Data.ComboBonus = true;
				Debug.Log("[BonusState.DoBonusEffects] Used \"" + id + "\". ComboBonus is now " + m_Data.ComboBonus);
				break;
			case BonusID.ScatterGun:
				// Adds 10 to inaccuracy and 1 to ScoreMultiplier on every use.
				m_Data.GunAimInaccuracy = Mathf.Max(0f, m_Data.GunAimInaccuracy + 10);
				Debug.Log("[BonusState.DoBonusEffects] Used \"" + id + "\". GunAimInaccuracy is now " + m_Data.GunAimInaccuracy);
				m_Data.ScoreMultiplier += 1f;
				break;
			default:
				// Unhandled IDs leave BonusData unchanged, although Apply has already counted the
				// use.
				Debug.LogWarning("[BonusState.DoBonusEffects] Play bonus \"" + id +"\" not implemented.");
				break;
		}
	}

	/// <summary>
	/// Adds a share of the current score at the player's position, labelled with the translated
	/// INVOICE_CASH text. Integer maths rounds down, e.g. a score of 1234 at 10 percent gives 123.
	/// </summary>
	private void GiveCashBonus(int percent)
	{
		//give a cash bonus
		//NOTE: because this is the bonus code, this is hardcoded for multiple bonuses - so, bonus value and Translation ID tags aren't here
		int cash = GameGlobals.Instance.CurrentScore * percent / 100;
		GameGlobals.Instance.AddScoreWithFloat(PlayerControls.Instance.transform.position, cash, I2.Loc.LocalizationManager.GetTranslation("INVOICE_CASH"), Color.green);
	}

	/// <summary>
	/// All damage bonuses and penalties add into one shared offset, so they combine additively:
	/// Weapon_Damage_Up (+25) then Multi_Shot (-40) gives -15 and 10 × 85 / 100 = 8.5.
	/// </summary>
	private void UpdateDamagePerShot(int Amount)
	{
		m_Data._offsetGunDamagePerShot += Amount;
		// The damage offset never goes below -90, so damage per shot never drops below 10 × 10 /
		// 100 = 1, and penalty upgrades lower damage below the starting value of 10.
		if (m_Data._offsetGunDamagePerShot < -90)
		{
			m_Data._offsetGunDamagePerShot = -90;
		}
		m_Data.GunDamagePerShot = _initialGunDamagePerShot * (100 + m_Data._offsetGunDamagePerShot) / 100f;
		Debug.Log("GunDamagePerShot is now " + m_Data.GunDamagePerShot);
	}
}

/// <summary>
/// Holds every run stat that bonuses change as one value type, so assigning or returning it copies
/// every field. BonusState keeps the live copy in m_Data and rebuilds it on a full reset.
/// </summary>
[System.Serializable]
public struct BonusData
{
	//NOTE: the _offset variables ARE NOT TO BE USED for game purposes, only for UI

	public int LevelUpBase;
	public float LevelUpCurve;

	public int MaxLives;
	public float PlayerMass;
	public float FireMoveScale, SlimeMoveScale;
	public float IceMoveAddon;

	public float ScoreMultiplier;

	public float AngerDamageMultiplier;
	public float InvincibilityTimer;
	public int SickPayMultiplier;
	public float AngryGhostXPMultiplier;
	public float RevengeAmount;
	public float ExplosionAvoidChance;
	public int PromotionHealth; //NOTE: represents WORLD STATE, not actual stat modifier
	public float OverheatDamageMultiplier;
	public float PlayerLuckModifier;
	public float AlwaysXPMultiplier;

	public float CashConverterMultiplier;
	public bool ComboBonus;

	public float GunEnergyDepleteSpeed;
	public float GunTimeBetweenShots;
	public float GunAimInaccuracy;
	public float GunDamagePerShot;
	/// <summary>
	/// Starts at 1. Multi_Shot adds one and Got_Your_Back removes one.
	/// </summary>
	public int GunBulletsPerShot;
	public float GunShotRecycling;
	public float GunMoneyShot;
	public float GunBouncyPlasma; //float representing bonus for bounces
	public bool GunShootBackwards;
	public float GunColdPlasmaTime;
	public float GunShotSpeedMultiplier;
	public float GunPoisonTime;
	public float GunPoisonAmount;
	public float GunPenetrationAmount;
	public float GunWideShotAngle;

	public float VacuumEnergyDepleteSpeed;
	public float MaxEnergy;
	public float RechargeDelay;
	public float RechargeSpeed;
	public float VacuumDamage;
	public float VacuumLength, VacuumWidth;
	public float VacuumKillEnergyReward;
	public bool VacuumNoHeatGeneration;
	public float VacuumPowerMultiplier;
	public float VacuumSlimeHeatMultiplier;

	/// <summary>
	/// A full reset leaves this at its default value, since no assignment in Reset sets it.
	/// </summary>
	public IceStatusEffect FireShotIceStats;
	public float SmartBombDamage;
	public bool MapShowsHostages;
	public bool MapShowsTraps;
	public bool MapShowsItems;
	public bool KeyEnemyEnabled;
	public bool SmashEverythingEnabled;
	public bool SpeedDemonEnabled;
	public float SpeedDemonMultiplier;
	public bool PickupMagnet;
	public int Pension;
	public float LongerTimersMultiplier;
	public float EnemyShotSpeedMultiplier, EnemyExplosionDamageMultiplier;

	public float SmokeTimeMultiplier;
	public bool VerbalWarning;

	//offset variables
	//for checking the true value of the value - does not need to change things automatically
	public int _offsetGunHeatGen;
	public int _offsetVacuumHeatGen;
	public int _offsetGunDamagePerShot, _offsetGunTimeBetweenShots;
	public int _offsetInvincibilityTimer;
	public int _offsetVacuumKillEnergyReward;
}
