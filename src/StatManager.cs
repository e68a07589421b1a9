/*
 * Records play statistics as a list of id/value entries held by one persistent instance. Register
 * methods turn one game event into several counters: usually a lifetime total, a per-job copy
 * ending in _THIS_JOB, a per-environment copy and a best or worst record. Get methods read these
 * back, mostly truncated to int. UpdateStat, SetStat and ReplaceStatIf prefix every key with STAT_
 * and report changes to ChallengeManager and, once loaded, AchievementManager. CreateStatManager
 * builds the manager alongside a ChallengeManager, and Update loads the AchievementManager
 * resource in the background.
 */
using UnityEngine;
using System.Collections.Generic;

public class StatManager : MonoBehaviour {

    public static StatManager Instance;

    public const string STAT_PRE = "STAT_";
    public const string ENEMY_KILLED_PRE = "ENEMY_KILLED_";
    public const string ENEMY_SEEN_PRE = "ENEMY_SEEN_";
    public const string ALL_ENEMIES_KILLED = "ALL_ENEMIES_KILLED";
    public const string MOST_ENEMIES_KILLED = "MOST_ENEMIES_KILLED";
    public const string BY_EXPLOSION_POST = "_BY_EXPLOSION";
    public const string ANGRY_ENEMIES = "ANGRY_GHOSTS";
    public const string OCD_CAPTURE_CHAIN = "OCD_CAPTURE_CHAIN";
    public const string COMBO_CAPTURE_CHAIN = "COMBO_CAPTURE_CHAIN";

    public const string ALL_PEOPLE_RESCUED = "ALL_PEOPLE_RESCUED";
    public const string MOST_PEOPLE_RESCUED = "MOST_PEOPLE_RESCUED";

    public const string HIGHEST_INVOICE = "HIGHEST_INVOICE";

    public const string ITEM_COLLECTED_PRE = "ITEM_COLLECTED_";
    public const string ITEM_USED_PRE = "ITEM_USED_";
    public const string ALL_ITEMS_COLLECTED = "ALL_ITEMS_COLLECTED";
    public const string ALL_ITEMS_USED = "ALL_ITEMS_USED";
    public const string UNIQUE_ITEMS_COLLECTED = "UNIQUE_ITEMS_COLLECTED";
    public const string ITEM_RECLAIMED_PRE = "ITEM_RECLAIMED_";
    public const string ALL_ITEMS_RECLAIMED = "ALL_ITEMS_RECLAIMED";
    public const string ALL_ITEMS_RECLAIMED_VALUE = "ALL_ITEMS_RECLAIMED_VALUE";

    public const string ROOMS_COMPLETED = "ROOMS_COMPLETED";
    public const string FLOORS_COMPLETED = "FLOORS_COMPLETED";
    public const string FLOORS_CLEARED = "FLOORS_CLEARED";

    public const string JOBS_CLEARED = "JOBS_CLEARED";
    public const string JOBS_PASSED = "JOBS_PASSED";
    public const string JOBS_STARTED = "JOBS_STARTED";
    public const string NO_DAMAGE_POST = "_NO_DAMAGE";
    public const string LONGEST_SUCCESSFUL_JOB_TIME = "LONGEST_SUCCESSFUL_JOB_TIME";
    public const string SHORTEST_SUCCESSFUL_JOB_TIME = "SHORTEST_SUCCESSFUL_JOB_TIME";
    public const string TOTAL_PLAY_TIME = "TOTAL_PLAY_TIME"; //in minutes

    public const string UNLOCKED_PRE = "UNLOCKED_";
    public const string UNLOCKED_PARK = "UNLOCKED_PARK";
    public const string UNLOCKED_RESTAURANT = "UNLOCKED_RESTAURANT";
    public const string JOBS_STARTED_POST_PARK = "JOBS_STARTED_POST_PARK";
    public const string JOBS_STARTED_POST_RESTAURANT = "JOBS_STARTED_POST_RESTAURANT";

    public const string JOBS_STARTED_THIS_MONTH = "JOBS_STARTED_THIS_MONTH";

    public const string CHALLENGES_COMPLETED = "CHALLENGES_COMPLETED";

    public const string BERYL_CAPTURES = "BERYL_CAPTURES";

    public const string MONTHS_STARTED = "MONTHS_STARTED";
    public const string MONTHS_ENDED = "MONTHS_ENDED";
    public const string MONTHS_PASSED = "MONTHS_PASSED";
    public const string MONTHS_FAILED = "MONTHS_FAILED";
    public const string FASTEST_MONTH_PASSED = "FASTEST_MONTH_PASSED"; //In days

    public const string ALL_PROMOTIONS = "ALL_PROMOTIONS";
    public const string HIGHEST_PROMOTION = "HIGHEST_PROMOTION";
    public const string CURRENT_PROMOTION = "CURRENT_PROMOTION";

    public const string SECRET_STAT_PRE = "SPECIAL_";

    public const string VERBAL_WARNINGS = "VERBAL_WARNINGS";

    public const string THIS_JOB_POST = "_THIS_JOB";
    public const string ENVIRONMENT_POST = "_ENV_";

    /// <summary>
    /// Private but serialized by Unity. A key should appear once, since every lookup uses List.Find
    /// and takes the first match.
    /// </summary>
    [SerializeField]
    private List<PlayStat> m_stats = new List<PlayStat>();

    /// <summary>
    /// Holds the pending asynchronous load between frames; null means no load is in progress.
    /// </summary>
    private ResourceRequest m_achievementLoader;

    void Awake ()
    {

        // Unity's bool test treats a destroyed manager as absent, so a later manager can take
        // over. A second live manager destroys its own GameObject and returns before it can
        // replace Instance.
        if (Instance)
        {
            if (Instance != this)
            {
                DestroyImmediate(gameObject);
                return;
            }
        }
       
        
        Instance = this;
    }
    public StatManager()
    {

    }
    // Update is called once per frame
    void Update ()
    {
        // Polls each frame while no AchievementManager exists. The first pass starts loading the
        // AchievementManager resource. A later pass instantiates the loaded prefab once the
        // request reports done, then clears the request.
        if (!AchievementManager.Instance)
        {
            if (m_achievementLoader == null)
            {
                Debug.Log("Loading achievement manager");
                m_achievementLoader = Resources.LoadAsync("AchievementManager");
            }
            else if (m_achievementLoader.isDone)
            {
                Debug.Log("Achievement manager has loaded");
                Instantiate((GameObject)m_achievementLoader.asset);
                m_achievementLoader = null;
            }
        }
	}

    /// <summary>
    /// Returns at once if a manager already exists, and in that case no ChallengeManager is created
    /// either. AddComponent runs the new component's Awake immediately, and that is what assigns
    /// Instance. The ChallengeManager is needed because UpdateStat and SetStat call
    /// ChallengeManager.Instance on every write.
    /// </summary>
    public static void CreateStatManager()
    {
        if (Instance)
        {
            return;
        }
        GameObject newStatManager = new GameObject();

        DontDestroyOnLoad(newStatManager);
        newStatManager.AddComponent<StatManager>();
        newStatManager.name = "Stat Manager";

        Debug.Log(" *********** Created a StatManager");

        GameObject newChallengeManager = new GameObject();
        DontDestroyOnLoad(newChallengeManager);
        newChallengeManager.AddComponent<ChallengeManager>();
        newChallengeManager.name = "Challenge Manager";

        Debug.Log(" *********** Created a ChallengeManager");
    }

    #region Get & Set Methods
    /// <summary>
    /// Returns the live list rather than a copy, and SetAllStats keeps the caller's list itself, so
    /// later changes on either side affect the stored stats.
    /// </summary>
    public List<PlayStat> GetAllStats()
    {
        return m_stats;
    }
    public void SetAllStats(List<PlayStat> Stats)
    {
        m_stats = Stats;
    }    
    /// <summary>
    /// Swaps in an empty list without notifying challenges or achievements; every stat then reads
    /// as 0 until written again.
    /// </summary>
    public void ResetAllStats()
    {
        m_stats = new List<PlayStat>();
    }
    public float GetStatById(string statId)
    {
        // The id already carries STAT_, so it is looked up as given.
        return m_stats.Find(x => x.id == statId).value;
    }
    #endregion

    #region Enemy Stats
    /// <summary>
    /// One kill raises five counters: this enemy's lifetime and per-job counts, the all-enemies
    /// lifetime and per-environment totals, and the per-job total. The new per-job total feeds
    /// MOST_ENEMIES_KILLED, so the 7th kill in a job raises a record of 6 to 7. Returns this enemy
    /// type's lifetime count after the increment.
    /// </summary>
    public int RegisterEnemyKilled(string EnemyID, bool KilledByExplosion, JobEnvironment Environment)
    {
        int Value = (int)UpdateStat(ENEMY_KILLED_PRE + EnemyID, 1);
        UpdateStat(ENEMY_KILLED_PRE + EnemyID + THIS_JOB_POST, 1);
        UpdateStat(ALL_ENEMIES_KILLED, 1);
        UpdateStatValueForEnvironment(ALL_ENEMIES_KILLED, Environment, 1);

        // The literal key ends in _THIS_JOB, which is what lets ResetPerJobStats zero it when a
        // job starts.
        int Value2 = (int)UpdateStat("ALL_ENEMIES_KILLED_THIS_JOB", 1);
        ReplaceStatIf(MOST_ENEMIES_KILLED, Value2, true);

        // Explosion kills are counted on top of the normal counts, with their own per-job total
        // and best-job record.
        if (KilledByExplosion)
        {
            UpdateStat("ALL_ENEMIES_KILLED_BY_EXPLOSION", 1);

            int Value3 = (int)UpdateStat("ALL_ENEMIES_KILLED_BY_EXPLOSION_THIS_JOB", 1);
            ReplaceStatIf("MOST_ENEMIES_KILLED_BY_EXPLOSION", Value3, true);
        }
        return Value;
    }
    public void RegisterEnemySeen(string EnemyID)
    {
        UpdateStat(ENEMY_SEEN_PRE + EnemyID, 1);
    }
    public int GetEnemyKilled(string EnemyID, bool JustThisJob = false)
    {
        if (JustThisJob)
        {
            return (int)GetStat(ENEMY_KILLED_PRE + EnemyID + THIS_JOB_POST);
        }
        else
        {
            return (int)GetStat(ENEMY_KILLED_PRE + EnemyID);
        }
        
    }
    public int GetTotalEnemiesKilled(bool JustThisJob = false)
    {
        if (JustThisJob)
        {
            return (int)GetStat("ALL_ENEMIES_KILLED_THIS_JOB");
        }
        else
        {
            return (int)GetStat(ALL_ENEMIES_KILLED);
        }
    }
    public int GetTotalEnemiesKilled(JobEnvironment Environment)
    {
        return (int)GetStatValueForEnvironment(ALL_ENEMIES_KILLED, Environment);
    }
    public int GetMostEnemiesKilledOnAJob()
    {
        return (int)GetStat(MOST_ENEMIES_KILLED);
    }
    /// <summary>
    /// Any positive count means seen. Asking about an enemy never seen creates its entry at 0
    /// through GetStat.
    /// </summary>
    public bool GetEnemySeen(string EnemyID)
    {
        return GetStat(ENEMY_SEEN_PRE + EnemyID) > 0;        
    }
    public int RegisterAngryEnemy()
    {
        return (int)UpdateStat(ANGRY_ENEMIES, 1);
    }
    public int GetAngryEnemies()
    {
        return (int)GetStat(ANGRY_ENEMIES);
    }
    /// <summary>
    /// Keeps only the longest chain. An equal or shorter chain leaves the record alone, and if no
    /// entry exists yet the first report becomes the record.
    /// </summary>
    public void RegisterOCDKill(int ChainValue)
    {
        ReplaceStatIf(OCD_CAPTURE_CHAIN, ChainValue, true);
    }
    public int GetOCDKillStreak()
    {
        return (int)GetStat(OCD_CAPTURE_CHAIN);
    }
    /// <summary>
    /// The chain is stored as a float but read back through an int cast, so 3.7 reads as 3.
    /// </summary>
    public void RegisterComboKill(float ChainValue)
    {
        ReplaceStatIf(COMBO_CAPTURE_CHAIN, ChainValue, true);
    }
    public int GetComboKillStreak()
    {
        return (int)GetStat(COMBO_CAPTURE_CHAIN);
    }
    #endregion

    #region People Stats
    /// <summary>
    /// Follows the same scheme as enemy kills: lifetime, per-job and per-environment totals, with
    /// the per-job total feeding MOST_PEOPLE_RESCUED. Returns the lifetime total after this rescue.
    /// </summary>
    public int RegisterPersonRescued(JobEnvironment environment)
    {
        int Value = (int)UpdateStat(ALL_PEOPLE_RESCUED, 1);

        int Value2 = (int)UpdateStat("ALL_PEOPLE_RESCUED_THIS_JOB", 1);
        ReplaceStatIf(MOST_PEOPLE_RESCUED, Value2, true);

        UpdateStatValueForEnvironment(ALL_PEOPLE_RESCUED, environment, 1);

        return Value;
    }
    public int GetTotalPeopleRescued(bool JustThisJob = false)
    {
        if (JustThisJob)
        {
            return (int)GetStat("ALL_PEOPLE_RESCUED_THIS_JOB");
        }
        else
        {
            return (int)GetStat(ALL_PEOPLE_RESCUED);
        }
    }
    public int GetMostPeopleRescuedOnAJob()
    {
        return (int)GetStat(MOST_PEOPLE_RESCUED);
    }
    public int GetTotalPeopleRescuedInAnEnvironment(JobEnvironment environment)
    {
        return (int)GetStatValueForEnvironment(ALL_PEOPLE_RESCUED, environment);
    }
    #endregion

    #region Item Stats
    /// <summary>
    /// Items are keyed by PickupManager.GetLocaleKey, so two pickup ids that share a key count as
    /// one item. Value is this item's lifetime count after the increment, so Value == 1 marks the
    /// first collection of that key and is the only case that raises UNIQUE_ITEMS_COLLECTED.
    /// </summary>
    public int RegisterItemCollected(PickupID ItemID)
    {
        int Value = (int)UpdateStat(ITEM_COLLECTED_PRE + PickupManager.GetLocaleKey(ItemID));
        UpdateStat(ITEM_COLLECTED_PRE + PickupManager.GetLocaleKey(ItemID) + THIS_JOB_POST);

        UpdateStat(ALL_ITEMS_COLLECTED);
        UpdateStat("ALL_ITEMS_COLLECTED_THIS_JOB");

        if (Value == 1)
        {
            UpdateStat(UNIQUE_ITEMS_COLLECTED);
        }
        return Value;
    }
    public int GetItemCollected(PickupID ItemID, bool JustThisJob = false)
    {
        if (JustThisJob)
        {
            return (int)GetStat(ITEM_COLLECTED_PRE + PickupManager.GetLocaleKey(ItemID) + THIS_JOB_POST);
        }
        else
        {
            return (int)GetStat(ITEM_COLLECTED_PRE + PickupManager.GetLocaleKey(ItemID));
        }
    }
    public int GetTotalItemsCollected(bool JustThisJob = false)
    {
        if (JustThisJob)
        {
            return (int)GetStat("ALL_ITEMS_COLLECTED_THIS_JOB");
        }
        else
        {
            return (int)GetStat(ALL_ITEMS_COLLECTED);
        }
    }
    public int GetUniqueItemsCollected()
    {
        return (int)GetStat(UNIQUE_ITEMS_COLLECTED);
    }

    public int RegisterItemUsed(PickupID ItemID)
    {
        int Value = (int)UpdateStat(ITEM_USED_PRE + PickupManager.GetLocaleKey(ItemID));
        UpdateStat(ITEM_USED_PRE + PickupManager.GetLocaleKey(ItemID) + THIS_JOB_POST);
        UpdateStat(ALL_ITEMS_USED);
        UpdateStat("ALL_ITEMS_USED_THIS_JOB");
        return Value;
    }
    public int GetItemUsed(PickupID ItemID, bool JustThisJob = false)
    {
        if (JustThisJob)
        {
            return (int)GetStat(ITEM_USED_PRE + PickupManager.GetLocaleKey(ItemID) + THIS_JOB_POST);
        }
        else
        {
            return (int)GetStat(ITEM_USED_PRE + PickupManager.GetLocaleKey(ItemID));
        }
    }
    public int GetTotalItemsUsed(bool JustThisJob)
    {
        if (JustThisJob)
        {
            return (int)GetStat("ALL_ITEMS_USED_THIS_JOB");
        }
        else
        {
            return (int)GetStat(ALL_ITEMS_USED);
        }
    }

    /// <summary>
    /// One counter counts reclaims while the other sums ReclaimValue: reclaiming items worth 20 and
    /// 35 leaves 2 and 55. No per-job copy is kept.
    /// </summary>
    public int RegisterItemReclaimed(PickupID ItemID, int ReclaimValue)
    {
        int Value = (int)UpdateStat(ITEM_RECLAIMED_PRE + PickupManager.GetLocaleKey(ItemID));
        UpdateStat(ALL_ITEMS_RECLAIMED);
        UpdateStat(ALL_ITEMS_RECLAIMED_VALUE, ReclaimValue);
        return Value;
    }
    public int GetItemReclaimed(PickupID ItemID)
    {
        return (int)GetStat(ITEM_RECLAIMED_PRE + PickupManager.GetLocaleKey(ItemID));
    }
    public int GetTotalItemsReclaimed()
    {
        return (int)GetStat(ALL_ITEMS_RECLAIMED);
    }
    public int GetTotalItemsReclaimedValue()
    {
        return (int)GetStat(ALL_ITEMS_RECLAIMED_VALUE);
    }
    #endregion

    #region Generic Stats
    /// <summary>
    /// Returns true when Value becomes the new highest invoice, or when no entry existed yet. A tie
    /// or a lower value returns false.
    /// </summary>
    public bool RegisterInvoice(int Value)
    {
        return ReplaceStatIf(HIGHEST_INVOICE, Value, true);
    }
    public int GetHighestInvoice()
    {
        return (int)GetStat(HIGHEST_INVOICE);
    }
    #endregion

    #region Building Stats
    /// <summary>
    /// The environment comes from the current game setup, so this method and the two floor methods
    /// below need GameGlobals.Instance to hold the active job's parameters when called.
    /// </summary>
    public void RegisterRoomCompleted()
    {
        UpdateStat(ROOMS_COMPLETED);
        UpdateStatValueForEnvironment(ROOMS_COMPLETED, GameGlobals.Instance.SharedState.GameSetup.jobParams.Environment);
    }
    public int GetRoomsCompleted()
    {
        return (int)GetStat(ROOMS_COMPLETED);
    }
    public int GetRoomsCompletedEnvironment(JobEnvironment environment)
    {
        return (int)GetStatValueForEnvironment(ROOMS_COMPLETED, environment);
    }

    public void RegisterFloorCompleted()
    {
        UpdateStat(FLOORS_COMPLETED);
        UpdateStatValueForEnvironment(FLOORS_COMPLETED, GameGlobals.Instance.SharedState.GameSetup.jobParams.Environment);
    }
    public void RegisterFloorCleared()
    {
        UpdateStat(FLOORS_CLEARED);
        UpdateStatValueForEnvironment(FLOORS_CLEARED, GameGlobals.Instance.SharedState.GameSetup.jobParams.Environment);
    }

    public int GetFloorsCompleted()
    {
        return (int)GetStat(FLOORS_COMPLETED);
    }
    public int GetFloorsCleared()
    {
        return (int)GetStat(FLOORS_CLEARED);
    }
    public int GetFloorsCompletedEnvironment(JobEnvironment environment)
    {
        return (int)GetStatValueForEnvironment(FLOORS_COMPLETED, environment);
    }
    public int GetFloorsClearedEnvironment(JobEnvironment environment)
    {
        return (int)GetStatValueForEnvironment(FLOORS_CLEARED, environment);
    }
    #endregion

    #region Jobs Stats
    /// <summary>
    /// Zeros every _THIS_JOB counter before counting the start, so it must run before the job's own
    /// events are registered. The post-park and post-restaurant counters advance only while those
    /// unlock flags are set, and RegisterMonthStarted clears both flags.
    /// </summary>
    public void RegisterJobStarted(JobEnvironment Environment)
    {
        ResetPerJobStats();
        UpdateStat(JOBS_STARTED);
        UpdateStat(JOBS_STARTED_THIS_MONTH);
        UpdateStatValueForEnvironment(JOBS_STARTED, Environment);


        if (IsEnvironmentUnlocked(JobEnvironment.Park))
        {
            RegisterJobStartedPostPark();
        }
        if (IsEnvironmentUnlocked(JobEnvironment.Restaurant))
        {
            RegisterJobStartedPostRestaurant();
        }
    }
    /// <summary>
    /// TOTAL_PLAY_TIME is kept in minutes, hence the division by 60: a 150 second job adds 2.5.
    /// LONGEST_SUCCESSFUL_JOB_TIME keeps the maximum.
    /// </summary>
    public void RegisterJobPassed(float JobCompleteTime, JobEnvironment Environment)
    {
        UpdateStat(JOBS_PASSED);
        UpdateStatValueForEnvironment(JOBS_PASSED, Environment);
        UpdateStat(TOTAL_PLAY_TIME, JobCompleteTime / 60);
        ReplaceStatIf(LONGEST_SUCCESSFUL_JOB_TIME, JobCompleteTime, true);
        // A stored 0, left by a read before any job was passed, counts as no record, so the
        // first passed job's time replaces it.
        ReplaceStatIf(SHORTEST_SUCCESSFUL_JOB_TIME, JobCompleteTime, false);
    }
    /// <summary>
    /// A failed job still adds its time to play time but touches no pass counts or records.
    /// </summary>
    public void RegisterJobFailed(float JobCompleteTime)
    {
        UpdateStat(TOTAL_PLAY_TIME, JobCompleteTime / 60);
    }
    public void RegisterJobCleared()
    {
        UpdateStat(JOBS_CLEARED);
    }
    /// <summary>
    /// The environment key is built by hand, for example JOBS_PASSED_ENV_PARK_NO_DAMAGE, which is
    /// exactly what GetJobsPassedEnvironmentNoDamage reads. It is a separate entry from
    /// JOBS_PASSED_ENV_PARK, which RegisterJobPassed updates.
    /// </summary>
    public void RegisterJobNoDamage()
    {
        UpdateStat("JOBS_PASSED_NO_DAMAGE");
        UpdateStat("JOBS_PASSED_ENV_" + GameGlobals.Instance.SharedState.GameSetup.jobParams.Environment.ToString().ToUpper() + NO_DAMAGE_POST);
    }
    public int GetJobsStarted()
    {
        return (int)GetStat(JOBS_STARTED);
    }
    public int GetJobsPassed()
    {
        return (int)GetStat(JOBS_PASSED);
    }
    public int GetJobsStartedEnvironment(JobEnvironment Environment)
    {
        return (int)GetStatValueForEnvironment(JOBS_STARTED, Environment);
    }
    public int GetJobsPassedEnvironment(JobEnvironment Environment)
    {
        return (int)GetStatValueForEnvironment(JOBS_PASSED, Environment);
    }
    public int GetJobsPassedNoDamage()
    {
        return (int)GetStat("JOBS_PASSED_NO_DAMAGE");
    }
    public int GetJobsPassedEnvironmentNoDamage(JobEnvironment Environment)
    {
        return (int)GetStat("JOBS_PASSED_ENV_" + Environment.ToString().ToUpper() + NO_DAMAGE_POST);
    }
    public int GetJobsStartedThisMonth()
    {
        return (int)GetStat(JOBS_STARTED_THIS_MONTH);
    }
    /// <summary>
    /// The int cast truncates, so 2.5 stored minutes read as 2.
    /// </summary>
    public int GetTotalPlayTime()
    {
        return (int)GetStat(TOTAL_PLAY_TIME);
    }
    public float GetLongestSuccessfulJob()
    {
        return GetStat(LONGEST_SUCCESSFUL_JOB_TIME);
    }
    public float GetFastestSuccessfulJob()
    {
        return GetStat(SHORTEST_SUCCESSFUL_JOB_TIME);
    }
    public float GetJobsCleared()
    {
        return GetStat(JOBS_CLEARED);
    }
    #endregion

    #region Month Stats
    public void RegisterMonthStarted()
    {
        // Each value below is reset through SetStat, so every reset is also reported to challenges
        // and, when loaded, achievements.
        UpdateStat(MONTHS_STARTED);
        
        //Reset all the unlock stats per-month
        SetStat(UNLOCKED_PARK, 0);
        SetStat(UNLOCKED_RESTAURANT, 0);
        SetStat(JOBS_STARTED_POST_PARK, 0);
        SetStat(JOBS_STARTED_POST_RESTAURANT, 0);
        SetStat(JOBS_STARTED_THIS_MONTH, 0);

    }
    /// <summary>
    /// FASTEST_MONTH_PASSED keeps the fewest days, and a stored 0 counts as unset. A first pass in
    /// 12 days replaces 0; a later 9 then replaces 12, but 15 would not.
    /// </summary>
    public void RegisterMonthPassed(int days)
    {
        UpdateStat(MONTHS_PASSED);
        UpdateStat(MONTHS_ENDED);
        ReplaceStatIf(FASTEST_MONTH_PASSED, days, false);
    }
    public void RegisterMonthFailed()
    {
        UpdateStat(MONTHS_FAILED);
        UpdateStat(MONTHS_ENDED);
    }
    public int GetMonthsStarted()
    {
        return (int)GetStat(MONTHS_STARTED);
    }
    public int GetMonthsPassed()
    {
        return (int)GetStat(MONTHS_PASSED);
    }
    public int GetMonthsFailed()
    {
        return (int)GetStat(MONTHS_FAILED);
    }
    public int GetMonthsEnded()
    {
        return (int)GetStat(MONTHS_ENDED);
    }
    public int GetFastestMonthPassed()
    {
        return (int)GetStat(FASTEST_MONTH_PASSED);
    }
    #endregion

    #region Challenge Stats
    public void RegisterChallengeCompleted()
    {
        UpdateStat(CHALLENGES_COMPLETED);
    }
    public int GetChallengesCompleted()
    {
        return (int)GetStat(CHALLENGES_COMPLETED);
    }
    #endregion

    #region Promotion Stats
    /// <summary>
    /// HIGHEST_PROMOTION only rises while CURRENT_PROMOTION is overwritten, so going from level 4
    /// to 2 leaves 4 and 2. Returns the running promotion count.
    /// </summary>
    public int RegisterPlayerPromoted(int PromotionLevel)
    {
        int Value = (int)UpdateStat(ALL_PROMOTIONS);
        ReplaceStatIf(HIGHEST_PROMOTION, PromotionLevel, true);
        SetStat(CURRENT_PROMOTION, PromotionLevel);
        return Value;
    }
    public int GetTotalPlayerPromotions()
    {
        return (int)GetStat(ALL_PROMOTIONS);
    }
    public int GetHighestPlayerPromotion()
    {
        return (int)GetStat(HIGHEST_PROMOTION);
    }
    public int GetCurrentPlayerPromotion()
    {
        return (int)GetStat(CURRENT_PROMOTION);
    }
    #endregion

    #region Secret Stats
    /// <summary>
    /// StatID is upper-cased, so "combo" and "COMBO" share one counter stored as
    /// STAT_SPECIAL_COMBO.
    /// </summary>
    public int RegisterSpecialStat(string StatID)
    {
        return (int)UpdateStat(SECRET_STAT_PRE + StatID.ToUpper());
    }
    public int GetSpecialStat(string StatID)
    {
        return (int)GetStat(SECRET_STAT_PRE + StatID.ToUpper());
    }
    #endregion

    #region Environment Unlocks
    public void RegisterEnvironmentUnlocked(JobEnvironment environment)
    {
        UpdateStat(UNLOCKED_PRE + environment.ToString().ToUpper());
    }
    /// <summary>
    /// Any count above zero means unlocked, so repeated RegisterEnvironmentUnlocked calls still
    /// read as one unlock.
    /// </summary>
    public bool IsEnvironmentUnlocked(JobEnvironment environment)
    {
        if ((int)GetStat(UNLOCKED_PRE + environment.ToString().ToUpper()) > 0) return true;
        return false;
    }
    /// <summary>
    /// Clears the enum values 0 through 4 by their upper-cased names; any environment outside that
    /// range keeps its flag.
    /// </summary>
    public void ResetEnvironmentsUnlocked()
    {
        for (int i = 0; i < 5; i++)
        {
            SetStat(UNLOCKED_PRE + ((JobEnvironment)i).ToString().ToUpper(), 0);
        }
    }

    public void RegisterJobStartedPostPark()
    {
        UpdateStat(JOBS_STARTED_POST_PARK);
    }
    public int GetJobsStartedPostPark()
    {
        return (int)GetStat(JOBS_STARTED_POST_PARK);
    }

    public void RegisterJobStartedPostRestaurant()
    {
        UpdateStat(JOBS_STARTED_POST_RESTAURANT);
    }
    public int GetJobsStartedPostRestaurant()
    {
        return (int)GetStat(JOBS_STARTED_POST_RESTAURANT);
    }
    #endregion

    #region Verbal Warnings

    public void RegisterVerbalWarning()
    {
        UpdateStat(VERBAL_WARNINGS);
    }
    public int GetVerbalWarnings()
    {
        return (int)GetStat(VERBAL_WARNINGS);
    }
    #endregion

    #region Beryl Captures

    public void RegisterBerylCapture()
    {
        UpdateStat(BERYL_CAPTURES);
    }
    public int GetBerylCaptures()
    {
        return (int)GetStat(BERYL_CAPTURES);
    }
    #endregion

    #region Generic Get / Set
    /// <summary>
    /// Keys append _ENV_ and the upper-cased enum name, so ROOMS_COMPLETED with Park becomes
    /// ROOMS_COMPLETED_ENV_PARK (stored as STAT_ROOMS_COMPLETED_ENV_PARK).
    /// </summary>
    private float GetStatValueForEnvironment(string stat_key, JobEnvironment environment)
    {
        return GetStat(stat_key + ENVIRONMENT_POST + environment.ToString().ToUpper());
    }

    private float UpdateStatValueForEnvironment(string stat_key, JobEnvironment environment, float Amount = 1)
    {
        return UpdateStat(stat_key + ENVIRONMENT_POST + environment.ToString().ToUpper(), Amount);
    }

    /// <summary>
    /// Adds Amount, or creates the entry with Amount as its value, and returns the new total.
    /// Callers pass unprefixed keys because STAT_ is added here. ChallengeManager.Instance is
    /// dereferenced on every call, so it must exist before any stat is written.
    /// </summary>
    private float UpdateStat(string ID, float Amount = 1)
    {
        ID = STAT_PRE + ID;
        PlayStat Stat = m_stats.Find(x => x.id == ID);
        if (Stat.id == ID)
        {
            Stat.value += Amount;
            m_stats[m_stats.IndexOf(Stat)] = Stat;
        }
        else
        {
            Stat = new PlayStat(ID, Amount);
            m_stats.Add(Stat);
        }
        ChallengeManager.Instance.StatUpdated(Stat);
        // Like SetStat, achievements are only notified once the achievement manager has loaded.
        if (AchievementManager.Instance)
        {
            AchievementManager.Instance.StatChange(Stat);
        }
        return Stat.value;
    }
    /// <summary>
    /// Overwrites rather than adds, with the same lookup, creation and notifications as UpdateStat.
    /// </summary>
    private void SetStat(string ID, float NewValue)
    {
        ID = STAT_PRE + ID;
        PlayStat Stat = m_stats.Find(x => x.id == ID);
        if (Stat.id == ID)
        {
            Stat.value = NewValue;
            m_stats[m_stats.IndexOf(Stat)] = Stat;
        }
        else
        {
            Stat = new PlayStat(ID, NewValue);
            m_stats.Add(Stat);
        }
        ChallengeManager.Instance.StatUpdated(Stat);

        if (AchievementManager.Instance)
        {
            AchievementManager.Instance.StatChange(Stat);
        }
    }
    /// <summary>
    /// Higher keeps a maximum and !Higher keeps a minimum in which a stored 0 counts as empty; a
    /// missing entry is created with Value. Returns whether the stored value changed: with Higher
    /// and 5 stored, 7 returns true and 5 returns false. Only a newly created entry notifies
    /// ChallengeManager and AchievementManager; replacing an existing one does not.
    /// </summary>
    private bool ReplaceStatIf(string ID, float Value, bool Higher)
    {
        ID = STAT_PRE + ID;
        PlayStat Stat = m_stats.Find(x => x.id == ID);
        if (Stat.id == ID)
        {
            bool ShouldReplace = false;
            if (Higher && Value > Stat.value)
            {
                ShouldReplace = true;
            }
            if (!Higher && (Value < Stat.value || Stat.value == 0))
            {
                ShouldReplace = true;
            }
            if (ShouldReplace)
            {
                Stat.value = Value;
                m_stats[m_stats.IndexOf(Stat)] = Stat;
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            Stat = new PlayStat(ID, Value);
            m_stats.Add(Stat);
            ChallengeManager.Instance.StatUpdated(Stat);
            if (AchievementManager.Instance)
            {
                AchievementManager.Instance.StatChange(Stat);
            }
            return true;
        }
    }
    /// <summary>
    /// A read of a missing stat is not side-effect free: it appends an entry holding Default, 0
    /// unless given, and notifies nobody.
    /// </summary>
    private float GetStat(string ID, float Default = 0)
    {
        ID = STAT_PRE + ID;
        PlayStat Stat = m_stats.Find(x => x.id == ID);
        if (Stat.id == ID)
        {
            return Stat.value;
        }
        else
        {
            Stat = new PlayStat(ID, Default);
            m_stats.Add(Stat);
            return Default;
        }
    }
    #endregion
    /// <summary>
    /// Zeros, without notifying, every entry whose id contains _THIS_JOB anywhere, including the
    /// per-item and per-enemy copies. Entries are kept rather than removed.
    /// </summary>
    private void ResetPerJobStats()
    {
        PlayStat Stat = new PlayStat();
        for (int i = 0; i < m_stats.Count; i++)
        {

            Stat = m_stats[i];
            if (Stat.id.Contains(THIS_JOB_POST))
            {
                Stat.value = 0;
                m_stats[i] = Stat;
            }
        }
    }
}
