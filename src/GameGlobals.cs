using System.Collections.Generic;
using UnityEngine;
using Manager;

/// <summary>
/// The gameplay scene's controller: builds the job a step a frame, starts play once the loading
/// screen is done, keeps the run's state, score, cash and captures, and turns the finished run
/// into results for the job results scene.
/// </summary>
public class GameGlobals : GameSceneBase
{
    public static GameGlobals Instance;

    public enum GameState
    {
        GS_Playing,
        GS_Paused,
        GS_Tutorial,
        GS_EnemyIntro,
        GS_SelectingBonus,
        GS_BonusSelected,
        GS_InEngineCutscene,
        GS_PlayerDied,
        GS_GameOver,
    }

    [Header("Handles")]
    public PlayerBonusTreeDef PlayerBonusTree;

    [Space(10)]
    [Header("Invoice")]
    public ComedyBillable[] m_comedyBillables;
    [Tooltip("Paid on every invoice for each rank of the Pension bonus")]
    public int m_pensionPerRank = 500;

    [Space(10)]
    [Header("Pickup Effects")]
    public bool DoSpiritLevel;
    public bool DoRandomNavigation;
    public bool DoAutomaticallyAngry;

    private BuildingGenerator m_generator;
    private bool m_buildingFinished;
    private bool m_loadingScreenFinished;
    private bool m_started;
    private bool m_resultRegistered;

    public GameState CurrentState { get; private set; }

    /// <summary>
    /// Null until the generator has made the building object.
    /// </summary>
    public Building Building
    {
        get
        {
            if (m_generator == null)
            {
                return null;
            }
            return m_generator.Building;
        }
    }

    public Room CurrentRoom { get { return Building.CurrentRoom; } }

    public PlayerCaptures Captures { get; private set; }
    public int CurrentScore { get; private set; }
    public int CashInHand { get; set; }

    /// <summary>
    /// Seconds spent playing; the clock stops once the job's result is registered.
    /// </summary>
    public float MissionTime { get; private set; }

    public override void Awake()
    {
        if (Instance && Instance != this)
        {
            DestroyImmediate(gameObject);
            return;
        }
        Instance = this;
        base.Awake();
    }

    private void Start()
    {
        if (GameManager == null)
        {
            LinkStandAlonePatch();
        }
        // The gameplay scene brings its own camera.
        GameManager.EnableMenuCamera(false);

        // Nobody has control while the job is built behind the loading screen.
        CurrentState = GameState.GS_InEngineCutscene;

        Captures = new PlayerCaptures();
        CurrentScore = 0;
        CashInHand = 0;
        MissionTime = 0.0f;

        m_generator = new BuildingGenerator(gameObject, SharedState.GameSetup.jobParams);
    }

    private void Update()
    {
        if (!m_buildingFinished)
        {
            // One step of the building a frame.
            if (m_generator.Tick())
            {
                BuildingFinished();
            }
            return;
        }

        // The level-up screen has closed; play goes on from the next frame, so the press that
        // picked the bonus is not read by the game as well.
        if (CurrentState == GameState.GS_BonusSelected)
        {
            ChangeState(GameState.GS_Playing);
        }

        if (IsPlaying() && !m_resultRegistered)
        {
            MissionTime += Time.deltaTime;
        }
    }

    private void BuildingFinished()
    {
        Debug.Log("---- Building Generation Finished ----");
        m_buildingFinished = true;

        PlayerControls.Instance.Initialise();

        // The loading screen's van drives off (or its portal closes) once it hears the building is
        // done, and then reports back through LoadingScreenFinished.
        if (LoadingScreen.Instance)
        {
            LoadingScreen.Instance.GameGlobalsIsFinished();
        }
        else
        {
            m_loadingScreenFinished = true;
        }

        if (m_loadingScreenFinished)
        {
            StartPlaying();
        }
    }

    /// <summary>
    /// Called by the loading screen once its animation has left the screen.
    /// </summary>
    public void LoadingScreenFinished()
    {
        m_loadingScreenFinished = true;

        if (m_buildingFinished)
        {
            StartPlaying();
        }
    }

    private void StartPlaying()
    {
        if (m_started)
        {
            return;
        }
        m_started = true;

        Debug.Log("---- Job started ----");

        if (LoadingScreen.Instance)
        {
            LoadingScreen.Instance.TurnOff();
        }

        if (AudioManager.Instance)
        {
            AudioManager.Instance.StartPlaying(GetPlaylistForEnvironment(SharedState.GameSetup.jobParams.Environment));
        }

        MousePointer.Instance.Hide(false);
        GameplayHUD.Instance.SwitchOn(0.5f);

        // The bonus is kept from earlier jobs, so its clock shows from the start.
        if (BonusState.Instance.m_Data.SpeedDemonEnabled)
        {
            JobTimeHUD.Instance.TurnOn();
        }

        ChangeState(GameState.GS_Playing);
    }

    private AudioManager.Playlists GetPlaylistForEnvironment(JobEnvironment environment)
    {
        switch (environment)
        {
            case JobEnvironment.Park:       return AudioManager.Playlists.PL_Env_Park;
            case JobEnvironment.Restaurant: return AudioManager.Playlists.PL_Env_Restaurant;
            case JobEnvironment.Industrial: return AudioManager.Playlists.PL_Env_Industrial;
            case JobEnvironment.Ghost:      return AudioManager.Playlists.PL_Env_Ghost;
            default:                        return AudioManager.Playlists.PL_Env_Office;
        }
    }

    #region State
    public void ChangeState(GameState NewState)
    {
        if (NewState == CurrentState)
        {
            return;
        }

        GameState oldState = CurrentState;
        CurrentState = NewState;

        Debug.Log("GameGlobals state " + oldState + " -> " + NewState);

        switch (NewState)
        {
            case GameState.GS_Playing:
                // Tutorials, enemy intros and cutscenes mute the loops and leave them muted.
                if (AudioManager.Instance)
                {
                    AudioManager.Instance.MuteLoops(false);
                    AudioManager.Instance.PauseGameplaySFX(false);
                }
                break;

            case GameState.GS_Paused:
                if (AudioManager.Instance)
                {
                    AudioManager.Instance.MuteLoops(true);
                    AudioManager.Instance.PauseGameplaySFX(true);
                }
                // The menu sets the state back to playing when it closes.
                PauseMenu.Instance.Open(false);
                break;
        }
    }

    public bool IsPlaying()
    {
        return CurrentState == GameState.GS_Playing;
    }

    /// <summary>
    /// True while anything stands between the player and play: the pause menu, a tutorial, an enemy
    /// intro, the level-up screen or a cutscene. Dying and the end of the game are not menus, so
    /// their animations run on.
    /// </summary>
    public bool InAnyMenu()
    {
        switch (CurrentState)
        {
            case GameState.GS_Paused:
            case GameState.GS_Tutorial:
            case GameState.GS_EnemyIntro:
            case GameState.GS_SelectingBonus:
            case GameState.GS_BonusSelected:
            case GameState.GS_InEngineCutscene:
                return true;
        }
        return false;
    }

    public bool IsEngineCutscene()
    {
        return CurrentState == GameState.GS_InEngineCutscene;
    }

    public void PlayEngineCutscene(bool Play)
    {
        ChangeState(Play ? GameState.GS_InEngineCutscene : GameState.GS_Playing);
    }

    public void Pause()
    {
        if (IsPlaying())
        {
            ChangeState(GameState.GS_Paused);
        }
    }
    #endregion

    #region Score and experience
    /// <summary>
    /// Adds to the running score. ScoreHUD calls this as each invoice line lands.
    /// </summary>
    public void AddScore(int Score, Color Colour)
    {
        CurrentScore += Score;
        ScoreHUD.Instance.SetScore(CurrentScore);
    }

    /// <summary>
    /// Floats the amount up from a world position; it reaches the score when it lands on the
    /// invoice.
    /// </summary>
    public void AddScoreWithFloat(Vector2 Position, int Score, string Name, Color Colour)
    {
        ScoreHUD.Instance.AddFloatingScore(Position, Score, Name, Colour);
    }

    public void AddXP(int XP, Color Colour)
    {
        SaveSharedState shared = SaveManager.Save.SharedState;
        shared.CurrentXP += XP;

        PlayerXPHUD.Instance.UpdateXPBar(Colour);

        if (shared.CurrentXP >= shared.NextXPTarget && !PlayerControls.Instance.CanBePromoted)
        {
            PlayerControls.Instance.SetPromotionReady();
        }
    }

    public void IncreasePlayerLevel()
    {
        ChangeState(GameState.GS_SelectingBonus);

        // The screen reads the current and next job titles and stars before the level goes up.
        LevelUpScreenHUD.Instance.DoPromotion();

        SharedState.AdvanceALevel();
        StatManager.Instance.RegisterPlayerPromoted(SaveManager.Save.SharedState.CurrentXPLevel);

        PlayerXPHUD.Instance.UpdateXPBar(Color.white);
    }
    #endregion

    #region End of the run
    public void PlayerDied()
    {
        ChangeState(GameState.GS_PlayerDied);
        WorldBlanker.Instance.PlayerDead();
    }

    /// <summary>
    /// Registers the pass or fail once and stops the job clock; StopGame follows later.
    /// </summary>
    public void RegisterJobResult(GameOverResults.Overall Result)
    {
        if (m_resultRegistered)
        {
            return;
        }
        m_resultRegistered = true;

        Debug.Log("Job result " + Result + " after " + MissionTime + " s");

        switch (Result)
        {
            case GameOverResults.Overall.COMPLETE:
                StatManager.Instance.RegisterJobPassed(MissionTime, SharedState.GameSetup.jobParams.Environment);
                if (PlayerControls.Instance.NoDamage)
                {
                    StatManager.Instance.RegisterJobNoDamage();
                }
                break;

            default:
                StatManager.Instance.RegisterJobFailed(MissionTime);
                break;
        }
    }

    /// <summary>
    /// Makes the invoice for the run, hands it to the shared state, saves and goes to the results.
    /// Only the first call counts.
    /// </summary>
    public void StopGame(GameOverResults.Overall Result)
    {
        if (CurrentState == GameState.GS_GameOver)
        {
            return;
        }
        ChangeState(GameState.GS_GameOver);

        JobParams job = SharedState.GameSetup.jobParams;
        bool complete = Result == GameOverResults.Overall.COMPLETE;

        int completeBonus = complete ? job.Difficulty.CompleteReward : 0;
        int rushBonus = complete ? GetRushBonus() : 0;
        int pension = BonusState.Instance.m_Data.Pension * m_pensionPerRank;

        List<CaptureRecord> captures = Captures.CreateLog();
        List<ComedyBillable> billables = new List<ComedyBillable>();
        if (m_comedyBillables != null)
        {
            billables.AddRange(m_comedyBillables);
        }
        List<RecoveredItem> recoveredItems = RecoverItems();

        int rescues = 0;
        int rescueValue = 0;
        CountRescues(out rescues, out rescueValue);

        // The score is the invoice's total, line by line as the results screen adds it up.
        int score = completeBonus + rushBonus + pension + rescueValue + CashInHand;
        foreach (CaptureRecord record in captures)
        {
            score += record.Money;
        }
        foreach (RecoveredItem item in recoveredItems)
        {
            score += item.Cost;
        }
        foreach (ComedyBillable billable in billables)
        {
            score += billable.Cost;
        }

        GameOverResults results = new GameOverResults(Result, score, captures, billables, recoveredItems, rescues, rescueValue,
            rushBonus, completeBonus, pension, MissionTime, CashInHand);

        SharedState.SubmitResults(results);
        StatManager.Instance.RegisterInvoice(score);

        SaveManager.RequestSave(true);

        GameManager.ChangeScene(Scenes.JobResults);
    }

    /// <summary>
    /// Full bonus up to the job's TimeMin, none from TimeMax on, in between in proportion; only
    /// paid with the Speed Demon bonus.
    /// </summary>
    public int GetRushBonus()
    {
        if (!BonusState.Instance.m_Data.SpeedDemonEnabled)
        {
            return 0;
        }

        RushBonusDef rush = SharedState.GameSetup.jobParams.Difficulty.RushBonus;

        float share = 1.0f;
        if (MissionTime >= rush.TimeMax)
        {
            share = 0.0f;
        }
        else if (MissionTime > rush.TimeMin)
        {
            share = (rush.TimeMax - MissionTime) / (rush.TimeMax - rush.TimeMin);
        }

        return Mathf.RoundToInt(rush.Bonus * BonusState.Instance.m_Data.SpeedDemonMultiplier * share);
    }

    /// <summary>
    /// Carried items with a reclaim value are handed back for cash; the rest are kept in the save
    /// for the next job.
    /// </summary>
    private List<RecoveredItem> RecoverItems()
    {
        List<RecoveredItem> recovered = new List<RecoveredItem>();
        SaveManager.Save.Inventory = new SaveInventory();

        for (int i = 0; i < PlayerInventory.SLOT_COUNT; i++)
        {
            Pickup pickup = PlayerControls.Instance.Inventory.GetSlot(i);
            if (pickup == null)
            {
                continue;
            }

            int value = PickupManager.Instance.GetPickupReclaimValue(pickup.ID);
            if (value > 0)
            {
                RecoveredItem item = new RecoveredItem();
                item.LocaleKey = PickupManager.GetLocaleKey(pickup.ID);
                item.Cost = value;
                recovered.Add(item);

                StatManager.Instance.RegisterItemReclaimed(pickup.ID, value);
            }
            else
            {
                SaveManager.Save.Inventory.m_inventory.Add(pickup.ID);
            }
        }

        return recovered;
    }

    /// <summary>
    /// A room given a hostage whose hostage is no longer wanted had it rescued; each pays its
    /// room's reward.
    /// </summary>
    private void CountRescues(out int rescues, out int rescueValue)
    {
        rescues = 0;
        rescueValue = 0;

        foreach (GameObject floorObject in Building.FloorObjects)
        {
            Floor floor = floorObject.GetComponent<Floor>();

            for (int x = 0; x < Floor.LEVEL_SIZE_X; x++)
            {
                for (int y = 0; y < Floor.LEVEL_SIZE_Y; y++)
                {
                    Room room = floor.GetRoom(x, y);
                    if (room != null && room.SelectedHostageSpawn != null && !room.WantHostage)
                    {
                        rescues++;
                        rescueValue += room.HostageReward;
                    }
                }
            }
        }
    }
    #endregion
}
