/*
 * Once Steam is initialized, listens for the Steam overlay opening or closing and records its
 * visibility in a static flag. It also pauses the game when the overlay opens during play while
 * the player is in control.
 */
using UnityEngine;
using Steamworks;

public class SteamCallbacks : MonoBehaviour
{
    protected Callback<GameOverlayActivated_t> m_GameOverlayActivated;

    public static bool OverlayVisible { get; private set; }

    void Start()
    {
        if (SteamManager.Initialized)
        {
            // Name of the Steam account currently logged in on the device
            string name = SteamFriends.GetPersonaName();
            Debug.Log("STEAM: Sucessfully logged in as " + name);

            // The callback is kept in a field so it stays registered. When Steam is not
            // initialized, no callback is created and OverlayVisible stays false.
            m_GameOverlayActivated = Callback<GameOverlayActivated_t>.Create(OnGameOverlayActivated);
        }
    }

    private void OnGameOverlayActivated(GameOverlayActivated_t pCallback)
    {
        OverlayVisible = (pCallback.m_bActive != 0);

        if (pCallback.m_bActive != 0)
        {
            // Pauses only from active play with the player in control; the null checks let this
            // run when either singleton is absent.
            if (GameGlobals.Instance &&
                PlayerControls.Instance &&
                GameGlobals.Instance.CurrentState == GameGlobals.GameState.GS_Playing &&
                PlayerControls.Instance.State == PlayerControls.PlayerState.PS_incontrol)
            {
                GameGlobals.Instance.ChangeState(GameGlobals.GameState.GS_Paused);
            }
        }
    }
}
