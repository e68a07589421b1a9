// Stand-in for Steamworks.NET (SteamManager script): not the real plug-in; just what the game code calls.
using Steamworks;
using UnityEngine;

// The helper script that starts the Steam API once and runs its callbacks each frame. It creates itself
// on first use. There is no client here, so Init refuses, Initialized stays false and callers take their
// non-Steam paths.
public class SteamManager : MonoBehaviour
{
    private static SteamManager s_instance;

    private bool m_bInitialized;

    public static SteamManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new GameObject("SteamManager").AddComponent<SteamManager>();
            }
            return s_instance;
        }
    }

    public static bool Initialized
    {
        get { return Instance.m_bInitialized; }
    }

    private void Awake()
    {
        if (s_instance != null && s_instance != this)
        {
            Destroy(gameObject);
            return;
        }
        s_instance = this;
        DontDestroyOnLoad(gameObject);

        if (SteamAPI.RestartAppIfNecessary(AppId_t.Invalid))
        {
            Application.Quit();
            return;
        }

        m_bInitialized = SteamAPI.Init();
        if (!m_bInitialized)
        {
            Debug.LogWarning("[Steamworks] SteamAPI.Init() failed: no Steam client here, running without Steam.");
        }
    }

    private void Update()
    {
        if (!m_bInitialized)
        {
            return;
        }
        SteamAPI.RunCallbacks();
    }

    private void OnDestroy()
    {
        if (s_instance != this)
        {
            return;
        }
        s_instance = null;
        if (!m_bInitialized)
        {
            return;
        }
        SteamAPI.Shutdown();
    }
}
