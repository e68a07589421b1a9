// Stand-in for Steamworks.NET (Steamworks): not the real plug-in; just what the game code calls.
namespace Steamworks
{
    // There is no Steam client or licence here: Init refuses, and every call answers as the library
    // does without a client (false, 0, empty). Nothing can make Init succeed.
    public static class SteamAPI
    {
        public static bool Init()
        {
            return false;
        }
    }

    /// <summary>
    /// Unlike Steamworks.NET, which throws InvalidOperationException from these calls until the API
    /// is initialized, this stub returns false from each one and gives GetStat an output of 0.
    /// </summary>
    public static class SteamUserStats
    {
        public static bool RequestCurrentStats()
        {
            return false;
        }

        public static bool GetStat(string pchName, out float pData)
        {
            pData = 0f;
            return false;
        }

        public static bool SetStat(string pchName, float fData)
        {
            return false;
        }

        public static bool SetAchievement(string pchName)
        {
            return false;
        }

        public static bool ResetAllStats(bool bAchievementsToo)
        {
            return false;
        }

        public static bool StoreStats()
        {
            return false;
        }
    }

    public static class SteamFriends
    {
        public static string GetPersonaName()
        {
            return string.Empty;
        }

        public static bool SetRichPresence(string pchKey, string pchValue)
        {
            return false;
        }

        public static void ClearRichPresence()
        {
        }
    }

    public static class SteamUtils
    {
        /// <summary>
        /// When a client is running, the library returns the running app's id; this stub always
        /// returns Invalid, whose m_AppId is 0.
        /// </summary>
        public static AppId_t GetAppID()
        {
            return AppId_t.Invalid;
        }
    }

    // Callbacks come from the client; with no client none is ever dispatched.
    public sealed class Callback<T>
    {
        public delegate void DispatchDelegate(T param);

        readonly DispatchDelegate m_func;

        Callback(DispatchDelegate func)
        {
            m_func = func;
        }

        public static Callback<T> Create(DispatchDelegate func)
        {
            return new Callback<T>(func);
        }
    }

    public struct AppId_t
    {
        public static readonly AppId_t Invalid = new AppId_t(0);

        public uint m_AppId;

        public AppId_t(uint value)
        {
            m_AppId = value;
        }
    }

    public struct CGameID
    {
        public ulong m_GameID;

        public CGameID(AppId_t nAppID)
        {
            m_GameID = nAppID.m_AppId;
        }

        public static explicit operator ulong(CGameID that)
        {
            return that.m_GameID;
        }
    }

    public enum EResult
    {
        k_EResultOK = 1,
        k_EResultInvalidParam = 8
    }

    public struct UserStatsReceived_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public struct UserStatsStored_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public struct UserAchievementStored_t
    {
        public ulong m_nGameID;
        public string m_rgchAchievementName;
        public uint m_nCurProgress;
        public uint m_nMaxProgress;
    }

    public struct GlobalStatsReceived_t
    {
    }

    public struct GameOverlayActivated_t
    {
        public byte m_bActive;
    }
}
