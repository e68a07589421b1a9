using UnityEngine;
using Steamworks;

/// <summary>
/// Keeps stats and achievements in sync with Steam. It requests the current stats once, then
/// uploads pending changes when a full update is flagged and the stats have arrived.
/// </summary>
public class SteamStatsAndAchievements : MonoBehaviour
{
    public static SteamStatsAndAchievements Instance;

    [Header("Debug")]
    [SerializeField]
    private CGameID m_GameID;

    [SerializeField]
    private bool m_requestedStats;

    [SerializeField]
    private bool m_statsValid;

    [SerializeField]
    private bool m_storeStats;


    protected Callback<UserStatsReceived_t> m_UserStatsReceived;

    protected Callback<GlobalStatsReceived_t> m_GlobalStatsReceived;
    protected Callback<UserStatsStored_t> m_UserStatsStored;
    protected Callback<UserAchievementStored_t> m_UserAchievementStored;

    [SerializeField]
    private bool m_fullUpdate;

    [SerializeField]
    private float[] m_statValues;

    [Header("Cheats")]
    [SerializeField]
    private bool m_resetStatsAndAchievements;

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            DestroyImmediate(gameObject);
            return;
        }

        Instance = this;

        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        if (!SteamManager.Initialized)
        {
            return;
        }

        // Cache the GameID for use in the Callbacks
        m_GameID = new CGameID(SteamUtils.GetAppID());

        m_UserStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
        m_UserStatsStored = Callback<UserStatsStored_t>.Create(OnUserStatsStored);
        m_UserAchievementStored = Callback<UserAchievementStored_t>.Create(OnAchievementStored);


        // These need to be reset to get the stats upon an Assembly reload in the Editor.
        m_requestedStats = false;
        m_statsValid = false;

        // There is one slot, matching the loops below that run up to 1 over SteamStats. The array
        // and both loop bounds must grow together.
        m_statValues = new float[1];

        m_fullUpdate = true;
    }

    void Update()
    {
        if (!SteamManager.Initialized)
        {
            return;
        }

        if (m_fullUpdate)
        {
            if (!m_requestedStats)
            {
                // Retried every frame until RequestCurrentStats returns true. The data itself
                // arrives later in OnUserStatsReceived.
                bool success = SteamUserStats.RequestCurrentStats();
                m_requestedStats = success;
            }

            // Nothing is uploaded until Steam has sent stats. m_fullUpdate stays set until then,
            // so a pending store waits rather than being lost.
            if (m_statsValid && StatManager.Instance && AchievementManager.Instance)
            {
                if (m_storeStats)
                {
                    // Update stats values
                    for (int i = 0; i < 1; i++)
                    {
                        // The Steam stat API name is the enum member's name.
                        SteamUserStats.SetStat(((SteamStats)i).ToString(), m_statValues[i]);
                        Debug.Log("Setting Steam stat " + ((SteamStats)i).ToString() + " value " + m_statValues[i]);
                    }

                    // SetStat and SetAchievement only change the local copy. StoreStats is what
                    // uploads them.
                    SteamUserStats.StoreStats();
                    m_storeStats = false;
                }

                m_fullUpdate = false;
            }
        }

        // The reset is triggered from the inspector flag, and only when cheats are on.
        if (AWUtils.Cheats && m_resetStatsAndAchievements)
        {
            Reset();
            m_resetStatsAndAchievements = false;
        }

    }

    public void UnlockAchievement(AchievementNames achievement)
    {
        if (!SteamManager.Initialized)
        {
            return;
        }

        // Only flags the upload. The actual store happens in Update once stats are valid.
        SteamUserStats.SetAchievement(achievement.ToString());
        m_storeStats = true;
        FullUpdate();
    }
    
    // Clear all Stats and Achievements
    private void Reset()
    {
        if (!SteamManager.Initialized)
        {
            return;
        }

        // Passing true clears achievements as well as stats.
        SteamUserStats.ResetAllStats(true);
        SteamUserStats.StoreStats();
        FullUpdate();
    }

    private void FullUpdate()
    {
        if (!SteamManager.Initialized)
        {
            return;
        }

        m_fullUpdate = true;
    }

    //-----------------------------------------------------------------------------
    // Purpose: We have stats data from Steam. It is authoritative, so update
    //			our data with those results now.
    //-----------------------------------------------------------------------------
    private void OnUserStatsReceived(UserStatsReceived_t pCallback)
    {
        if (!SteamManager.Initialized)
        {
            return;
        }


        // we may get callbacks for other games' stats arriving, ignore them
        if ((ulong)m_GameID == pCallback.m_nGameID)
        {
            if (EResult.k_EResultOK == pCallback.m_eResult)
            {
                Debug.Log("STEAM: Received stats and achievements from Steam\n");

                m_statsValid = true;

                // load stats
                for (int i = 0; i < 1; i++)
                {
                    // Steam's values overwrite m_statValues on every successful receive.
                    SteamUserStats.GetStat(((SteamStats)i).ToString(), out m_statValues[i]);
                    Debug.Log("Reading Steam stat " + ((SteamStats)i).ToString() + " value " + m_statValues[i]);
                }
            }
            else
            {
                Debug.LogError("STEAM: RequestStats - failed, " + pCallback.m_eResult);
            }
        }
    }


    //-----------------------------------------------------------------------------
    // Purpose: Our stats data was stored!
    //-----------------------------------------------------------------------------
    private void OnUserStatsStored(UserStatsStored_t pCallback)
    {
        // we may get callbacks for other games' stats arriving, ignore them
        if ((ulong)m_GameID == pCallback.m_nGameID)
        {
            if (EResult.k_EResultOK == pCallback.m_eResult)
            {
                // Stored successfully, nothing to do
            }
            else if (EResult.k_EResultInvalidParam == pCallback.m_eResult)
            {
                // One or more stats we set broke a constraint. They've been reverted,
                // and we should re-iterate the values now to keep in sync.

                // Fake up a callback here so that we re-load the values.
                UserStatsReceived_t callback = new UserStatsReceived_t();
                callback.m_eResult = EResult.k_EResultOK;
                callback.m_nGameID = (ulong)m_GameID;
                OnUserStatsReceived(callback);
            }
            else
            {
                Debug.Log("STEAM: StoreStats - failed, " + pCallback.m_eResult);
            }
        }
    }

    //-----------------------------------------------------------------------------
    // Purpose: An achievement was stored
    //-----------------------------------------------------------------------------
    private void OnAchievementStored(UserAchievementStored_t pCallback)
    {
        Debug.Log("OnAchievementStored " + pCallback.m_rgchAchievementName);
        // We may get callbacks for other games' stats arriving, ignore them
        if ((ulong)m_GameID == pCallback.m_nGameID)
        {
            // A max progress of 0 means a full unlock rather than a progress update.
            if (0 == pCallback.m_nMaxProgress)
            {
                Debug.Log("STEAM: Achievement '" + pCallback.m_rgchAchievementName + "' unlocked!");
            }
            else
            {
                Debug.Log("STEAM: Achievement '" + pCallback.m_rgchAchievementName + "' progress callback, (" + pCallback.m_nCurProgress + "," + pCallback.m_nMaxProgress + ")");
            }
        }
    }
}
