// Stand-in for Steamworks.NET (SteamManager script): not the real plug-in; just what the game code calls.
using Steamworks;
using UnityEngine;

// The game only asks whether Steam started. There is no client here, so Init refuses, Initialized is
// false and callers take their non-Steam paths.
public class SteamManager : MonoBehaviour
{
    public static bool Initialized
    {
        get { return SteamAPI.Init(); }
    }
}
