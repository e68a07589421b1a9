/*
 * Runs the options screen as a single persistent instance. SwitchOn copies the saved options into
 * a working SaveOptions copy and shows them in the UI controls. The Button_ handlers then edit
 * only that copy, and Button_AcceptChanges writes it back to SaveManager. Navigation is a state
 * machine driven through SetState. Update moves between the mouse state and the tab/panel states
 * whenever the input device changes. Start must run before SwitchOn, because it collects the tabs
 * and panels. Entering Closing applies the saved values, fades out, and TurnOff then sets Closed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using I2.Loc;
using Manager;
  
public class Options : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake to run; any later copy destroys its own GameObject, so this keeps
    /// pointing at the first instance.
    /// </summary>
    public static Options Instance;

    /// <summary>
    /// Added to the service list only when that list is empty after being built in SwitchOn.
    /// </summary>
    public const string SERVICE_OPTION_UNKNOWN = "???";
    public const string SERVICE_OPTION_TWITCH  = "Twitch";
    public const string SERVICE_OPTION_MIXER   = "Mixer";

    /// <summary>
    /// Mouse makes both the tabs and the current panel interactive. TopLevel makes only the tabs
    /// interactive, and Panel only the panel. TwitchNameEntry and Resolution hand control to a
    /// child dialog until its finished callback runs.
    /// </summary>
    public enum OptionState
    {
        Closed = 0,
        Opening,
        Mouse,
        TopLevel,
        Panel,
        Closing,
        TwitchNameEntry,
        Resolution
    }
    
    /// <summary>
    /// Button_SetBossIntros cycles m_BossIntros through 0, 1 and 2, which in order line up with
    /// Off, On and Once.
    /// </summary>
    public enum BossIntroSetting
    {
        Off,
        On,
        Once
    }

    /// <summary>
    /// NONE is -1, so Gameplay is 0. Tabs and panels are paired with each other by matching
    /// m_panelType values.
    /// </summary>
    public enum OptionPanelType
    {
        NONE = -1,
        Gameplay,
        Audio,
        Graphics,
        Streaming,
        Credits,
        Controls
    }
    
    //handles
    [Space(5)]
    [Header("Handles")]
    public CanvasGroup _canvasGroup;
    /// <summary>
    /// The top-level bar is enabled alongside the tabs, and the panel bar alongside the panel
    /// contents; SetState turns each on and off.
    /// </summary>
    public ControlContextButtonBar _topLevelBar, _panelBar;
    public CanvasGroup _tabContainer, _panelContainer;
    
    //assets
    [Space(5)]
    [Header("Assets")]
    public Sprite _speakerOn, _speakerOff;
    
    //options
    [Space(5)]
    [Header("Options")]
    public Toggle _autoUseHealth;
    public Toggle _screenshake;
    public OptionsBossIntroButton _bossIntros;
    public TextMeshProUGUI _languageText;
    
    [Space(5)]
    public Toggle _southpaw;
    public Toggle _rumble;
    public Toggle _fireOnAim;
    public GameObject _controlsOption;
    public TextMeshProUGUI _p2controls;
    
    [Space(5)]
    public Slider _sfx;
    public Image _sfxSpeaker;
    public Slider _music;
    public Image _musicSpeaker;
    
    [Space(5)]
    public Toggle _screenflash;
    public Toggle _speechBubbles;
    public GameObject _resolutionOption;
    
    //streaming
    [Space(5)]
    [Header("Streaming")]
    public TextMeshProUGUI _status;
    public Toggle _streaming;
    public Button _serviceListButton;
    public TextMeshProUGUI _serviceListText;
    public Button _twitchChannelButton;
    public TextMeshProUGUI _twitchChannelText;
    public Button _mixerSignOut;
    public Button _shoutRateButton;
    public TextMeshProUGUI _shoutRateText;

    // use the name entry text dialog instead of the
    // built in unity input code
    public NameEntry _twitchChannelEntry;
    
    //resolution
    public OptionsResolutionScreen _resolutionScreen;
    //debug
    [Space(10)]
    [Header("Debug")]
    [SerializeField] OptionState m_state = OptionState.Closed;
    /// <summary>
    /// Holds the panel most recently switched on. Leaving a sub-dialog or Mouse re-enables this
    /// panel, and TopLevel selects the tab with this type.
    /// </summary>
    [SerializeField] OptionPanelType m_currentPanelType;
    /// <summary>
    /// Filled in Start from the tab container's children. The first entry decides which tab and
    /// panel SwitchOn shows first.
    /// </summary>
    [SerializeField] OptionsTab[] _tabs;
    [SerializeField] OptionsPanel[] _panels;
    bool _setupOnce = false;
    Animator _animator;
    
    //options
    [SerializeField] SaveOptions _saveOptions;
    /// <summary>
    /// Rebuilt in each SwitchOn that enables streaming. _currentServiceIndex indexes into it, and
    /// RefreshStreamingSettings reads it every frame while GameGlobals.Instance is absent.
    /// </summary>
    [SerializeField] List<string> _serviceList;
    /// <summary>
    /// Keeps its previous value when the effective service is neither Twitch nor Mixer. On a first
    /// open that value is 0, which selects the first entry.
    /// </summary>
    int _currentServiceIndex;
    /// <summary>
    /// Built from _shoutOptionNames in SwitchOn; Button_ShoutRateChanged cycles through it and
    /// stores the chosen index in the working copy.
    /// </summary>
    [SerializeField] List<string> _shoutRateList;
    int _currentShoutRateIndex;
    /// <summary>
    /// The raw name is what was entered or loaded. The normalized name below is produced from it in
    /// RefreshStreamingSettings by lower-casing and trimming, so "  Abc " becomes "abc".
    /// </summary>
    string _twitchChannelNameRaw;
    string _twitchChannelName;
    /// <summary>
    /// Translated once, on the first SwitchOn with streaming enabled, and reused by every later
    /// open.
    /// </summary>
    string[] _shoutOptionNames;

    /// <summary>
    /// Invoked on entering Closing, before the fade-out finishes.
    /// </summary>
    OnClosingOptionsEvent m_callBackFunction;
    public delegate void OnClosingOptionsEvent();
    
    void Awake()
    {
        if (Instance && Instance != this)
        {
            DestroyImmediate(gameObject);
            return;
        }
        Instance = this;
    }

    /// <summary>
    /// Hides the canvas and stretches its rect to fill the parent with zero offsets. It then
    /// collects tabs and panels, and keeps the parent alive across scene loads. The final
    /// SetState(Closed) returns at once while m_state is still Closed.
    /// </summary>
    void Start()
    {
        _animator = _canvasGroup.GetComponent<Animator>();
        _canvasGroup.alpha = 0;
        _canvasGroup.interactable = false;
        _canvasGroup.blocksRaycasts = false;
        RectTransform r = _canvasGroup.GetComponent<RectTransform>();
        r.offsetMin = Vector2.zero;
        r.offsetMax = Vector2.zero;
        r.localScale = Vector3.one;
        
        _canvasGroup.gameObject.SetActive(false);

        // The include-inactive flag is needed here because the canvas object was deactivated just
        // above.
        _tabs = _tabContainer.GetComponentsInChildren<OptionsTab>(true);
        _panels = _panelContainer.GetComponentsInChildren<OptionsPanel>(true);

        // always leave on, even if not the active panel, so
        // we can safely call methods on all the controls all time
        foreach (var p in _panels)
            p.gameObject.SetActive(true);

        // The name entry dialog's object is kept active from the start, like the panels.
        _twitchChannelEntry.gameObject.SetActive(true);

        //set as persistent
        DontDestroyOnLoad(transform.parent.gameObject);

        SetState(OptionState.Closed);
    }

    /// <summary>
    /// Only Mouse, TopLevel and Panel react here. They switch between the mouse layout and the
    /// gamepad layout when ControlContextManager reports a device change, for example moving from
    /// Mouse to Panel once the player presses a gamepad button.
    /// </summary>
    void Update()
    {
        switch(m_state)
        {
            case OptionState.Closed:
                break;
            case OptionState.Opening:
                break;
            case OptionState.Mouse:
                //if using gamepad/keyboard buttons, switch to tabs
                if(!ControlContextManager.Instance.UsingMouseAndKeyboard)
                {
                    SetState(OptionState.Panel);
                }
                break;
            case OptionState.TopLevel:
                //if using mouse/cusor, switch to mouse
                if(ControlContextManager.Instance.UsingMouseAndKeyboard)
                {
                    SetState(OptionState.Mouse);
                }
                break;
            case OptionState.Panel:
                //if using mouse/cusor, switch to mouse
                if(ControlContextManager.Instance.UsingMouseAndKeyboard)
                {
                    SetState(OptionState.Mouse);
                }
                break;
            case OptionState.Closing:
                break;
            case OptionState.TwitchNameEntry:
                break;
            case OptionState.Resolution:
                break;
        }

        // Streaming status is only shown and refreshed while GameGlobals.Instance is absent;
        // RefreshStreamingSettings makes the same check itself.
        if(!GameGlobals.Instance)
        {
            // continuous refresh because the user can unplug their cable etc.
            // at any point and the live stream status should be accurate
            RefreshStreamingSettings();
            LiveStreamStatus s = LiveStreamManager.GetStatus();
            _status.text  = s.text;
            // A good status is shown in white; any other status is shown in a pink-red (1, 0,
            // 0.5).
            _status.color = s.good ? Color.white : new Color(1, 0, 0.5f, 1);
        }
    }

    //called from main menu
    public void SwitchOn(bool EnableStreaming, bool EnableCredits, OnClosingOptionsEvent OptionsClosedCallBackFunction)
    {
        // A fresh working copy is made on every open, so edits from an earlier discarded session
        // do not carry over.
        _saveOptions = new SaveOptions();
        _saveOptions.m_AutoAimOnFire = SaveManager.Save.Options.m_AutoAimOnFire;
        _saveOptions.m_Rumble = SaveManager.Save.Options.m_Rumble;
        _saveOptions.m_Screenshake = SaveManager.Save.Options.m_Screenshake;
        _saveOptions.m_Southpaw = SaveManager.Save.Options.m_Southpaw;
        _saveOptions.m_AutoUseHealth = SaveManager.Save.Options.m_AutoUseHealth;
        _saveOptions.m_BossIntros = SaveManager.Save.Options.m_BossIntros;
        _saveOptions.m_SpeechBubbles = SaveManager.Save.Options.m_SpeechBubbles;
        _saveOptions.m_P2Controls = SaveManager.Save.Options.m_P2Controls;
        _saveOptions.m_sfx = SaveManager.Save.Options.m_sfx;
        _saveOptions.m_music = SaveManager.Save.Options.m_music;
        _saveOptions.m_Screenflash = SaveManager.Save.Options.m_Screenflash;
        _saveOptions.m_streamServiceType = SaveManager.Save.Options.m_streamServiceType;
        _saveOptions.m_twitchChannelName = SaveManager.Save.Options.m_twitchChannelName;
        _saveOptions.m_shoutRateIndex = SaveManager.Save.Options.m_shoutRateIndex;

        // The language is reapplied from the save before its saved value is copied and displayed.
        LanguageManager.SetLanguageFromSave();
        _saveOptions.m_chosenLanguage = SaveManager.Save.Options.m_chosenLanguage;

        _fireOnAim.isOn = _saveOptions.m_AutoAimOnFire;
        _rumble.isOn = _saveOptions.m_Rumble;
        _screenshake.isOn = _saveOptions.m_Screenshake;
        _southpaw.isOn = _saveOptions.m_Southpaw;
        _autoUseHealth.isOn = _saveOptions.m_AutoUseHealth;
        _bossIntros.UpdateValue(_saveOptions.m_BossIntros);
        
        _speechBubbles.isOn = _saveOptions.m_SpeechBubbles;
        _sfx.value = _saveOptions.m_sfx;
        UpdateSpeakerIcon(_sfxSpeaker, _saveOptions.m_sfx);
        _music.value = _saveOptions.m_music;
        UpdateSpeakerIcon(_musicSpeaker, _saveOptions.m_music);
        _screenflash.isOn = _saveOptions.m_Screenflash;
        
        _languageText.text = LanguageManager.GetLocalisedLanguageName(_saveOptions.m_chosenLanguage);
        _p2controls.text = AWUtils.GetTextForControllerAssignment(_saveOptions.m_P2Controls);
        
        //enable all tabs & panels
        foreach(OptionsTab t in _tabs)
        {
            // Every tab is enabled first; the Credits and Streaming tabs are then overridden by
            // the two flags.
            t.SetInteractive(true);
        }
        
        //streaming or credits
        //disable/enable credits tab
        if(EnableCredits)
        {
            GetTab(OptionPanelType.Credits).SetInteractive(true);
        }
        else
        {
            GetTab(OptionPanelType.Credits).SetInteractive(false);
        }
        
        //disable/enable streaming tab
        if(EnableStreaming)
        {
            GetTab(OptionPanelType.Streaming).SetInteractive(true);
            
            // The live connection state takes priority over the saved values for both the toggle
            // and the selected service.
            LiveStreamState state = LiveStreamManager.GetState();
            _streaming.isOn = state.service != LiveStreamService.None;

            _serviceList = new List<string>();
            _serviceList.Add(SERVICE_OPTION_TWITCH);
            _serviceList.Add(SERVICE_OPTION_MIXER);

            // This branch runs only if the list is empty after the additions above.
            if(_serviceList.Count == 0)
            {
                _serviceList.Add(SERVICE_OPTION_UNKNOWN);
            }

            // fall back to the saved service if not currently connected
            LiveStreamService service = state.service;
            // A zero-valued service means no live connection. For example, a saved type of 1 is
            // cast back to the enum and then matched against Twitch and Mixer below.
            if(service == 0)
            {
                service = (LiveStreamService)_saveOptions.m_streamServiceType;
            }
            if(service == LiveStreamService.Twitch)
            {
                _currentServiceIndex = _serviceList.IndexOf(SERVICE_OPTION_TWITCH);
            }
            else if (service == LiveStreamService.Mixer)
            {
                _currentServiceIndex = _serviceList.IndexOf(SERVICE_OPTION_MIXER);
            }
            // If the service matched neither branch, the label shows whichever entry the previous
            // index points to.
            _serviceListText.text = _serviceList[_currentServiceIndex];
            
            //twitch channel
            string channel = _saveOptions.m_twitchChannelName;
            // While connected to Twitch, the live channel name replaces the saved one.
            if(state.service == LiveStreamService.Twitch)
            {
                channel = LiveStreamManager.GetTwitchChannelName();
            }
            // Null is turned into an empty string so the later comparison against String.Empty
            // catches both cases.
            if(String.IsNullOrEmpty(channel))
            {
                channel = String.Empty;
            }
            _twitchChannelText.text = channel;
            // Only the raw name is set here. The normalized name is derived from it by the
            // RefreshStreamingSettings call at the end of this branch.
            _twitchChannelNameRaw = channel;
            if(_twitchChannelNameRaw == String.Empty)
            {
                _twitchChannelText.text = LocalizationManager.GetTranslation("UI_OPTIONS_STREAM_NULL_TWITCH_STREAM");
            }
            else
            {
                _twitchChannelText.text = _twitchChannelNameRaw;
            }

            //shout rates
            if( _shoutOptionNames == null)
            {
                string[] opts = LiveStreamManager.GetShoutOptionNames();
                _shoutOptionNames = new string[opts.Length];
                for(int i = 0;i < opts.Length;++i)
                {
                    _shoutOptionNames[i] = LocalizationManager.GetTranslation(opts[i]);
                }
            }

            _shoutRateList = new List<string>();
            for(int i = 0;i < _shoutOptionNames.Length;++i)
            {
                _shoutRateList.Add(_shoutOptionNames[i]);
            }
            // A saved index outside the list, such as -1 or a value equal to the count, falls back
            // to the first shout rate.
            _currentShoutRateIndex = _saveOptions.m_shoutRateIndex;
            if(_currentShoutRateIndex < 0 || _currentShoutRateIndex >= _shoutRateList.Count)
            {
                _currentShoutRateIndex = 0;
            }
            _shoutRateText.text = _shoutRateList[_currentShoutRateIndex];

            // Applies the channel-name normalization and sets the interactable and visible state
            // of the streaming controls for the chosen service.
            RefreshStreamingSettings();
        }
        else
        {
            GetTab(OptionPanelType.Streaming).SetInteractive(false);
        }
        
        //other initialisation
        m_callBackFunction = OptionsClosedCallBackFunction;
        // The canvas is enabled to receive input here, but Opening then locks the bars, tabs and
        // panels until the fade-in completes.
        _canvasGroup.gameObject.SetActive(true);
        _canvasGroup.blocksRaycasts = true;
        _canvasGroup.interactable = true;
        // The first tab is selected and its panel shown but not interactive; InitialFadeDone later
        // picks the input state.
        SwitchOnTab(_tabs[0].m_panelType);
        SwitchOnPanel(_tabs[0].m_panelType, false);
        SetState(OptionState.Opening);
    }

    /// <summary>
    /// Pushes the values stored in SaveManager, not the working copy, into the live systems.
    /// Because Closing calls this, a discarded session reverts the previewed southpaw, controller,
    /// volume and language settings. After an accept, the same call applies the newly saved values.
    /// </summary>
    public void SetOptionsValues()
    {
        Debug.Log("Set Options Values");

        AWUtils.SetUpControllerAssignment(SaveManager.Save.Options.m_P2Controls);
        AWUtils.SetSouthPaw(SaveManager.Save.Options.m_Southpaw);

        if(AudioManager.Instance)
        {
            AudioManager.Instance.SetVolumeFromSave();
        }
        
        if(!SaveManager.Save.Options.m_SpeechBubbles)
        {
            if(SpeechBubbleManager.Instance)
            {
                SpeechBubbleManager.Instance.ClearAll();
            }
        }

        LanguageManager.SetLanguageFromSave();
    }
    
    /// <summary>
    /// Ignored during opening, closing, sub-dialogs and while closed. The Credits tab leaves the
    /// screen through Button_Credits; any other type shows that tab's panel as interactive.
    /// </summary>
    public void TabSelected(OptionPanelType PanelType)
    {
        Debug.Log("TabSelected " + PanelType.ToString());
        
        if(m_state != OptionState.TopLevel
        && m_state != OptionState.Panel
        && m_state != OptionState.Mouse)
        {
            return;
        }
        
        if(PanelType == OptionPanelType.Credits)
        {
            Button_Credits();
        }
        else
        {
            SwitchOnTab(PanelType);
            SwitchOnPanel(PanelType, true);
            
            m_currentPanelType = PanelType;
            
            //if using keyboard/gamepad to navigate, switch to panel
            if(!ControlContextManager.Instance.UsingMouseAndKeyboard)
            {
                SetState(OptionState.Panel);
            }
        }
    }

    /// <summary>
    /// Selects each tab whose type matches and deselects every other one; an unknown type leaves
    /// all tabs deselected.
    /// </summary>
    public void SwitchOnTab(OptionPanelType Type)
    {
        foreach(OptionsTab t in _tabs)
        {
            if(t.m_panelType == Type)
            {
                t.SetSelected(true);
            }
            else
            {
                t.SetSelected(false);
            }
        }
    }

    /// <summary>
    /// Records the type as the current panel even when no panel matches it. Every other panel is
    /// hidden and made non-interactive.
    /// </summary>
    public void SwitchOnPanel(OptionPanelType Type, bool AndMakeItInteractive = false)
    {
        m_currentPanelType  = Type;
        foreach(OptionsPanel p in _panels)
        {
            if(p.m_panelType == Type)
            {
                p.SetVisible(true, AndMakeItInteractive);
            }
            else
            {
                p.SetVisible(false, false);
            }
        }
    }

    /// <summary>
    /// Runs the exit actions of the old state, then the entry actions of the new one. Asking for
    /// the current state does nothing, so entry actions such as starting a fade never run twice.
    /// For example, TopLevel to Panel disables the tabs and top bar, then enables the panel bar and
    /// panel.
    /// </summary>
    void SetState(OptionState NewState)
    {
        if(NewState == m_state)
        {
            return;
        }

        Debug.Log("options screen " + m_state.ToString() + " > " + NewState.ToString());
        
        switch(m_state)
        {
            case OptionState.Closed:
                break;
            case OptionState.Opening:
                break;
            case OptionState.Mouse:
                //leave mouse state
                //disable top level bar
                _topLevelBar.SetInteractive(false, false);
                //disable tabs
                _tabContainer.interactable = false;
                // After leaving Mouse, the current panel is re-shown as interactive so it stays
                // usable once the tabs are locked.
                SwitchOnPanel(m_currentPanelType, true);
                break;
            case OptionState.TopLevel:
                //leave top level state
                //disable top level bar
                _topLevelBar.SetInteractive(false, false);
                _tabContainer.interactable = false;
                break;
            // Leaving Panel locks the panel but keeps it visible, so it stays on screen behind the
            // tabs in TopLevel.
            case OptionState.Panel:
                //leave panel state
                //disable panel bar
                _panelBar.SetInteractive(false, false);
                //disable panel
                _panelContainer.interactable = false;
                //make this panel visible
                GetPanel(m_currentPanelType).SetVisible(true, false);
                break;
            case OptionState.Closing:
                break;
            case OptionState.TwitchNameEntry:
                // Coming back from the name entry or resolution dialog re-enables the panel that
                // opened it.
                SwitchOnPanel(m_currentPanelType, true);
                break;
            case OptionState.Resolution:
                SwitchOnPanel(m_currentPanelType, true);
                break;
        }
        
        //switch state
        m_state = NewState;
    
        switch(m_state)
        {
            case OptionState.Closed:
                break;
            case OptionState.Opening:
                //enter opening state
                //make sure nothing can be interacted with
                _panelBar.SetInteractive(false, true);
                _panelContainer.interactable = false;
                _topLevelBar.SetInteractive(false, true);
                _tabContainer.interactable = false;
                // The 0.5 second fade-in ends in InitialFadeDone, which leaves Opening for Mouse
                // or TopLevel.
                _canvasGroup.DOFade(1, 0.5f)
                .OnComplete(InitialFadeDone);
                break;
            case OptionState.Mouse:
                //enter mouse state
                //enable top level bar
                _topLevelBar.SetInteractive(true, false);
                //enable tabs
                _tabContainer.interactable = true;
                //disable panel bar
                _panelBar.SetInteractive(false, false);
                //enable panel
                _panelContainer.interactable = true;
                //make sure top lavel panel is switched on
                TabSelected(m_currentPanelType);
                break;
            case OptionState.TopLevel:
                //enter top level state
                //enable top level bar
                _topLevelBar.SetInteractive(true, false);
                //enable tabs
                _tabContainer.interactable = true;
                
                // Selecting the tab is deferred to the end of the frame through a coroutine rather
                // than done during this state change.
                StartCoroutine(SelectCurrentTabNextFrame());
                break;
            case OptionState.Panel:
                //enter panel state
                //enable panel bar
                _panelBar.SetInteractive(true, false);
                //enable panel
                _panelContainer.interactable = true;
                break;
            case OptionState.Closing:
                // Applies the saved values before fading out. On discard this restores any
                // settings that were previewed live.
                SetOptionsValues();
                
                //enter closing state
                if(_animator)
                {
                    _animator.enabled = false;
                }
                //make sure nothing can be interacted with
                _canvasGroup.DOFade(0, 0.5f)
                .OnComplete(TurnOff);
                // Input is cut off at once, while the fade-out still runs for 0.5 seconds before
                // TurnOff sets Closed.
                _canvasGroup.interactable = false;
                _canvasGroup.blocksRaycasts = false;
                //remove anything that was selected
                EventSystem.current.SetSelectedGameObject(null);
                //call back to the menu that invoked the dialog
                if(m_callBackFunction != null)
                {
                    // The invoking menu is called back immediately, so it regains control while
                    // the fade-out is still playing.
                    m_callBackFunction();
                }
                break;
            case OptionState.TwitchNameEntry:
                // The label's current text is passed as the starting text. When no channel is set,
                // that label holds the translated placeholder.
                _twitchChannelEntry.SwitchOn(NameEntry_Finished,
                    25, _twitchChannelText.text);
                break;
            case OptionState.Resolution:
                _resolutionScreen.SwitchOn(ResolutionScreen_Finished);
                break;
        }
    }
    
//screen transitioning
    
    //called when initial hot load to frontend fade is complete
    void InitialFadeDone()
    {
        // Picks the first interactive state from whichever input device is active once the fade-in
        // ends.
        if(ControlContextManager.Instance.UsingMouseAndKeyboard)
        {
            SetState(OptionState.Mouse);
        }
        else
        {
            //switch to top level
            SetState(OptionState.TopLevel);
        }
    }
    
    /// <summary>
    /// Runs when the fade-out completes. It enters Closed, which has no exit or entry actions, and
    /// then hides the canvas object.
    /// </summary>
    void TurnOff()
    {
        SetState(OptionState.Closed);
        _canvasGroup.gameObject.SetActive(false);
    }

    // called throughout lifetime, to respond to new information
    // about connectivity or streaming availability etc.
    void RefreshStreamingSettings()
    {
        // Returns early while GameGlobals.Instance exists, so the streaming controls keep whatever
        // state they last had.
        if(GameGlobals.Instance)
        {
            return;
        }
        // Both flags come from the service chosen in the list, not from the live connection.
        bool twitch = _serviceList[_currentServiceIndex] == SERVICE_OPTION_TWITCH;
        bool mixer  = _serviceList[_currentServiceIndex] == SERVICE_OPTION_MIXER;

        //twitch channel name
        if(_twitchChannelNameRaw != _twitchChannelName)
        {
            // Runs whenever the raw and normalized names differ. "Abc" becomes "abc" and still
            // differs from its raw form, so this repeats on later calls, but always gives the same
            // result.
            _twitchChannelName = _twitchChannelNameRaw.ToLower().Trim();
            if(_twitchChannelName == String.Empty)
            {
                _twitchChannelText.text = LocalizationManager.GetTranslation("UI_OPTIONS_STREAM_NULL_TWITCH_STREAM");
            }
            else
            {
                _twitchChannelText.text = _twitchChannelName;
            }
        }
        
        //turn off streaming if no connection status
        bool enable = true;
        // The streaming toggle is disabled in only one case: Twitch is chosen, nothing is
        // streaming, and the channel name is empty. Mixer, or Twitch with any name, leaves it
        // enabled.
        if(twitch)
        {
            if(!LiveStreamManager.IsStreaming())
            {
                if(String.IsNullOrEmpty(_twitchChannelName))
                {
                    enable = false;
                }
            }
        }
        _streaming.interactable = enable;
        _streaming.gameObject.SetActive(true);
        
        //turn off service list options if turned on or not enabled
        bool interactable = !_streaming.isOn;
        
        //service list option
        _serviceListButton.interactable = interactable;
        // Service and channel choices lock while the toggle is on; Button_StreamingChanged reads
        // them only at the moment streaming is turned on.
        _serviceListButton.gameObject.SetActive(true);
        
        //twitch channel name option
        _twitchChannelButton.interactable = interactable;
        // The channel button only appears while Twitch is the chosen service.
        _twitchChannelButton.gameObject.SetActive(twitch);
        
        //mixer sign out
        bool has_login_info = LiveStreamMixer.has_login_info();
        // Sign-out appears only with Mixer chosen and login info stored for it.
        _mixerSignOut.gameObject.SetActive(mixer && has_login_info);
        
        //shout rate
        _shoutRateButton.gameObject.SetActive(true);
    }
    
//handle actions
    
    OptionsTab GetTab(OptionPanelType Type)
    {
        // Returns the first tab with the type, or null with a warning. Callers in this class use
        // the result directly, so every type they ask for needs a tab.
        foreach(OptionsTab t in _tabs)
        {
            if(t.m_panelType == Type)
            {
                return t;
            }
        }
        Debug.LogWarning("Couldn't find tab with type " + Type);
        return null;
    }
    
    OptionsPanel GetPanel(OptionPanelType Type)
    {
        // Same lookup as GetTab, over the panels; leaving Panel calls SetVisible on the result
        // directly, so the current panel type needs a matching panel.
        foreach(OptionsPanel p in _panels)
        {
            if(p.m_panelType == Type)
            {
                return p;
            }
        }
        Debug.LogWarning("Couldn't find panel with type " + Type);
        return null;
    }
    
//coroutines

    IEnumerator SelectCurrentTabNextFrame()
    {
        // Waiting until the end of the frame gives the state change time to make the tabs
        // interactive before the tab is selected.
        yield return new WaitForEndOfFrame();
        EventSystem.current.SetSelectedGameObject(GetTab(m_currentPanelType).gameObject);
    }

//resources

    void UpdateSpeakerIcon(Image Icon, int Value)
    {
        // Any value above zero shows the speaker-on icon; 0 or less shows the muted icon.
        if(Value > 0)
        {
            Icon.sprite = _speakerOn;
        }
        else
        {
            Icon.sprite = _speakerOff;
        }
    }
        
//sfx

    void SFX_Select()
    {
        // Plays nothing when there is no AudioManager.
        if(AudioManager.Instance)
        {
            AudioManager.Instance.PlayUISelect();
        }
    }

    public void SFX_Navigation()
    {
        AudioManager.Instance.PlayUINavigation();
    }

//buttons

    public void Button_AcceptChanges()
    {
        // Accepting is only possible from the tab level or the mouse layout, not from inside a
        // panel in gamepad mode.
        if(m_state != OptionState.TopLevel && m_state != OptionState.Mouse)
        {
            return;
        }

        Debug.Log("confirm options");

        if(AudioManager.Instance)
        {
            AudioManager.Instance.PlayUISelect();
        }
        
        //write to save file
        if(_saveOptions.m_AutoAimOnFire != SaveManager.Save.Options.m_AutoAimOnFire
        || _saveOptions.m_Rumble != SaveManager.Save.Options.m_Rumble
        || _saveOptions.m_Screenshake != SaveManager.Save.Options.m_Screenshake
        || _saveOptions.m_Southpaw != SaveManager.Save.Options.m_Southpaw
        || _saveOptions.m_AutoUseHealth != SaveManager.Save.Options.m_AutoUseHealth
        || _saveOptions.m_BossIntros != SaveManager.Save.Options.m_BossIntros
        || _saveOptions.m_SpeechBubbles != SaveManager.Save.Options.m_SpeechBubbles
        || _saveOptions.m_sfx != SaveManager.Save.Options.m_sfx
        || _saveOptions.m_music != SaveManager.Save.Options.m_music
        || _saveOptions.m_Screenflash != SaveManager.Save.Options.m_Screenflash
        || _saveOptions.m_streamServiceType != SaveManager.Save.Options.m_streamServiceType
        || _saveOptions.m_twitchChannelName != SaveManager.Save.Options.m_twitchChannelName
        || _saveOptions.m_shoutRateIndex != SaveManager.Save.Options.m_shoutRateIndex
        || _saveOptions.m_chosenLanguage != SaveManager.Save.Options.m_chosenLanguage
        || _saveOptions.m_P2Controls != SaveManager.Save.Options.m_P2Controls)
        {
            //write to permanent save on disk
            SaveManager.Save.Options.m_AutoAimOnFire = _saveOptions.m_AutoAimOnFire;
            // Each field is copied by hand. A new SaveOptions field must be added to the copy in
            // SwitchOn, to the comparison above and to this list, or it will not persist.
            SaveManager.Save.Options.m_Rumble = _saveOptions.m_Rumble;
            SaveManager.Save.Options.m_Screenshake = _saveOptions.m_Screenshake;
            SaveManager.Save.Options.m_Southpaw = _saveOptions.m_Southpaw;
            SaveManager.Save.Options.m_AutoUseHealth = _saveOptions.m_AutoUseHealth;
            SaveManager.Save.Options.m_BossIntros = _saveOptions.m_BossIntros;
            SaveManager.Save.Options.m_SpeechBubbles = _saveOptions.m_SpeechBubbles;
            SaveManager.Save.Options.m_sfx = _saveOptions.m_sfx;
            SaveManager.Save.Options.m_music = _saveOptions.m_music;
            SaveManager.Save.Options.m_Screenflash = _saveOptions.m_Screenflash;
            SaveManager.Save.Options.m_streamServiceType = _saveOptions.m_streamServiceType;
            SaveManager.Save.Options.m_twitchChannelName = _saveOptions.m_twitchChannelName;
            SaveManager.Save.Options.m_shoutRateIndex = _saveOptions.m_shoutRateIndex;
            SaveManager.Save.Options.m_chosenLanguage = _saveOptions.m_chosenLanguage;
            SaveManager.Save.Options.m_P2Controls = _saveOptions.m_P2Controls;
            
            // A save is requested only when at least one field differs, so closing with no changes
            // skips the write.
            SaveManager.RequestSave(false);
            
            Debug.Log("options have changed");
        }
        
        //switch off
        SetState(OptionState.Closing);
    }

    /// <summary>
    /// Nothing is written to SaveManager. Closing's SetOptionsValues then undoes live previews,
    /// such as southpaw or volume, by reapplying the saved values.
    /// </summary>
    public void Button_DiscardChanges()
    {
        if(m_state != OptionState.TopLevel && m_state != OptionState.Mouse)
        {
            return;
        }
        
        if(AudioManager.Instance)
        {
            AudioManager.Instance.PlayUICancel();
        }
        
        Debug.Log("cancel options");
        
        //switch off
        SetState(OptionState.Closing);
    }

    /// <summary>
    /// Moves gamepad focus from the tabs into the current panel; only valid at the top level.
    /// </summary>
    public void Button_Select()
    {
        if(m_state != OptionState.TopLevel)
        {
            return;
        }

        Debug.Log("select");
        
        //sfx
        SFX_Select();
        
        //switch to panel mode
        SetState(OptionState.Panel);
    }

    /// <summary>
    /// Returns gamepad focus from the panel to the tabs; only valid in the panel state.
    /// </summary>
    public void Button_Back()
    {
        if(m_state != OptionState.Panel)
        {
            return;
        }

        Debug.Log("back");
        
        if(AudioManager.Instance)
        {
            AudioManager.Instance.PlayUICancel();
        }

        //switch to top level mode
        SetState(OptionState.TopLevel);
    }

    /// <summary>
    /// Option handlers work only in Panel or Mouse. They flip the working copy instead of reading
    /// the toggle, so the copy and the toggle must start in sync, which SwitchOn ensures.
    /// </summary>
    public void Button_SetAutoFireOnAim()
    {
        if(m_state != OptionState.Panel && m_state != OptionState.Mouse)
        {
            return;
        }

        _saveOptions.m_AutoAimOnFire = !_saveOptions.m_AutoAimOnFire;

        Debug.Log("m_AutoAimOnFire : " + _saveOptions.m_AutoAimOnFire);

        SFX_Select();
    }
    
    public void Button_SetRumble()
    {
        if(m_state != OptionState.Panel && m_state != OptionState.Mouse)
        {
            return;
        }

        _saveOptions.m_Rumble = !_saveOptions.m_Rumble;

        Debug.Log("m_Rumble : " + _saveOptions.m_Rumble);

        SFX_Select();
    }

    public void Button_SetScreenshake()
    {
        if(m_state != OptionState.Panel && m_state != OptionState.Mouse)
        {
            return;
        }

        _saveOptions.m_Screenshake = !_saveOptions.m_Screenshake;

        Debug.Log("m_Screenshake : " + _saveOptions.m_Screenshake);

        SFX_Select();
    }

    public void Button_SetSouthpaw()
    {
        if(m_state != OptionState.Panel && m_state != OptionState.Mouse)
        {
            return;
        }

        // The southpaw flag is flipped in the working copy, which is what a later accept saves.
        _saveOptions.m_Southpaw = !_saveOptions.m_Southpaw;

        Debug.Log("m_Southpaw : " + _saveOptions.m_Southpaw);

        AWUtils.SetSouthPaw(_saveOptions.m_Southpaw); // apply instantly so we can feel it

        SFX_Select();
    }

    public void Button_SetAutoUseHealth()
    {
        if(m_state != OptionState.Panel && m_state != OptionState.Mouse)
        {
            return;
        }

        _saveOptions.m_AutoUseHealth = !_saveOptions.m_AutoUseHealth;

        Debug.Log("m_AutoUseHealth : " + _saveOptions.m_AutoUseHealth);

        SFX_Select();
    }
    
    public void Button_SetP2Controls()
    {
        if(m_state != OptionState.Panel && m_state != OptionState.Mouse)
        {
            return;
        }

        // Cycles through the enum values. For example, incrementing past Controller2 wraps back to
        // the enum's default value. The new assignment is applied immediately, and Closing's
        // SetOptionsValues reverts it on discard.
        _saveOptions.m_P2Controls++;
        if(_saveOptions.m_P2Controls > P2Controls.Controller2)
        {
            _saveOptions.m_P2Controls = default(P2Controls);
        }
        _p2controls.text = AWUtils.GetTextForControllerAssignment(_saveOptions.m_P2Controls);
        AWUtils.SetUpControllerAssignment(_saveOptions.m_P2Controls);
        
        SFX_Select();
    }

    public void Button_SetBossIntros()
    {
        if(m_state != OptionState.Panel && m_state != OptionState.Mouse)
        {
            return;
        }

        // Cycles through 0, 1 and 2; incrementing 2 gives 3, which wraps to 0.
        _saveOptions.m_BossIntros++;
        if(_saveOptions.m_BossIntros > 2)
        {
            _saveOptions.m_BossIntros = 0;
        }

        Debug.Log("m_BossIntros : " + _saveOptions.m_BossIntros);
        
        _bossIntros.UpdateValue(_saveOptions.m_BossIntros);

        SFX_Select();
    }

    public void Button_SetSpeechBubbles()
    {
        if(m_state != OptionState.Panel && m_state != OptionState.Mouse)
        {
            return;
        }

        _saveOptions.m_SpeechBubbles = !_saveOptions.m_SpeechBubbles;

        Debug.Log("m_SpeechBubbles : " + _saveOptions.m_SpeechBubbles);

        SFX_Select();
    }

    public void Button_SetSFX()
    {
        if(m_state != OptionState.Panel && m_state != OptionState.Mouse)
        {
            return;
        }

        // The slider value is truncated to an int, so 7.8 is stored as 7. The volume is applied
        // immediately as a preview.
        _saveOptions.m_sfx = (int)_sfx.value;
        
        Debug.Log("m_sfx : " + _saveOptions.m_sfx);
        
        UpdateSpeakerIcon(_sfxSpeaker, _saveOptions.m_sfx);
        
        AudioManager.Instance.SetVolumeSFX(_saveOptions.m_sfx);

        SFX_Select();
    }
    
    public void Button_SetMusic()
    {
        if(m_state != OptionState.Panel && m_state != OptionState.Mouse)
        {
            return;
        }

        // Same truncation and live preview as the effects slider, applied to music volume.
        _saveOptions.m_music = (int)_music.value;
        
        Debug.Log("m_music : " + _saveOptions.m_music);

        UpdateSpeakerIcon(_musicSpeaker, _saveOptions.m_music);
        
        AudioManager.Instance.SetVolumeMusic(_saveOptions.m_music);

        SFX_Select();
    }
    
    public void Button_SetScreenflash()
    {
        if(m_state != OptionState.Panel && m_state != OptionState.Mouse)
        {
            return;
        }

        _saveOptions.m_Screenflash = !_saveOptions.m_Screenflash;

        Debug.Log("m_Screenflash : " + _saveOptions.m_Screenflash);

        SFX_Select();
    }

    /// <summary>
    /// Hands control to the resolution screen; ResolutionScreen_Finished brings it back.
    /// </summary>
    public void Button_EnterResolutionScreen()
    {
        if(m_state != OptionState.Panel && m_state != OptionState.Mouse)
        {
            return;
        }

        AudioManager.Instance.PlayUISelect();

        SetState(OptionState.Resolution);
    }

    /// <summary>
    /// Ignored unless the resolution dialog is open. It returns to Mouse or Panel depending on the
    /// active input device.
    /// </summary>
    public void ResolutionScreen_Finished()
    {
        if(m_state != OptionState.Resolution)
        {
            return;
        }

        if(ControlContextManager.Instance.UsingMouseAndKeyboard)
        {
            SetState(OptionState.Mouse);
        }
        else
        {
            SetState(OptionState.Panel);
        }
    }

    /// <summary>
    /// Refreshing first makes sure the channel name is normalized before it is used to connect.
    /// When Twitch is chosen with an empty name, nothing is connected and nothing is recorded.
    /// Turning streaming off disconnects but leaves the saved service type and channel unchanged.
    /// </summary>
    public void Button_StreamingChanged()
    {
        if(m_state != OptionState.Panel && m_state != OptionState.Mouse)
        {
            return;
        }

        RefreshStreamingSettings();
        
        if(_streaming.isOn)
        {
            bool twitch = _serviceList[_currentServiceIndex] == SERVICE_OPTION_TWITCH;
            bool mixer  = _serviceList[_currentServiceIndex] == SERVICE_OPTION_MIXER;
            if(twitch)
            {
                if(!String.IsNullOrEmpty(_twitchChannelName))
                {
                    LiveStreamManager.ConnectTwitch(_twitchChannelName);

                    _saveOptions.m_streamServiceType = (int)LiveStreamService.Twitch;
                    _saveOptions.m_twitchChannelName = _twitchChannelName;

                    Debug.Log("m_streamServiceType : " + _saveOptions.m_streamServiceType);
                    Debug.Log("m_twitchChannelName : " + _saveOptions.m_twitchChannelName);
                }
            }
            else if(mixer)
            {
                LiveStreamManager.ConnectMixer();

                _saveOptions.m_streamServiceType = (int)LiveStreamService.Mixer;

                Debug.Log("m_streamServiceType : " + _saveOptions.m_streamServiceType);
            }
        }
        else
        {
            LiveStreamManager.Disconnect();
        }
        
        // A second refresh is needed because the toggle's new value changes which controls are
        // locked.
        RefreshStreamingSettings();
        
        SFX_Select();
    }

    public void Button_ServiceChanged()
    {
        if(m_state != OptionState.Panel && m_state != OptionState.Mouse)
        {
            return;
        }

        // Wraps to the first entry, so with two services the index alternates 0, 1, 0. Only the
        // shown choice changes here; the service type is saved only when streaming is turned on.
        _currentServiceIndex++;
        if(_currentServiceIndex >= _serviceList.Count)
        {
            _currentServiceIndex = 0;
        }
        _serviceListText.text = _serviceList[_currentServiceIndex];
        
        RefreshStreamingSettings();
        
        SFX_Select();
    }

    public void Button_EnterTwitchChannel()
    {
        if(m_state != OptionState.Panel && m_state != OptionState.Mouse)
        {
            return;
        }

        SetState(OptionState.TwitchNameEntry);
    }

    /// <summary>
    /// Ignored unless the name entry dialog is open. Only the raw text is stored; normalization
    /// happens on the next RefreshStreamingSettings, and the name is saved only when streaming is
    /// turned on with Twitch chosen.
    /// </summary>
    public void NameEntry_Finished()
    {
        if(m_state != OptionState.TwitchNameEntry)
        {
            return;
        }

        _twitchChannelNameRaw = _twitchChannelEntry.EnteredText;

        if(ControlContextManager.Instance.UsingMouseAndKeyboard)
        {
            SetState(OptionState.Mouse);
        }
        else
        {
            SetState(OptionState.Panel);
        }
    }

    /// <summary>
    /// This handler has no state check, so it runs whatever state the screen is in.
    /// </summary>
    public void Button_MixerSignOutClicked()
    {
        LiveStreamMixer.clear_login_info();

        RefreshStreamingSettings();
        
        SFX_Select();
    }

    public void Button_ShoutRateChanged()
    {
        if(m_state != OptionState.Panel && m_state != OptionState.Mouse)
        {
            return;
        }

        // Wraps to the first rate after the last one. The chosen index goes into the working copy,
        // which is saved on accept.
        _currentShoutRateIndex++;
        if(_currentShoutRateIndex >= _shoutRateList.Count)
        {
            _currentShoutRateIndex = 0;
        }
        _shoutRateText.text = _shoutRateList[_currentShoutRateIndex];

        _saveOptions.m_shoutRateIndex = _currentShoutRateIndex;
        Debug.Log("m_shoutRateIndex : " + _saveOptions.m_shoutRateIndex);

        RefreshStreamingSettings();
        
        SFX_Select();
    }

    public void Button_ChangeLanguage()
    {
        if(m_state != OptionState.Panel && m_state != OptionState.Mouse)
        {
            return;
        }

        // Only the working copy changes here. The language actually applied comes from the save,
        // through SetOptionsValues on closing.
        _saveOptions.m_chosenLanguage = LanguageManager.CycleLanguage(_saveOptions.m_chosenLanguage, true);
        _languageText.text = LanguageManager.GetLocalisedLanguageName(_saveOptions.m_chosenLanguage);

        RefreshStreamingSettings();

        SFX_Select();
    }

    /// <summary>
    /// Reached from the Credits tab through TabSelected. It first accepts changes, which saves any
    /// edits and enters Closing, and then asks the first GameManager found, or else a
    /// GameManagerDev, to load the credits scene.
    /// </summary>
    public void Button_Credits()
    {
        if(m_state != OptionState.TopLevel && m_state != OptionState.Mouse)
        {
            return;
        }

        Debug.Log("Pressed credits");

        Button_AcceptChanges();

        GameManager m_instance = FindObjectOfType<GameManager>();

        if(m_instance == null)
        {
            m_instance = FindObjectOfType<GameManagerDev>();
        }

        SFX_Select();
        m_instance.ChangeScene(Scenes.Credits);
    }
}
