/*
 * Persistent singleton that sets Steam's rich presence display key to a token for the current job
 * environment or the menu, or clears it. Every call does nothing when Steam is not initialized.
 */
using UnityEngine;
using Steamworks;

public class SteamRichPresence : MonoBehaviour
{
    public static SteamRichPresence Instance;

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


    public void UpdatePresenceOnJob(JobEnvironment environment)
    {
        if (!SteamManager.Initialized)
        {
            return;
        }

        // The token is the environment name in upper case after the prefix; for example, a value
        // named Forest gives #LIVE_FOREST.
        SteamFriends.SetRichPresence("steam_display", "#LIVE_" + environment.ToString().ToUpper());
    }

    public void UpdatePresenceInMenu()
    {
        if (!SteamManager.Initialized)
        {
            return;
        }

        SteamFriends.SetRichPresence("steam_display", "#LIVE_HQ");
    }

    public void ClearPresence()
    {
        if (!SteamManager.Initialized)
        {
            return;
        }
        SteamFriends.ClearRichPresence();

    }
}
