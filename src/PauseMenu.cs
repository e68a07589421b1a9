/*
 * Runs the pause screen, showing floor progress (civilians, rooms, floors), listed perks and
 * active challenges, and leading back to play, to options or out of the job. Open refreshes this
 * info, fades in and hides the gameplay HUD; Close fades out, resumes a paused game and
 * deactivates through a second, immediate Close. m_interactive gates Update and the buttons and is
 * dropped while the quit confirmation or options screen is up, whose callbacks restore it.
 * Quitting works by taking all the player's lives and then closing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using DG.Tweening;

public class PauseMenu : MonoBehaviour
{
    public static PauseMenu Instance;

    [Space(5)]
    [Header("Handles")]
    public GameObject PerksPanel;
    public GameObject ChallengesPanel;
    public TextMeshProUGUI SaveLocation;
    public GameObject CiviliansObject;
    public TextMeshProUGUI CiviliansRescued;
    public TextMeshProUGUI RoomsCleared;
    public GameObject FloorsObject;
    public TextMeshProUGUI FloorsCleared;
    public ControlContextButtonBar[] ButtonBars;
    public ConfirmDialogue ConfirmDialogue;
    public HandbookPerkList PerkList;

    [Header("Challenges")]
    public SimpleChallengeInfo[] Challenges;

    /// <summary>
    /// Frames Update skips after Open or ReturnedFromOptions, so a Pause press from the opening
    /// frame does not close the menu at once.
    /// </summary>
    int _ignoreInputFrames;
    Rewired.Player _player;
    CanvasGroup _canvasGroup;
    GameObject _lastSelected;
    /// <summary>
    /// m_quitDialogue is true only while the confirm dialog is up, so its callbacks act at most
    /// once per opening.
    /// </summary>
    bool m_interactive, m_quitDialogue;

    void Awake()
    {
        if (Instance && Instance != this)
        {
            DestroyImmediate(gameObject);
            return;
        }
        Instance = this;
    }

    void Start()
    {
        _canvasGroup = GetComponent<CanvasGroup>();

        SaveLocation.text = Application.persistentDataPath;
        SaveLocation.gameObject.SetActive(false); // Debug

        if (!ConfirmDialogue.gameObject.activeSelf)
        {
            ConfirmDialogue.gameObject.SetActive(true);
        }

        // Hides the menu without changing game state or the HUD.
        Close(true);
    }

    void Update()
    {
        if (!m_interactive)
            return;

        if (_ignoreInputFrames > 0)
        {
            _ignoreInputFrames--;
            return;
        }

        if (_player == null)
        {
            if (Rewired.ReInput.players != null)
                _player = Rewired.ReInput.players.GetPlayer(0);

            return;
        }
        else
        {
            if (_player.GetButtonDown("Pause"))
            {
                Button_Continue();
            }

            // Restores the last selection when it is cleared, for example by a click on empty
            // space, so controller navigation keeps a target.
            if (EventSystem.current.currentSelectedGameObject == null)
            {
                if (_lastSelected != null)
                    EventSystem.current.SetSelectedGameObject(_lastSelected);
            }
            else
            {
                _lastSelected = EventSystem.current.currentSelectedGameObject;
            }
        }
    }

    public void Open(bool Immediate)
    {
        UpdateInfo();

        gameObject.SetActive(true);
        _canvasGroup.DOKill();
        _canvasGroup.alpha = 0.0f;
        // DOKill first stops any fade still running; Immediate gives zero-length tweens.
        _canvasGroup.DOFade(1.0f, Immediate ? 0.0f : 0.5f);
        GameplayHUD.Instance.SwitchOff(Immediate ? 0.0f : 0.5f);

        _ignoreInputFrames = 5;
        SetInteractive(true);
    }

    public void Close(bool immediate)
    {
        SetInteractive(false);

        if (!immediate)
        {
            // Only a paused game is resumed; other states are left as they are.
            if (GameGlobals.Instance.CurrentState == GameGlobals.GameState.GS_Paused)
                GameGlobals.Instance.ChangeState(GameGlobals.GameState.GS_Playing);

            // The completed fade calls Close(true), which deactivates the object.
            _canvasGroup.DOFade(0.0f, 0.5f).OnComplete(() => { Close(true); });
            GameplayHUD.Instance.SwitchOn(0.5f);
        }
        else
        {
            // An immediate close neither changes game state nor shows the gameplay HUD.
            gameObject.SetActive(false);
        }
    }

    public void ReturnedFromOptions()
    {
        UpdateInfo();

        _ignoreInputFrames = 5;
        SetInteractive(true);
    }

    public void QuitNow()
    {
        PlayerControls.Instance.LoseAllLives();
        Close(false);
    }

    void SetInteractive(bool Interactive)
    {
        m_interactive = Interactive;
        foreach (ControlContextButtonBar button in ButtonBars)
            button.SetInteractive(Interactive, false);
    }

    void UpdateInfo()
    {
        // The civilians row appears only for Rescue jobs.
        if (GameGlobals.Instance.SharedState.GameSetup.jobParams.Difficulty.Type == JobType.Rescue)
        {
            CiviliansObject.SetActive(true);
            CiviliansRescued.text = HostageManager.Instance.RescuedOnFloor + " / " + HostageManager.Instance.TotalOnFloor;
        }
        else
        {
            CiviliansObject.SetActive(false);
        }


        RoomsCleared.text = GameGlobals.Instance.Building.CurrentFloor.RoomsCleared + " / " + GameGlobals.Instance.Building.CurrentFloor.RoomsTotal;

        if (LevelNameHUD.Instance.TotalFloors > 1)
        {
            FloorsObject.SetActive(true);
            // The floor before the current one counts as cleared; on floor 3 of 5 this shows "2 /
            // 5".
            FloorsCleared.text = (LevelNameHUD.Instance.CurrentFloor - 1) + " / " + LevelNameHUD.Instance.TotalFloors;
        }     
        else
        {
            FloorsObject.SetActive(false);
        }


        PerkList.Setup();
        if (PerkList.PerksListed > 0)
        {
            PerksPanel.SetActive(true);
        }
        else
        {
            PerksPanel.SetActive(false);
        }

        if (ChallengeManager.Instance.ChallengesActive)
        {
            ChallengesPanel.SetActive(true);

            for (int i = 0; i < Challenges.Length; i++)
            {
                // Index i of Challenges shows challenge i.
                Challenges[i].ChallengeUpdated(ChallengeManager.Instance.GetChallengeInfo(i), false);
            }
        }
        else
        {
            ChallengesPanel.SetActive(false);
        }


    }

    public void Button_QuitToJobSelect()
    {
        m_quitDialogue = true;
        SetInteractive(false);
        // Interaction stays off while the dialog is open; either callback turns it back on.
        ConfirmDialogue.SwitchOn(Quit_Confirm, Quit_Cancel);
    }
    public void Quit_Confirm()
    {
        if (!m_quitDialogue)
            return;

        m_quitDialogue = false;
        SetInteractive(true);
        PlayerControls.Instance.LoseAllLives();
        Close(false);
    }
    public void Quit_Cancel()
    {
        if (!m_quitDialogue)
            return;

        m_quitDialogue = false;
        SetInteractive(true);
    }
    public void Button_Options()
    {
        if (!m_interactive)
            return;

        SetInteractive(false);
        // ReturnedFromOptions is passed as the callback, refreshing info and restoring input after
        // the same five-frame delay.
        Options.Instance.SwitchOn(false, false, ReturnedFromOptions);
    }
    public void Button_Continue()
    {
        if (!m_interactive)
            return;

        Debug.Log("Unpause");
        Close(false);
    }
}
