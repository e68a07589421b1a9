/*
 * Spawns, tracks and clears the enemies of the current room. Every spawned enemy is parented under
 * this object's transform, so GetComponentsInChildren<Enemy> acts as the live enemy list for area
 * effects, auto-aim, key-enemy picks and shouts. SpawnEnemies resets the counters and calls
 * SpawnWave, which starts spawn points up to the wave's concurrency cap. Each kill reported
 * through OnEnemyKilled updates that bookkeeping, starts the next spawn point and then the next
 * wave, and in the end opens the doors and marks the room cleared. Per-type placement counters at
 * room, floor and building level back the spawn-limit checks. Timed speed and scale boosts count
 * down in Update, and live-stream shouts appear as speech bubbles over a nearby enemy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake. Any later copy destroys itself, so the first instance is the one that survives
	/// scene loads.
	/// </summary>
	public static EnemyManager Instance;

	[Space(5f)]
	[Header("Enemy Data")]
	[ArrayElementTitle("type")]
	[SerializeField]
	private EnemyTypeData[] typeData;

	[Space(5f)]
	[Header("Universal values")]
	[Tooltip("How long an enemy stays slowed for")]
	public float m_slowedTime = 5f;

	[Range(0f, 1f)]
	public float m_slowedFactor = 0.5f;

	[Tooltip("How long does an enemy stay annoyed at another player for?")]
	public float m_aggroTime = 5f;

	[Space(5f)]
	[Header("Prefabs")]
	public GameObject _spawnSwirlPrefab;

	public GameObject _dazedTransitionPrefab;

	public GameObject _angryChargePrefab;

	public GameObject _angryActivatedPrefab;

	public GameObject _healthBarPrefab;

	public GameObject _bossHealthBarPrefab;

	public GameObject _floorTarget;

	public GameObject _floorChevron;

	[Space(5f)]
	[Header("Spawn Shockwave")]
	public float _spawnShockwaveRadius;

	public float _spawnShockwaveIntensity;

	public float _spawnShockwaveSpeed;

	[Space(5f)]
	[Header("Death Shockwave")]
	public float _deathShockwaveRadius;

	public float _deathShockwaveIntensity;

	public float _deathShockwaveSpeed;

	private Room _currentRoom;

	/// <summary>
	/// Incremented by every SpawnEnemy call and zeroed in SpawnEnemies. SpawnEnemies uses it only
	/// to decide whether to close the doors.
	/// </summary>
	private int _totalEnemies;

	[SerializeField]
	private bool _spawnEnemyNowTrapRoom;

	[SerializeField]
	private bool _spawnEnemyNowNoSpawnWarn;

	[SerializeField]
	private bool _spawnOneOfEverything;

	[Space(5f)]
	[SerializeField]
	private int _bonusEnemies;

	private int _keyEnemyChain;

	private int _currentWave;

	/// <summary>
	/// Index into the current wave's spawn list of the next spawn point to start. It also counts
	/// the points started so far, so it never passes _TotalSpawnPoints.
	/// </summary>
	private int _NextSpawnPoint;

	private int _ActiveSpawnPoints;

	/// <summary>
	/// A wave ends once this reaches _TotalSpawnPoints. A point is cleared when its kill count
	/// reaches its swarm count.
	/// </summary>
	private int _ClearedSpawnPoints;

	private int _TotalSpawnPoints;

	public float SpawnTimer { get; private set; }

	/// <summary>
	/// Reset only at the start of a wave. A spawn point started later from OnEnemyKilled therefore
	/// gets the sum of all earlier delays in the wave plus its own.
	/// </summary>
	private float m_spawnDelayTimer;

	[SerializeField]
	private int m_maxConcurrentEnemies;

	[Space(5f)]
	[Header("Debug")]
	[Tooltip("If this is not -1 then it will force that enemy index to spawn")]
	public EnemyType _debugForceEnemyType = EnemyType.NONE;

	[Space(5f)]
	[SerializeField]
	private EnemyType _spawnEnemyNow = EnemyType.NONE;

	private JobEnvironment _currentEnvironment;

	private Transform _healthBarHolder;

	[SerializeField]
	private Enemy m_keyEnemy;

	[SerializeField]
	private int[] m_placedInRoom;

	[SerializeField]
	private int[] m_placedInFloor;

	[SerializeField]
	private int[] m_placedInBuilding;

	/// <summary>
	/// Distinct types gathered by RegisterEnemyForPreLoading, in the order first seen.
	/// </summary>
	private List<EnemyType> preload = new List<EnemyType>();

	/// <summary>
	/// True while a shout window is open and waiting for a new stream message. _shoutTime counts
	/// time toward the next window, and _lastShoutId is the highest message id already shown or
	/// skipped.
	/// </summary>
	private bool _shoutAvailable;

	private float _shoutTime;

	private uint _lastShoutId;

	public Transform HealthBarHolder
	{
		get
		{
			if (_healthBarHolder != null)
			{
				return _healthBarHolder;
			}
			// Found by object name on first access and cached afterwards.
			_healthBarHolder = GameObject.Find("EnemyHealth").transform;
			return _healthBarHolder;
		}
	}

	/// <summary>
	/// A value of 1 means no boost. ResetBoosts restores it, and so does Update when the boost
	/// timer runs out.
	/// </summary>
	public float EnemySpeedBoostMultiplier { get; private set; }

	private float m_speedBoostTimer;

	private BonusEffectItemHUD m_speedBoostEffectHUD;

	public float EnemyScaleMultiplier { get; private set; }

	private float m_scaleTimer;

	private BonusEffectItemHUD m_scaleEffectHUD;

	public GameObject AggroOverride { get; set; }

	public int ActiveEnemyCount
	{
		get
		{
			// Counts only active Enemy components under this object, because
			// GetComponentsInChildren skips inactive ones by default.
			return GetComponentsInChildren<Enemy>().Length;
		}
	}

	private void Awake()
	{
		// Unity's bool conversion treats a destroyed instance as false, so a stale static
		// reference does not block a new manager.
		if (Instance && Instance != this)
		{
			Object.DestroyImmediate(base.gameObject);
			return;
		}
		Instance = this;
		Object.DontDestroyOnLoad(base.gameObject);
	}

	private void Start()
	{
		ResetBoosts();
		StartCoroutine(LoadPrefabsInBackground());
	}

	private void Update()
	{
		bool isPlaying = false;
		// Outside play, spawn and boost timers stop. UpdateShout still runs with false so that the
		// shout text box gets switched off.
		if (GameGlobals.Instance != null && GameGlobals.Instance.IsPlaying())
		{
			isPlaying = true;
		}
		if (isPlaying)
		{
			SpawnTimer += Time.deltaTime;
			if (m_keyEnemy == null)
			{
				PickNextKeyEnemy();
			}
			// Example: SetEnemySpeedBoost(3, 1.5) keeps the multiplier at 1.5 for three seconds of
			// play time, then switches the HUD item off and sets the multiplier back to 1.
			if (m_speedBoostTimer > 0f)
			{
				m_speedBoostTimer -= Time.deltaTime;
				if (m_speedBoostTimer <= 0f)
				{
					m_speedBoostEffectHUD.TurnOff();
					EnemySpeedBoostMultiplier = 1f;
				}
			}
			if (m_scaleTimer > 0f)
			{
				m_scaleTimer -= Time.deltaTime;
				if (m_scaleTimer <= 0f)
				{
					m_scaleEffectHUD.TurnOff();
					EnemyScaleMultiplier = 1f;
				}
			}
		}
		UpdateShout(isPlaying);
		// Inspector-driven spawns. _spawnEnemyNow is set back to NONE right after use, so each
		// setting spawns exactly one enemy.
		if (AWUtils.Cheats)
		{
			if (_spawnEnemyNow != EnemyType.NONE)
			{
				SpawnExtraEnemy(new EnemyType[1] { _spawnEnemyNow }, new Vector2[1] { GameGlobals.Instance.CurrentRoom.GetSafeRoomPosition() }, 0f, _spawnEnemyNowNoSpawnWarn, _spawnEnemyNowTrapRoom);
				_spawnEnemyNow = EnemyType.NONE;
			}
			if (_spawnOneOfEverything)
			{
				_spawnOneOfEverything = false;
				// Casts each value from 0 to 59 to EnemyType, skips two of them, and spawns each
				// of the rest at a safe position in the current room.
				for (int i = 0; i < 60; i++)
				{
					if (i != 49 && i != 58)
					{
						SpawnExtraEnemy(new EnemyType[1] { (EnemyType)i }, new Vector2[1] { GameGlobals.Instance.CurrentRoom.GetSafeRoomPosition() }, 0f, _spawnEnemyNowNoSpawnWarn, _spawnEnemyNowTrapRoom);
					}
				}
			}
		}
	}

	public string GetEnemyCurrentName(EnemyType Type)
	{
		return GetEnemyCurrentName(GetEnemyTypeData(Type));
	}

	public string GetEnemyCurrentName(EnemyTypeData TypeData)
	{
		// A saved nickname takes precedence over the localized name. An empty string means no
		// nickname was found.
		string enemyNickname = GetEnemyNickname(TypeData.type);
		if (enemyNickname != string.Empty)
		{
			return enemyNickname;
		}
		return I2.Loc.LocalizationManager.GetTranslation(TypeData.GetTextID());
	}

	public string GetEnemyNickname(EnemyType EnemyID)
	{
		if (SaveManager.Save.Nicknames.m_names.Count < 1)
		{
			return string.Empty;
		}
		// Linear search in which the first entry with a matching id wins.
		for (int i = 0; i < SaveManager.Save.Nicknames.m_names.Count; i++)
		{
			if (SaveManager.Save.Nicknames.m_names[i].id == EnemyID)
			{
				return SaveManager.Save.Nicknames.m_names[i].nickname;
			}
		}
		return string.Empty;
	}

	public void SetEnemyNickname(EnemyType EnemyID, string Nickname)
	{
		// Find returns null when no entry exists, and then a new entry is appended. An existing
		// entry is edited in place and written back to its own slot. In both cases a save is
		// requested.
		EnemyNickname enemyNickname = SaveManager.Save.Nicknames.m_names.Find((EnemyNickname entry) => entry.id == EnemyID);
		if (enemyNickname != null && enemyNickname.id == EnemyID)
		{
			enemyNickname.nickname = Nickname;
			SaveManager.Save.Nicknames.m_names[SaveManager.Save.Nicknames.m_names.IndexOf(enemyNickname)] = enemyNickname;
		}
		else
		{
			enemyNickname = new EnemyNickname(EnemyID, Nickname);
			SaveManager.Save.Nicknames.m_names.Add(enemyNickname);
		}
		SaveManager.RequestSave();
	}

	public void SetCurrentEnvironment(JobEnvironment environment)
	{
		_currentEnvironment = environment;
		Debug.Log("EnemyManager current environment set to " + _currentEnvironment);
	}

	public int TotalEnemies()
	{
		return 60;
	}

	/// <summary>
	/// Returns 0 when the type is not found, which cannot be told apart from a match at index 0.
	/// </summary>
	public int GetTypeDataIndexForEnemyType(EnemyType type)
	{
		for (int i = 0; i < typeData.Length; i++)
		{
			if (typeData[i].type == type)
			{
				return i;
			}
		}
		return 0;
	}

	public EnemyTypeData GetEnemyTypeData(EnemyType type)
	{
		// Logs an out-of-range type but still searches. If nothing matches, it logs again and
		// returns null.
		if (type >= EnemyType.END)
		{
			Debug.LogError("Trying to look up invalid enemy type");
		}
		for (int i = 0; i < typeData.Length; i++)
		{
			if (typeData[i].type == type)
			{
				return typeData[i];
			}
		}
		Debug.LogError("Trying to look up invalid enemy type " + type);
		return null;
	}

	public EnemyTypeData GetEnemyTypeData(int typeIndex)
	{
		return typeData[typeIndex];
	}

	/// <summary>
	/// Clears non-boss enemies, projectiles and chunks before anything else. Wave 0 starts only for
	/// an uncleared room that has waves for today, and the doors close only if something was
	/// actually spawned.
	/// </summary>
	public void SpawnEnemies(Room room)
	{
		_currentRoom = room;
		DeleteAllEnemies();
		EnemyProjectileManager.Instance.DeleteAllProjectiles();
		GhostChunkManager.Instance.DeleteAllChunks();
		if (!room.IsCleared && room.TodaysEnemySpawns.Count > 0)
		{
			_totalEnemies = 0;
			_currentWave = 0;
			_bonusEnemies = 0;
			SpawnWave();
			if (_totalEnemies + _bonusEnemies > 0)
			{
				room.CloseDoors();
			}
		}
	}

	/// <summary>
	/// Enemy i gets a spawn delay of i * timeOffset, so timeOffset 0.5 with three enemies gives 0,
	/// 0.5 and 1.0. With no spawn point, each enemy counts as a bonus enemy, always gives a reward
	/// and uses the room's base maximum difficulty cast to int. If the two arrays differ in length,
	/// this only logs a warning.
	/// </summary>
	public void SpawnExtraEnemy(EnemyType[] enemyType, Vector2[] position, float timeOffset, bool noSpawnWarn = false, bool forceTrapRoom = false)
	{
		Room currentRoom = GameGlobals.Instance.CurrentRoom;
		if (enemyType.Length != position.Length)
		{
			Debug.LogWarning("SpawnExtraEnemy - enemy list & position list do not match lengths, you're about to get index array asserts " + enemyType.Length + ", " + position.Length);
		}
		float spawnDelay = 0f;
		for (int i = 0; i < enemyType.Length; i++)
		{
			EnemyTypeData enemyTypeData = GetEnemyTypeData(enemyType[i]);
			Vector2 basePosition = position[i];
			Enemy enemy = SpawnEnemy(enemyTypeData, basePosition, null, (int)currentRoom.EnemyDifficulty.Base.Max, true, spawnDelay);
			if (noSpawnWarn)
			{
				enemy.SpawnRightNow();
			}
			spawnDelay += timeOffset;
		}
		// The trap-room state and door closing are forced only outside boss fights.
		if (forceTrapRoom && !currentRoom.IsBossFight)
		{
			currentRoom.IsTrapRoom = true;
			currentRoom.CloseDoors();
		}
	}

	public void AddBonusEnemyCount()
	{
		Debug.Log("Something is adding to the bonus enemies - hope this is a boss fight!");
		_bonusEnemies++;
	}

	public void DoSmartBomb(float damage)
	{
		// Works on the enemies present at call time. Enemies spawned later are unaffected.
		foreach (Enemy enemy in GetComponentsInChildren<Enemy>())
		{
			enemy.OnSmartBomb(damage);
		}
	}

	public void DoPercentageDamage(float Damage, float LowerCap, bool CanInstaKill)
	{
		foreach (Enemy enemy in GetComponentsInChildren<Enemy>())
		{
			enemy.DoPercentageDamage(Damage, LowerCap, CanInstaKill);
		}
	}

	public void KnockbackFromPoint(Vector2 OriginPoint, float Radius, float KnockbackDistance, float Damage, bool DamageIsPercentage, bool InstaKill)
	{
		foreach (Enemy enemy in GetComponentsInChildren<Enemy>())
		{
			enemy.KnockbackFromPoint(OriginPoint, Radius, KnockbackDistance, Damage, DamageIsPercentage, InstaKill);
		}
	}

	public void SlowAllEnemies(float Timer)
	{
		foreach (Enemy enemy in GetComponentsInChildren<Enemy>())
		{
			enemy.SetSlowed(true, Timer, true);
		}
	}

	public void SetEnemySpeedBoost(float Time, float Amount)
	{
		// A later call replaces both the amount and the timer; boosts do not stack.
		EnemySpeedBoostMultiplier = Amount;
		m_speedBoostTimer = Time;
		if (m_speedBoostEffectHUD == null)
		{
			// The HUD item is fetched once and cached until ResetBoosts clears it.
			m_speedBoostEffectHUD = BonusEffectPanelHUD.Instance.GetBonusEffectHUD(BonusEffectItemType.Sofa);
		}
		m_speedBoostEffectHUD.TurnOn(Time);
	}

	public void SetScale(float EndScale, float Duration)
	{
		m_scaleTimer = Duration;
		if (m_scaleEffectHUD == null)
		{
			m_scaleEffectHUD = BonusEffectPanelHUD.Instance.GetBonusEffectHUD(BonusEffectItemType.MagnifyingGlass);
		}
		m_scaleEffectHUD.TurnOn(Duration);
		EnemyScaleMultiplier = EndScale;
	}

	public void ForceCurrentTargetCheck()
	{
		Debug.Log(" AggroOverride: " + AggroOverride);
		Enemy[] enemies = GetComponentsInChildren<Enemy>();
		for (int i = 0; i < enemies.Length; i++)
		{
			enemies[i].UpdateCurrentTarget();
		}
	}

	public Enemy GetClosestEnemyTo(Vector2 position, bool mustBeInActiveState)
	{
		Enemy result = null;
		// Acts as an effectively infinite start distance. The method returns null if no enemy
		// qualifies.
		float closestDistance = 100000000f;
		float distance = closestDistance;
		Enemy[] enemies = GetComponentsInChildren<Enemy>();
		for (int i = 0; i < enemies.Length; i++)
		{
			// When mustBeInActiveState is set, only idle or knocked-back enemies are considered.
			if (mustBeInActiveState && enemies[i].State != Enemy.EnemyState.ES_idle && enemies[i].State != Enemy.EnemyState.ES_knockback)
			{
				continue;
			}
			distance = Vector2.Distance(enemies[i].midPosition.position, position);
			if (distance < closestDistance)
			{
				closestDistance = distance;
				result = enemies[i];
			}
		}
		return result;
	}

	public void OnLeaveRoom()
	{
	}

	public void DeleteAllEnemies(bool forceBoss = false)
	{
		Enemy[] enemies = GetComponentsInChildren<Enemy>();
		for (int i = 0; i < enemies.Length; i++)
		{
			// Bosses survive unless forceBoss is set. ExplodeOnDazed objects under this manager
			// are always destroyed, and smoke is cleared if its manager exists.
			if (!enemies[i]._isABoss || forceBoss)
			{
				enemies[i].Delete();
			}
		}
		ExplodeOnDazed[] dazedExploders = GetComponentsInChildren<ExplodeOnDazed>();
		for (int i = 0; i < dazedExploders.Length; i++)
		{
			Object.Destroy(dazedExploders[i].gameObject);
		}
		if (BlockingSmoke.Instance)
		{
			BlockingSmoke.Instance.ClearSmokeys();
		}
	}

	public void OnEnemyKilled(Enemy enemy)
	{
		// Example: a wave has three spawn points and a concurrency cap of 2. SpawnWave starts
		// points 0 and 1. When point 0's kills reach its swarm count, the cleared count becomes 1
		// and point 2 starts. Once all three are cleared, the wave advances.
		EnemySpawn spawnPoint = enemy.SpawnPoint;
		if (spawnPoint != null)
		{
			spawnPoint.KillCount++;
			if (spawnPoint.KillCount >= spawnPoint.SwarmCount)
			{
				_ClearedSpawnPoints++;
				if (_NextSpawnPoint < _TotalSpawnPoints)
				{
					SpawnNextEnemy();
				}
			}
			// RewardCount stays on the spawn point. On a later start of the same point,
			// SpawnNextEnemy uses it to withhold the reward from that many swarm members.
			if (enemy.GiveReward)
			{
				spawnPoint.RewardCount++;
			}
		}
		else
		{
			// An enemy without a spawn point is a bonus enemy.
			_bonusEnemies--;
		}
		// Nothing more happens until every spawn point in the wave is cleared.
		if (_ClearedSpawnPoints < _TotalSpawnPoints)
		{
			return;
		}
		_currentWave++;
		_currentRoom = GameGlobals.Instance.CurrentRoom;
		// In a boss fight the wave index still advances, but this method neither opens the doors
		// nor starts another wave.
		if (_currentRoom.IsBossFight)
		{
			return;
		}
		int waveCount = 0;
		if (_currentRoom.TodaysEnemySpawns != null)
		{
			waveCount = _currentRoom.TodaysEnemySpawns.Count;
		}
		if (_currentWave >= _currentRoom.TodaysEnemySpawns.Count)
		{
			// All waves are done, but the room waits while any bonus enemy is still alive.
			if (_bonusEnemies > 0)
			{
				return;
			}
			if (!HostageManager.Instance.OnHostageRescued(_currentRoom))
			{
				if (GameGlobals.Instance.Building.JobParams.Difficulty.Type == 0)
				{
					// At difficulty type 0 the banner shows only while more than one room of the
					// floor remains uncleared. Example: with 5 rooms, 3 cleared shows it (3 < 4)
					// and 4 cleared does not.
					if (GameGlobals.Instance.Building.CurrentFloor.RoomsCleared < GameGlobals.Instance.Building.CurrentFloor.RoomsTotal - 1)
					{
						RoomClearedHUD.Instance.SwitchOn(RoomClearedHUD.ClearType.CT_exterminate);
					}
				}
				else
				{
					RoomClearedHUD.Instance.SwitchOn(RoomClearedHUD.ClearType.CT_exterminate);
				}
			}
			PickupManager.Instance.RoomCleared();
			_currentRoom.OpenDoors();
			_currentRoom.MarkCleared();
			EnemyProjectileManager.Instance.RoomCleared();
			// Damages every BulletCollision on the floor by 100 in a random direction. Both
			// components are drawn from -1 to 1 and the vector is not normalized.
			if (BonusState.Instance.m_Data.SmashEverythingEnabled)
			{
				foreach (BulletCollision bulletCollision in GameGlobals.Instance.Building.CurrentFloor.transform.GetComponentsInChildren<BulletCollision>())
				{
					Vector2 dir = new Vector2(Random.Range(-1f, 1f), Random.Range(-1f, 1f));
					bulletCollision.Damage(100, bulletCollision.transform.position, dir);
				}
			}
		}
		else
		{
			SpawnWave();
		}
	}

	public void ChangeAllRenderLayers(bool On, EnemyAnimationController.LayerChange LayerChange = EnemyAnimationController.LayerChange.LC_Capture)
	{
		Enemy[] enemies = GetComponentsInChildren<Enemy>();
		for (int i = 0; i < enemies.Length; i++)
		{
			enemies[i].ChangeRenderLayer(On, LayerChange);
		}
	}

	public float ProcessAutoAim(Vector2 StartPos, float AngleIn, Enemy CurrentAssistEnemy, out Enemy AssistEnemy)
	{
		AssistEnemy = null;
		// Turns the incoming angle into a standard math angle (for example, 0 becomes 90, which
		// points along +y). The return statements turn the result back, so the value returned is
		// AngleIn minus the correction angle.
		float baseAngle = 0f - (AngleIn - 90f);
		float angleOut = baseAngle;
		float CompAngle;
		Vector2 CompVector;
		float closestDistance = 9999f;
		int maxState = 6;
		if (PlayerControls.Instance.debugAutoAim > 0)
		{
			DebugAutoAim(StartPos, angleOut);
		}
		Vector2 aimDirection = new Vector2(Mathf.Cos(angleOut * Mathf.PI / 180f), Mathf.Sin(angleOut * Mathf.PI / 180f)).normalized;
		Debug.DrawLine(StartPos, StartPos + aimDirection * 30f, Color.white);
		// The enemy assisted last frame is kept if it is still idle or dazed, assistable and
		// inside its locked-on tolerance. This gives sticky aim before any closer enemy is
		// considered.
		if (CurrentAssistEnemy != null && (CurrentAssistEnemy.State == Enemy.EnemyState.ES_idle || CurrentAssistEnemy.State == Enemy.EnemyState.ES_dazed) && CurrentAssistEnemy.AimAssistable)
		{
			if (CheckPointForAimAssist(CurrentAssistEnemy.AimHerePoint.position, StartPos, aimDirection, true, out CompAngle, out CompVector))
			{
				AWDebug.DrawDebugCross(CurrentAssistEnemy.AimHerePoint.position, Color.green);
				angleOut = baseAngle + CompAngle;
				AssistEnemy = CurrentAssistEnemy;
				Debug.DrawLine(StartPos, StartPos + CompVector * 50f, Color.yellow);
				// Returns at once, skipping both the scan and the ShowHealthBar call at the end.
				return (0f - angleOut) * 1f + 90f;
			}
		}
		else
		{
			// Dropping the stale enemy means no candidate in the scan gets the locked-on
			// tolerance.
			CurrentAssistEnemy = null;
		}
		Enemy[] enemies = GetComponentsInChildren<Enemy>();
		for (int i = 0; i < enemies.Length; i++)
		{
			// maxState starts at 6 and is then lowered to the state of the current pick. Since only
			// the idle and dazed states get through, later candidates are limited to states no
			// higher than the one already chosen.
			if ((enemies[i].State != Enemy.EnemyState.ES_idle && enemies[i].State != Enemy.EnemyState.ES_dazed) || !enemies[i].AimAssistable || (int)enemies[i].State > maxState)
			{
				continue;
			}
			// Candidates are ranked by straight-line distance to their aim point, and only those
			// inside the angle tolerance can win.
			float distance = Mathf.Abs(((Vector2)enemies[i].AimHerePoint.position - StartPos).magnitude);
			if (distance < closestDistance && CheckPointForAimAssist(enemies[i].AimHerePoint.position, StartPos, aimDirection, CurrentAssistEnemy == enemies[i], out CompAngle, out CompVector))
			{
				AWDebug.DrawDebugCross(enemies[i].AimHerePoint.position, Color.green);
				closestDistance = distance;
				angleOut = baseAngle + CompAngle;
				AssistEnemy = enemies[i];
				maxState = (int)enemies[i].State;
				Debug.DrawLine(StartPos, StartPos + CompVector * 50f, Color.yellow);
			}
		}
		if (AssistEnemy != null)
		{
			AssistEnemy.ShowHealthBar();
		}
		return (0f - angleOut) * 1f + 90f;
	}

	public void RegisterEnemyForPreLoading(EnemyType type)
	{
		if (type >= EnemyType.END)
		{
			Debug.LogError("Trying to preload an invalid enemy type " + type);
		}
		// Each registration counts a placement at all three levels, even though the preload list
		// keeps only one entry per type.
		CountEnemyPlaced(type);
		if (!preload.Contains(type))
		{
			preload.Add(type);
		}
	}

	public void PreLoadEnemies()
	{
		// Creates one instance of each registered type at the origin under this manager, registers
		// its intro, and then removes the instances through DeleteAllEnemies.
		for (int i = 0; i < preload.Count; i++)
		{
			Debug.Log(" preloading enemy type: " + preload[i]);
			EnemyTypeData enemyTypeData = GetEnemyTypeData(preload[i]);
			Object.Instantiate(enemyTypeData.Prefab, Vector2.zero, base.transform.rotation, base.transform);
			if (enemyTypeData.IntroPrefab != null)
			{
				EnemyIntro.Instance.AddIntro(preload[i], enemyTypeData.IntroPrefab);
			}
		}
		Debug.Log(" preload finished, deleting");
		DeleteAllEnemies();
		Debug.Log("Total enemy counts in building:");
		for (int j = 0; j < m_placedInBuilding.Length; j++)
		{
			if (m_placedInBuilding[j] > 0)
			{
				Debug.Log("Enemy: " + (EnemyType)j + " x " + m_placedInBuilding[j]);
			}
		}
	}

	public bool LastEnemy()
	{
		// True when at most one spawn point is left uncleared and at most one bonus enemy is
		// alive. Example: 4 spawn points with 3 cleared and no bonus enemies gives true.
		if (_ClearedSpawnPoints >= _TotalSpawnPoints - 1 && _bonusEnemies <= 1)
		{
			return true;
		}
		return false;
	}

	public EnemyType GetRandomKilledEnemy()
	{
		List<EnemyType> killedTypes = new List<EnemyType>();
		for (int i = 0; i < typeData.Length; i++)
		{
			// Picks uniformly from types with a positive kill statistic, excluding Boss. Returns
			// NOT_FOUND when there are none.
			if (StatManager.Instance.GetEnemyKilled(typeData[i].GetTextID()) > 0 && typeData[i].type != EnemyType.Boss)
			{
				killedTypes.Add(typeData[i].type);
			}
		}
		if (killedTypes.Count == 0)
		{
			return EnemyType.NOT_FOUND;
		}
		return killedTypes[Random.Range(0, killedTypes.Count)];
	}

	public void PickNextKeyEnemy()
	{
		if (!BonusState.Instance.m_Data.KeyEnemyEnabled)
		{
			return;
		}
		if (m_keyEnemy == null)
		{
			Enemy[] enemies = GetComponentsInChildren<Enemy>();
			if (enemies.Length > 0)
			{
				// Chosen uniformly at random from the live enemies. If none exist, the key enemy
				// stays null and Update tries again.
				m_keyEnemy = enemies[Random.Range(0, enemies.Length)];
				m_keyEnemy.SetKeyEnemy();
			}
		}
		else
		{
			Debug.Log(" key enemy already exists: " + m_keyEnemy.gameObject.name);
		}
	}

	public void ResetEnemiesForBuilding()
	{
		ResetKeyEnemyChain();
		ResetBoosts();
		// Floor and room counters are not reset here. ResetEnemiesForFloor and ResetEnemiesForRoom
		// handle them.
		m_placedInBuilding = new int[60];
	}

	public void ResetEnemiesForFloor()
	{
		m_placedInFloor = new int[60];
	}

	public void ResetEnemiesForRoom()
	{
		m_placedInRoom = new int[60];
	}

	public bool HaveHitSpawnLimits(EnemyType type)
	{
		// Checked in room, floor, then building order. The first limit reached returns true.
		if (CheckForHittingRoomLimit(type))
		{
			return true;
		}
		if (CheckForHittingFloorLimit(type))
		{
			return true;
		}
		if (CheckForHittingBuildingLimit(type))
		{
			return true;
		}
		return false;
	}

	public void CountEnemyPlaced(EnemyType Type)
	{
		m_placedInBuilding[(int)Type]++;
		m_placedInFloor[(int)Type]++;
		m_placedInRoom[(int)Type]++;
	}

	public void KeyEnemyKilled()
	{
		// The chain grows with each key-enemy kill until ResetKeyEnemyChain runs, and the running
		// length is reported each time.
		_keyEnemyChain++;
		StatManager.Instance.RegisterOCDKill(_keyEnemyChain);
	}

	public void ResetKeyEnemyChain()
	{
		_keyEnemyChain = 0;
	}

	public void SwitchOffAllEnemyLights()
	{
		Light[] lights = GetComponentsInChildren<Light>();
		for (int i = 0; i < lights.Length; i++)
		{
			lights[i].enabled = false;
		}
	}

	private IEnumerator LoadPrefabsInBackground()
	{
		for (int i = 0; i < typeData.Length; i++)
		{
			// Each type's loading is awaited before the next one starts.
			yield return typeData[i].LoadPrefabsAsync();
		}
	}

	private void SpawnWave()
	{
		_ActiveSpawnPoints = 0;
		_NextSpawnPoint = 0;
		_ClearedSpawnPoints = 0;
		m_spawnDelayTimer = 0f;
		_TotalSpawnPoints = _currentRoom.TodaysEnemySpawns[_currentWave].Count;
		m_maxConcurrentEnemies = _currentRoom.TodaysEnemySpawns[_currentWave][0].MaxConcurrentEnemies;
		// Starts spawn points until the concurrency cap or the wave's point count is reached, with
		// 100 iterations as a hard stop. Example: a cap of 2 and 5 points starts 2.
		for (int i = 0; _ActiveSpawnPoints < m_maxConcurrentEnemies && _ActiveSpawnPoints < _TotalSpawnPoints && i < 100; i++)
		{
			SpawnNextEnemy();
		}
		// The key enemy is picked after the first spawns so that it can choose among them.
		// SpawnTimer restarts for the new wave.
		PickNextKeyEnemy();
		SpawnTimer = 0f;
	}

	private void SpawnNextEnemy()
	{
		if (_NextSpawnPoint >= _TotalSpawnPoints)
		{
			Debug.LogError("trying to spawn more stuff than there are spawn points (" + _NextSpawnPoint + " out of " + _TotalSpawnPoints + ")");
			return;
		}
		EnemySpawn enemySpawn = _currentRoom.TodaysEnemySpawns[_currentWave][_NextSpawnPoint];
		EnemyTypeData enemyTypeData = GetEnemyTypeData(enemySpawn.Type);
		// The first member waits for the point's own SpawnDelay and later members wait for the
		// type's swarm delay, all added onto the running wave timer. Example: a timer of 0,
		// SpawnDelay 1, swarm delay 0.2 and SwarmCount 3 give delays of 1.0, 1.2 and 1.4.
		for (int i = 0; i < enemySpawn.SwarmCount; i++)
		{
			bool giveReward = i >= enemySpawn.RewardCount;
			if (i > 0)
			{
				m_spawnDelayTimer += enemyTypeData.swarmSpawnData.spawnDelay;
			}
			else
			{
				m_spawnDelayTimer += enemySpawn.SpawnDelay;
			}
			SpawnEnemy(enemyTypeData, _currentRoom.Origin() + enemySpawn.Position, enemySpawn, enemySpawn.Difficulty + enemySpawn.BonusDifficulty, giveReward, m_spawnDelayTimer);
		}
		// The kill count is reset so that OnEnemyKilled counts this start from zero.
		enemySpawn.KillCount = 0;
		_NextSpawnPoint++;
		_ActiveSpawnPoints++;
	}

	private bool CheckPointForAimAssist(Vector2 Point, Vector2 StartPos, Vector2 BaseVector, bool CurrentEnemy, out float CompAngle, out Vector2 CompVector)
	{
		CompAngle = 0f;
		CompVector = Vector2.zero;
		float distance = Mathf.Abs((Point - StartPos).magnitude);
		// Points beyond the last band's distance are never assisted, which assumes the bands are
		// sorted by rising distance.
		if (distance > PlayerControls.Instance._autoAimData[PlayerControls.Instance._autoAimData.Length - 1].Distance)
		{
			return false;
		}
		CompVector = (Point - StartPos).normalized;
		// Signed angle from the aim direction to the point. The sign comes from the 2D cross
		// product, so it is positive when the point lies counter-clockwise of the aim.
		CompAngle = Vector2.Angle(BaseVector, CompVector) * Mathf.Sign(BaseVector.x * CompVector.y - BaseVector.y * CompVector.x);
		float angleTolerance = 0f;
		// Scans from the last band to the first, and each band whose distance exceeds the point's
		// overwrites the tolerance, so the nearest qualifying band wins. Example: with bands (50,
		// 10°) and (100, 5°), a point at 70 gets 5° and a point at 30 gets 10°.
		for (int i = PlayerControls.Instance._autoAimData.Length - 1; i >= 0; i--)
		{
			if (distance < PlayerControls.Instance._autoAimData[i].Distance)
			{
				angleTolerance = PlayerControls.Instance._autoAimData[i].AngleTolerance;
			}
		}
		if (CurrentEnemy)
		{
			// The enemy already locked on has its tolerance scaled by the locked-on percentage.
			angleTolerance *= PlayerControls.Instance._lockedOnTolerancePercentage;
		}
		if (Mathf.Abs(CompAngle) < angleTolerance)
		{
			return true;
		}
		return false;
	}

	private void DebugAutoAim(Vector2 StartPos, float AngleOut)
	{
		// For each band, draws a polyline arc from +tolerance to -tolerance in debugAutoAim steps
		// at the band's distance, plus radius lines at both ends.
		foreach (AutoAimData band in PlayerControls.Instance._autoAimData)
		{
			float angle = band.AngleTolerance;
			float angleStep = angle * 2f / (float)PlayerControls.Instance.debugAutoAim;
			Vector2 direction = new Vector2(Mathf.Cos((AngleOut + angle) * Mathf.PI / 180f), Mathf.Sin((AngleOut + angle) * Mathf.PI / 180f)).normalized;
			Debug.DrawLine(StartPos, StartPos + direction * band.Distance, Color.white);
			for (int j = 0; j < PlayerControls.Instance.debugAutoAim; j++)
			{
				angle -= angleStep;
				Vector2 nextDirection = new Vector2(Mathf.Cos((AngleOut + angle) * Mathf.PI / 180f), Mathf.Sin((AngleOut + angle) * Mathf.PI / 180f)).normalized;
				Debug.DrawLine(StartPos + direction * band.Distance, StartPos + nextDirection * band.Distance, Color.white);
				direction = nextDirection;
			}
			Debug.DrawLine(StartPos, StartPos + direction * band.Distance, Color.white);
		}
	}

	private Enemy SpawnEnemy(EnemyTypeData enemyTypeData, Vector2 basePosition, EnemySpawn spawnPoint, int difficulty, bool giveReward, float spawnDelay)
	{
		bool isSwarm = false;
		Vector2 offset = Vector2.zero;
		if (enemyTypeData.swarmSpawnData.isASwarm)
		{
			// The swarm radius is optionally scaled by the room. Below 80 the offset is a random
			// point in the circle. Otherwise the nearest nav-mesh point within the radius is used,
			// falling back to a random offset if none is found.
			float swarmRadius = (enemyTypeData.swarmSpawnData.radiusScales ? GameGlobals.Instance.CurrentRoom.SwarmRadiusScale : 1f) * enemyTypeData.swarmSpawnData.swarmRadius;
			bool useNavMesh = true;
			if (swarmRadius < 80f)
			{
				useNavMesh = false;
			}
			if (useNavMesh)
			{
				// The search is centred on basePosition; the offset is then taken relative to
				// basePosition.
				if (NavMeshUtils2D.ClosestPositionOnNavMesh(basePosition, swarmRadius, out var ClosestPoint))
				{
					offset = ClosestPoint - basePosition;
				}
				else
				{
					Debug.LogWarning("!!!!Can’t find suitable swarm position, falling back");
					useNavMesh = false;
				}
			}
			if (!useNavMesh)
			{
				offset = Random.insideUnitCircle * swarmRadius;
			}
			isSwarm = true;
		}
		// Parenting under this manager makes the enemy visible to every child search. SetParent
		// keeps the world position.
		GameObject enemyObject = Object.Instantiate(enemyTypeData.Prefab, basePosition + offset, base.transform.rotation);
		enemyObject.transform.SetParent(base.transform);
		Enemy enemy = enemyObject.GetComponent<Enemy>();
		// The floor's difficulty modifier is added to the requested difficulty.
		enemy.Initialise(spawnPoint, enemyTypeData, difficulty + GameGlobals.Instance.Building.CurrentFloor.FBICardDifficultyModifier, isSwarm, giveReward, spawnDelay);
		_totalEnemies++;
		// Spawns without a spawn point raise the bonus count that OnEnemyKilled later lowers.
		if (spawnPoint == null)
		{
			_bonusEnemies++;
		}
		return enemy;
	}

	/// <summary>
	/// Shows the text over the nearest idle, on-screen enemy. Returns true only if a bubble was
	/// created, and false for empty text or when no enemy qualifies.
	/// </summary>
	private bool TrySpawnShout(string text)
	{
		bool result = false;
		if (!string.IsNullOrEmpty(text))
		{
			Enemy enemy = null;
			Enemy[] enemies = GetComponentsInChildren<Enemy>();
			if (enemies != null)
			{
				float closestDistance = float.PositiveInfinity;
				for (int i = 0; i < enemies.Length; i++)
				{
					float distance;
					if (enemies[i].State == Enemy.EnemyState.ES_idle && enemies[i].IsOnScreenAndDist(out distance) && distance < closestDistance)
					{
						enemy = enemies[i];
						closestDistance = distance;
					}
				}
			}
			if (enemy != null)
			{
				SpeechBubble speechBubble = SpeechBubbleManager.Instance.SpawnBubble(enemy.transform, new Vector2(15f, 70f), text, Color.white);
				if (speechBubble != null)
				{
					result = true;
				}
			}
		}
		return result;
	}

	private void UpdateShout(bool inPlayState)
	{
		// While streaming during play, a shout window opens each time the chosen shout interval
		// passes. While a window is open, the newest unseen message is shown, marked as used and
		// the window closed.
		bool isStreaming = inPlayState && LiveStreamManager.IsStreaming();
		bool shoutTextBoxEnabled = false;
		if (isStreaming)
		{
			if (_shoutAvailable)
			{
				LiveStreamMsg mostRecentShout = LiveStreamManager.GetMostRecentShout();
				if (mostRecentShout.id > _lastShoutId)
				{
					string shoutText = mostRecentShout.user + ": " + mostRecentShout.text;
					if (TrySpawnShout(shoutText))
					{
						LiveStream.mark_msg_as_used(mostRecentShout);
						_lastShoutId = mostRecentShout.id;
						_shoutAvailable = false;
					}
				}
			}
			float shoutRateValue = LiveStreamManager.GetShoutRateValue(SaveManager.Save.Options.m_shoutRateIndex);
			if (_shoutTime > shoutRateValue)
			{
				bool startShoutWindow = true;
				// For this one service a prompt bubble must appear first. If it cannot be shown,
				// _shoutTime is not reset, so the window is retried on the next frame.
				if (LiveStreamManager.GetState().service == LiveStreamService.Twitch)
				{
					string prompt = I2.Loc.LocalizationManager.GetTranslation("UI_TWITCH_SHOUT_PROMPT");
					if (!string.IsNullOrEmpty(prompt))
					{
						if (!TrySpawnShout(prompt))
						{
							startShoutWindow = false;
						}
					}
				}
				if (startShoutWindow)
				{
					LiveStreamMsg mostRecentShout = LiveStreamManager.GetMostRecentShout();
					// Skips messages that arrived before the window opened, so only newer ones can
					// be shown.
					if (mostRecentShout.id > _lastShoutId)
					{
						_lastShoutId = mostRecentShout.id;
					}
					_shoutAvailable = true;
					_shoutTime = 0f;
				}
			}
			else
			{
				_shoutTime += Time.deltaTime;
			}
		}
		if (inPlayState && _shoutAvailable)
		{
			shoutTextBoxEnabled = true;
		}
		// The text box is enabled only while in play with an open window, and it is switched off
		// in every other case.
		LiveStreamManager.SetShoutTextBoxEnabled(shoutTextBoxEnabled);
	}

	private bool CheckForHittingBuildingLimit(EnemyType Type)
	{
		EnemyTypeData enemyTypeData = GetEnemyTypeData(Type);
		// A limit of 0 means unlimited. Otherwise the limit is reached once the count meets it.
		// Example: with a limit of 2, the check returns true after two placements.
		if (enemyTypeData.maxPerBuilding == 0)
		{
			return false;
		}
		if (m_placedInBuilding[(int)Type] >= enemyTypeData.maxPerBuilding)
		{
			return true;
		}
		return false;
	}

	private bool CheckForHittingFloorLimit(EnemyType Type)
	{
		EnemyTypeData enemyTypeData = GetEnemyTypeData(Type);
		if (enemyTypeData.maxPerFloor == 0)
		{
			return false;
		}
		if (m_placedInFloor[(int)Type] >= enemyTypeData.maxPerFloor)
		{
			return true;
		}
		return false;
	}

	private bool CheckForHittingRoomLimit(EnemyType Type)
	{
		EnemyTypeData enemyTypeData = GetEnemyTypeData(Type);
		if (enemyTypeData.maxPerRoom == 0)
		{
			return false;
		}
		if (m_placedInRoom[(int)Type] >= enemyTypeData.maxPerRoom)
		{
			return true;
		}
		return false;
	}

	private void ResetBoosts()
	{
		EnemySpeedBoostMultiplier = 1f;
		m_speedBoostTimer = 0f;
		// Clearing the HUD references makes the next boost fetch its HUD item again.
		m_speedBoostEffectHUD = null;
		EnemyScaleMultiplier = 1f;
		m_scaleTimer = 0f;
		m_scaleEffectHUD = null;
	}
}
