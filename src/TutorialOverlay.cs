/*
 * Shows one gameplay tutorial at a time: a speech bubble from a sliding character over a darkened
 * screen, with a highlighted hole around a world point. DisplayTutorial checks its guards, fills
 * in text and button prompts, and places the bubble by which quarter of the screen the anchor lies
 * in. It then starts pop-in tweens and switches the game into its tutorial state. Once the pop-in
 * finishes, Update accepts a close input and CloseTutorial reverses the animation, after which
 * RestartGameplay returns the game to playing. Seen flags live in the save's shared state, indexed
 * by Tutorial value, and a cooldown timer spaces tutorials out.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using I2.Loc;
using Rewired;

public class TutorialOverlay : MonoBehaviour
{
    //Enums
    public enum Tutorial
    {
        /// <summary>
        /// TU_none means no tutorial is showing; each value's integer is an index into the saved
        /// TutorialSeen array.
        /// </summary>
        TU_none,
        TU_shoot,
        TU_suck,
        TU_rescue,
        TU_items,
        TU_healthItem,
        TU_promotion,
        MAX
    }

    public enum HighlightSize
    {
        /// <summary>
        /// The value indexes m_holeSizes, so that array needs an entry for each size used.
        /// </summary>
        Small,
        Medium,
        Large
    }

    //Properties
    public Tutorial CurrentTutorial
    {
        get;
        private set;
    }

    //Singleton
    public static TutorialOverlay Instance;

    //Serialized
    [Header("Handles")]
    public Image                m_background;
    public RectTransform        m_characterTransform;
    public ControlContextButton m_continueInstruction;
    public RectTransform        m_tutorialHolder;
    public RectTransform        m_buttonTransform;
    public Localize             m_tutorialTextLocalise;
    public ControllerButton     m_tutorialButton;
    public CanvasGroup          m_textCanvasGroup;
    public Image[]              m_speechArrows;
    public GameObject           m_holder;

    [Space(10)]
    [Header("Values")]
    public float[] m_holeSizes;
    /// <summary>
    /// Cooldown started after most tutorials, before another may display.
    /// </summary>
    public float m_timeBetweenTutorials = 5.0f;
    /// <summary>
    /// Cooldown set by AddTutorialDelay.
    /// </summary>
    public float m_timeBetweenOtherThings = 2.0f;
    /// <summary>
    /// Background darkness, tweened between 0 and 0.5 and copied into the material each frame by
    /// Update.
    /// </summary>
    public float m_alpha;

    [Space(10)]
    [Header("Debug")]
    public bool m_debugTutorials;

    //Privates
    Player _player;
    CanvasGroup _canvasGroup;
    /// <summary>
    /// Recorded at display time, so CloseTutorial restores only what DisplayTutorial hid.
    /// </summary>
    bool _currentTutorialHideHUD;
    bool _currentTutorialHideVignette;
    /// <summary>
    /// _closeAllowed becomes true when the pop-in scale tween completes; _closing blocks further
    /// close inputs once CloseTutorial has run.
    /// </summary>
    bool _closeAllowed;
    bool _closing;
    /// <summary>
    /// Per-instance copy of the background material; its _Alpha, _Size and _Center drive the
    /// darkening and the hole.
    /// </summary>
    Material             _backgroundMaterial;
    Tween                _backgroundTween;
    Tween                _backgroundTween2;
    float                _holeSize;
    /// <summary>
    /// Seconds left before another tutorial may show; it counts down only while no tutorial is
    /// current and the game is playing.
    /// </summary>
    float                _lastTutorialTimer;
    /// <summary>
    /// The character's starting position, used to slide it back out.
    /// </summary>
    Vector2              _characterStart;
    /// <summary>
    /// Extra action that can also close the tutorial; it is set for the shoot, suck and promotion
    /// prompts and reset on each display.
    /// </summary>
    string               m_bonusInput;

    private void Awake()
    {
        // Singleton guard: a duplicate destroys itself without replacing Instance.
        if(Instance && Instance != this)
        {
            DestroyImmediate(gameObject);
            return;
        }

        Instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        _canvasGroup                     = GetComponent<CanvasGroup>();
        _canvasGroup.alpha               = 0.0f;
        _canvasGroup.interactable        = false;
        _canvasGroup.blocksRaycasts      = false;
        // The material is copied so shader values set here don't change the shared material asset;
        // HideAndDontSave keeps the copy out of the hierarchy and scene saving.
        _backgroundMaterial              = new Material( m_background.material );
        _backgroundMaterial.hideFlags    = HideFlags.HideAndDontSave;
        m_background.material            = _backgroundMaterial;
        _backgroundMaterial.SetFloat("_Size", 1.0f);

        RectTransform  rt                = GetComponent<RectTransform>();
        rt.offsetMin                     = Vector2.zero;
        rt.offsetMax                     = Vector2.zero;
        rt.localScale                    = Vector3.one;

        CurrentTutorial = TutorialOverlay.Tutorial.TU_none;

        m_holder.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        // While a tutorial is up, close input is checked and tween-driven values are pushed into
        // the shader; otherwise the cooldown runs down.
        if(CurrentTutorial != TutorialOverlay.Tutorial.TU_none)
        {
            //Have the player to make sure we can close the turial
            if(_player == null)
            {
                // Until the player object is found, nothing else happens this frame.
                if (ReInput.players != null)
                {
                    _player = ReInput.players.GetPlayer(0);
                }

                return;
            }

            // Closing is accepted once the pop-in has finished, and not again once closing has
            // begun; submit, left mouse or the tutorial's bonus input all close it.
            if (_closeAllowed && !_closing)
            {
                //Look for input to close us
                if(_player.GetButtonDown("UISubmit") ||
                   _player.GetButtonDown("UILMB") ||
                   ((m_bonusInput != string.Empty) && _player.GetButtonDown(m_bonusInput)))
                {
                    CloseTutorial();
                }
            }

            // DOTween animates m_alpha and _holeSize as plain fields, so they must be copied to
            // the material every frame.
            _backgroundMaterial.SetFloat("_Alpha", m_alpha );
            _backgroundMaterial.SetFloat("_Size", _holeSize );
        }
        else
        {
            //Decrement the time between tutorials
            if(_lastTutorialTimer > 0.0f)
            {
                // The cooldown pauses while the game is not in its playing state.
                if (GameGlobals.Instance.IsPlaying())
                {
                    _lastTutorialTimer -= Time.deltaTime;
                }
            }
        }
    }


    /// <summary>
    /// Returns true only if the tutorial was started. It returns false when one is already showing,
    /// this one was seen, the game is not playing, the player isn't in control, an enemy intro is
    /// showing, or the cooldown is still running.
    /// </summary>
    public bool DisplayTutorial( Tutorial ToShow, Vector2 Anchor, HighlightSize Highlight )
    {
        //See if we can display another
        if(CurrentTutorial != TutorialOverlay.Tutorial.TU_none)
        {
            return false;
        }

        //See if we need it
        if(TutorialNotNeeded(ToShow))
        {
            return false;
        }

        if (!GameGlobals.Instance.IsPlaying())
        {
            return false;
        }

        if(PlayerControls.Instance.State != PlayerControls.PlayerState.PS_incontrol)
        {
            return false;
        }

        if(EnemyIntro.Instance.IntroShowing)
        {
            return false;
        }

        if(_lastTutorialTimer > 0.0f)
        {
            return false;
        }

        //Show!
        Debug.Log("Showing tutorial: "+ ToShow.ToString());
        m_holder.SetActive(true);
        CurrentTutorial = ToShow;
        string term = string.Empty;
        bool extraButton = false;
        // Defaults: HUD hidden, no extra button and no bonus input; the vignette is hidden only if
        // it is currently on.
        _currentTutorialHideHUD = true;
        _currentTutorialHideVignette = LightingController.Instance.VignetteOn;
        m_bonusInput = string.Empty;

        switch (CurrentTutorial)
        {
            case Tutorial.TU_rescue:
                {
                    term = "TUTORIAL_CATCH_TO_RESCUE";
                }
                break;
            case Tutorial.TU_shoot:
                {
                    term = "TUTORIAL_SHOOT_GHOST";
                    extraButton = true;
                    m_bonusInput = "FirePrimary";

                    // With the southpaw option, the shown button swaps between primary and
                    // secondary fire, while the bonus input name stays the same.
                    if (!SaveManager.Save.Options.m_Southpaw)
                    {
                        m_tutorialButton.UpdateButton(ControllerButton.Action.Fire_Primary);
                    }
                    else
                    {
                        m_tutorialButton.UpdateButton(ControllerButton.Action.Fire_Secondary);
                    }
                }
                break;
            case Tutorial.TU_suck:
                {
                    term = "TUTORIAL_SUCK_GHOST";
                    extraButton = true;
                    m_bonusInput = "FireSecondary";

                    if(!SaveManager.Save.Options.m_Southpaw)
                    {
                        m_tutorialButton.UpdateButton(ControllerButton.Action.Fire_Secondary);
                    }
                    else
                    {
                        m_tutorialButton.UpdateButton(ControllerButton.Action.Fire_Primary);
                    }

                    // Showing the suck tutorial also retires the shoot tutorial.
                    MarkTutorialAsNotNeeded(Tutorial.TU_shoot);
                }
                break;
            case Tutorial.TU_items:
                {
                    term = "TUTORIAL_ITEM";
                    _currentTutorialHideHUD = false;
                }
                break;
            case Tutorial.TU_healthItem:
                {
                    term = "TUTORIAL_HEALTH_ITEM";
                    _currentTutorialHideHUD = false;
                    // The health item tutorial is marked seen as soon as it displays.
                    MarkTutorialAsNotNeeded(Tutorial.TU_healthItem);
                }
                break;
            case Tutorial.TU_promotion:
                {
                    term = "TUTORIAL_PROMOTION";
                    _currentTutorialHideHUD = false;
                    m_bonusInput = "Promote";   
                    extraButton = true;
                    m_tutorialButton.UpdateButton(ControllerButton.Action.Promote );
                }
                break;
        }

        m_tutorialTextLocalise.Term = term;

        //Hide the HUD
        if(_currentTutorialHideHUD)
        {
            GameplayHUD.Instance.SwitchOff(0.5f);
        }
        
        if(_currentTutorialHideVignette)
        {
            LightingController.Instance.TurnOff(false);
        }

        if(extraButton)
        {
            m_buttonTransform.gameObject.SetActive(true);
            m_tutorialButton.gameObject.SetActive(true);
        }
        else
        {
            m_buttonTransform.gameObject.SetActive(false);
            m_tutorialButton.gameObject.SetActive(false);
        }

        //Setup the size parameters of the panel
        Vector3 vPoint      = CameraMover.Instance.m_camera.WorldToViewportPoint(Anchor);
        float   endX, endY, endRot, vRot, tRot;
        int     arrowIndex  = 0;

        if(vPoint.x < 0.5f)
        {
            vRot = -980.0f;
            endX = -213.0f;
            tRot = 3.0f;
        }
        else
        {
            vRot = 980.0f;
            endX = 213.0f;
            tRot = -3.0f;
            arrowIndex += 1;
        }

        if(vPoint.y < 0.5f)
        {
            endY = 180.0f;
        }
        else
        {
            endY = -180.0f;
            arrowIndex += 2;
        }
        endRot = endY;

        //Show the correct speech bubble arrow
        ShowSpeechArrow(arrowIndex);

        m_tutorialHolder.anchoredPosition   = new Vector2(endX, endY);
        m_tutorialHolder.localScale         = new Vector3(1.2f, 1.2f, 1.0f);
        // The bubble starts at scale 1.2 with ten times its final tilt (±30 degrees), then springs
        // to scale 1 and ±3 degrees after a 0.5s delay; closing becomes allowed when the scale
        // tween completes.
        m_tutorialHolder.localEulerAngles   = new Vector3(0.0f, 0.0f, tRot * 10.0f);
        m_textCanvasGroup.alpha             = 0.0f;

        //Pop in!
        m_tutorialHolder.DOScale(Vector3.one, 1.0f).SetEase(Ease.OutElastic).SetDelay(0.5f).OnComplete(SetCloseAllowed);
        m_tutorialHolder.DORotate(new Vector3(0.0f, 0.0f, tRot), 1.0f).SetEase(Ease.OutElastic).SetDelay(0.5f);
        m_textCanvasGroup.DOFade(1.0f, 0.5f).SetDelay(0.5f);

        //Move the character in
        endRot               = m_characterTransform.anchoredPosition.y;
        endY                 = m_characterTransform.anchoredPosition.y;

        //Move Character

        if(vPoint.x < 0.5f)
        {
            vRot = 920.0f;
            endX = 426.0f;
            m_characterTransform.localScale = new Vector3(-0.025f, 0.025f, 1.0f);
        }
        else
        {
            vRot = -920.0f;
            endX = -426.0f;
            m_characterTransform.localScale = new Vector3(0.025f, 0.025f, 1.0f);
        }

        endRot = endY;
        // Stored so CloseTutorial can slide the character back to the same x.
        _characterStart = new Vector2(vRot, endRot);
        m_characterTransform.anchoredPosition = _characterStart;
        m_characterTransform.DOAnchorPos(new Vector2(endX, endY), 0.5f).SetDelay(0.25f).SetEase(Ease.OutBounce).OnComplete(PlayAudio);


        //Animate the background
        _backgroundMaterial.SetVector("_Center", new Vector4( vPoint.x, vPoint.y, 0.0f, 0.0f ) );
        _holeSize                 = 1.0f;        
        m_continueInstruction.SetInteractive(false);
        m_continueInstruction.Visible(false, true);
        // The game stays in the tutorial state until RestartGameplay switches it back to playing.
        GameGlobals.Instance.ChangeState(GameGlobals.GameState.GS_Tutorial);

        //Mute the pop sounds
        AudioManager.Instance.MuteLoops(true);

        //Fade all the items in
        _canvasGroup.DOFade(1.0f, 0.5f);
        _canvasGroup.interactable       = true;
        _canvasGroup.blocksRaycasts     = true;

        // Background tweens still running from a previous close are killed so they don't fight the
        // new ones.
        _backgroundTween.Kill();
        _backgroundTween2.Kill();

        _backgroundTween                = DOTween.To(() => { return m_alpha; }, x => m_alpha = x, 0.5f, 0.5f);
        _backgroundTween2               = DOTween.To(() => { return _holeSize; }, x => _holeSize = x, m_holeSizes[(int)Highlight], 0.5f);

        //This tutorial is a bit special
        if ((CurrentTutorial != TutorialOverlay.Tutorial.TU_suck) &&
            (CurrentTutorial != TutorialOverlay.Tutorial.TU_shoot) &&
            (CurrentTutorial != TutorialOverlay.Tutorial.TU_rescue) )
        {
            // Shoot, suck and rescue start no cooldown, so another tutorial may follow them at
            // once; the others wait m_timeBetweenTutorials.
            _lastTutorialTimer = m_timeBetweenTutorials;
        }

        // Closing stays blocked until SetCloseAllowed, which also resets _closing.
        _closeAllowed = false;

        return true;
    }

    public void CloseTutorial()
    {
        // The tutorial is marked seen on close, so DisplayTutorial won't show it again.
        AudioManager.Instance.PlayUISelect();

        //Mark this as seen and close the tutorial
        SaveManager.Save.SharedState.TutorialSeen[ (int)CurrentTutorial ] = true;

        // CurrentTutorial stays set until the fade ends, so no new tutorial can start in the
        // meantime.
        _closing = true;

        if (_currentTutorialHideHUD)
        {
            //Bring back the HUD
            GameplayHUD.Instance.SwitchOn(0.5f, 0.0f);
        }

        if(_currentTutorialHideVignette)
        {
            LightingController.Instance.TurnOn();
        }

        //Reverse the position and size
        m_characterTransform.DOKill();
        // Pop-in tweens are killed before the reverse tweens start; the character slides back to
        // its stored start x.
        m_tutorialHolder.DOKill();
        m_textCanvasGroup.DOKill();
        m_characterTransform.DOAnchorPosX(_characterStart.x, 0.5f);
        m_tutorialHolder.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InElastic);
        m_continueInstruction.SetInteractive(false);
        m_continueInstruction.Visible(false, false);

        //Fade the items out
        _canvasGroup.DOFade(0.0f, 0.5f).SetDelay(0.25f).OnComplete(RestartGameplay);
        // RestartGameplay runs when the 0.25s-delayed, 0.5s fade finishes, about 0.75s after
        // closing starts.
        _canvasGroup.interactable = false;
        _canvasGroup.blocksRaycasts = false;

        _backgroundTween.Kill();
        _backgroundTween2.Kill();

        // Darkness returns to 0 and the hole to 1.0 with the same delay, and Update keeps applying
        // them until RestartGameplay clears CurrentTutorial.
        _backgroundTween = DOTween.To(() => { return m_alpha; }, x => m_alpha = x, 0.0f, 0.5f).SetDelay(0.25f);
        _backgroundTween2 = DOTween.To(() => { return _holeSize; }, x => _holeSize = x, 1.0f, 0.5f).SetDelay(0.25f);
    }

    public void MarkTutorialAsNotNeeded( Tutorial ToVoid )
    {
        // This only sets the flag in the shared state held by SaveManager.Save.
        SaveManager.Save.SharedState.TutorialSeen[(int)ToVoid] = true;
    }

    public void AddTutorialDelay()
    {
        // Replaces any remaining cooldown instead of adding to it.
        _lastTutorialTimer = m_timeBetweenOtherThings;
    }

    public bool TutorialNotNeeded(Tutorial ToCheck)
    {
        // Seen and not-needed share one flag per tutorial.
        return SaveManager.Save.SharedState.TutorialSeen[(int)ToCheck];
    }

    private void PlayAudio()
    {
        AudioManager.Instance.PlayMentorTutorial();
    }

    private void RestartGameplay()
    {
        // Clearing CurrentTutorial frees the overlay for the next DisplayTutorial.
        GameGlobals.Instance.ChangeState(GameGlobals.GameState.GS_Playing);
        CurrentTutorial = TutorialOverlay.Tutorial.TU_none;

        m_holder.SetActive(false);
    }

    private void SetCloseAllowed()
    {
        // Runs when the pop-in finishes: it allows closing and shows the continue prompt.
        _closeAllowed = true;
        _closing = false;
        m_continueInstruction.SetInteractive(true);
        m_continueInstruction.Visible(true, false);
    }

    private void ShowSpeechArrow(int Arrow)
    {
        // Exactly one arrow is enabled when Arrow is in range; indices 0 to 3 follow the quadrant
        // bits from DisplayTutorial.
        for (int i = 0; i < m_speechArrows.Length; ++i)
        {
            if(i == Arrow)
            {
                m_speechArrows[i].enabled = true;
            }
            else
            {
                m_speechArrows[i].enabled = false;
            }
        }
    }
}
