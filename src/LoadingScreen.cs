/*
 * Shows the loading screen between the menu and gameplay and survives the scene change. It is a
 * singleton: a second instance destroys itself in Awake. GenerateNewLoadingScreen fills the job
 * title and a random tip and chooses between the standard van scene and the ghost-world portal
 * scene. StartLoadingGame starts the animation and the scene load. The van callbacks and
 * GameGlobalsIsFinished then move the animation on, and TurnOff fades or transitions out. The
 * object destroys itself once its camera is switched off.
 */
using System.Collections.Generic;
using UnityEngine;
using CameraTransitions;
using UnityEngine.SceneManagement;

using TMPro;

using DG.Tweening;

public class LoadingScreen : Manager.GameSceneBase
{
    public static LoadingScreen Instance;

    [Space(5.0f)]
    [Header("Handles")] 
    public CanvasGroup _canvasGroup;
    public TextMeshProUGUI loadingMessage;
    public TextMeshProUGUI loadingMessageShadow;
    public UnityEngine.UI.Image background;

    public I2.Loc.Localize _tipLocaliser;

    public CameraTransitions.CameraTransitionsAssistant _cameraTransitionAssistant;

    public LoadingVanAnimation _vanAnimation;

    public Camera _camera;

    public Animator _skyAnimator;

    public Animator _ghostAnimator;

    public GameObject _standardLoading;
    public GameObject _ghostWorldLoading;

    public LoadingVanAnimation _ghostWorldAnimation;

    [Space(5.0f)]
    [Header("Values")]
    public float m_nightTransitionTime;

    [Space(10.0f)]
    [Header("Debug")]
    [SerializeField] private bool m_dontActuallyLoad;

    [SerializeField] private bool m_doGhostWorld;
    [SerializeField] private bool m_loadingComplete;

    private float _loadingProgress;

    private bool _loading;

    private LoadingParallaxObject[] _parallaxObjects;

    public bool IsLoadingComplete
    {
        get
        {
            return m_loadingComplete;
        }
    }

    public override void Awake()
    {
        base.Awake();

        // base.Awake runs before this check, so a duplicate still gets the base setup before it is
        // destroyed.
        if (Instance && Instance != this)
        {
            DestroyImmediate(gameObject);

            return;
        }
        else
        {
            Instance = this;
        }
    }

    void Start()
    {
        System.GC.Collect();

        // Keeping the object across scene loads is what lets it stay visible while GameManager
        // switches to the play scene.
        DontDestroyOnLoad(gameObject);

        _canvasGroup.alpha = 0.0f;

        _parallaxObjects = GetComponentsInChildren<LoadingParallaxObject>();
        GenerateNewLoadingScreen();
    }

    // Update is called once per frame
    void Update()
    {
        if(_loading)
        {
            _loadingProgress += Time.deltaTime;

            // The camera being switched off signals that the transition is finished. The screen
            // then removes itself.
            if(!_camera.gameObject.activeSelf)
            {
                Deactivate();
            }
        }
    }

    private void Deactivate()
    {
        Debug.Log("Loading screen is going now, bye");
        Destroy(gameObject);
    }

    public void GenerateNewLoadingScreen()
    {
        Debug.Log("new loading screen");

        if (AudioManager.Instance)
        {
            AudioManager.Instance.StartPlaying(AudioManager.Playlists.PL_Loading);
        }

        // This localisation key is the title used when no job has been set up.
        string jobName = "JOBNAME_OFFICE_00";

        if(SharedState.GameSetup.jobParams != null)
        {
            jobName = SharedState.GameSetup.jobParams.Name;
            // The ghost flag is only changed when job parameters exist; otherwise it keeps its
            // inspector value.
            m_doGhostWorld = SharedState.GameSetup.jobParams.Environment == JobEnvironment.Ghost; //ghost world
        }

        loadingMessage.text = "\"" + I2.Loc.LocalizationManager.GetTranslation(jobName) + "\"";
        loadingMessageShadow.text = loadingMessage.text;

        List<string> tipIds = new List<string>();

        int i = 0;
        string tipId = string.Empty;
        string tip = string.Empty;

        // Checks tip keys TIP_00 to TIP_19 (for example i = 5 gives TIP_05) and keeps only those
        // whose translation is not empty.
        for (; i < 20; ++i)
        {
            tipId = "TIP_" + i.ToString("00");
            tip = I2.Loc.LocalizationManager.GetTranslation(tipId);

            if (tip != null && tip != string.Empty)
            {
                tipIds.Add(tipId);
            }
        }

        _tipLocaliser.Term = tipIds[Random.Range(0, tipIds.Count)];

        _loadingProgress = 0.0f;
        _loading = true;

        _canvasGroup.alpha = 1;

        // Exactly one of the two loading scenes is active. StartLoadingGame and
        // GameGlobalsIsFinished use activeSelf to know which animation to drive.
        _standardLoading.SetActive(!m_doGhostWorld);
        _ghostWorldLoading.SetActive(m_doGhostWorld);

        _ghostAnimator.enabled = true;
        _ghostAnimator.Play("ScreenWipeGhostReverse", -1, 0.0f);

        if(SharedState.GameSetup.jobParams != null)
        {
            SteamRichPresence.Instance.UpdatePresenceOnJob(SharedState.GameSetup.jobParams.Environment);
        }
    }

    public void TurnOff()
    {
        System.GC.Collect();

        if(_cameraTransitionAssistant)
        {
            // With a transition assistant, teardown happens when Update sees the camera switched
            // off, rather than through the fade callback.
            _cameraTransitionAssistant.ExecuteTransition();
        }
        else
        {
            _canvasGroup.DOFade(0.0f, 0.5f).OnComplete(Deactivate);
        }
    }

    public void StartLoadingGame()
    {
        if(_standardLoading.activeSelf)
        {
            _vanAnimation.StartAnimation();
        }

        if (_ghostWorldLoading.activeSelf)
        {
            _ghostWorldAnimation.StartPortal();
        }

        if (!m_dontActuallyLoad)
        {
            // The debug flag lets the animation play without leaving the current scene.
            GameManager.ChangeScene(Manager.Scenes.PlayGame);
        }
    }

    /// <summary>
    /// Switches every parallax layer and the sky to night over m_nightTransitionTime.
    /// </summary>
    public void VanReachedMiddle()
    { 
        foreach(LoadingParallaxObject parallaxObject in _parallaxObjects)
        {
            parallaxObject.TriggerNight(m_nightTransitionTime);
        }

        _skyAnimator.Play("Sky", -1, 0.0f);
    }

    public void VanExited()
    {
        Debug.Log("Van has exited");

        if(GameGlobals.Instance)
        {
            GameGlobals.Instance.LoadingScreenFinished();
        }
    }

    public void GameGlobalsIsFinished()
    {
        Debug.Log("Gameglobals is finished");
        // IsLoadingComplete becomes true only here. In the ghost scene the portal's closing
        // animation starts at the same time.
        m_loadingComplete = true;

        if (_ghostWorldLoading.activeSelf)
        {
            _ghostWorldAnimation.EndPortal();
        }
    }
}
