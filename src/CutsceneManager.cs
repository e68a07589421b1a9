/*
 * Runs one cutscene at a time through a state machine in which SetState performs each phase's
 * entry work and Update advances the phases that wait on polling. Play stores the cutscene and its
 * callback, then either starts a ghost wipe to black or loads at once. WipeFinished moves the wipe
 * on to loading; the asset loads asynchronously from Resources, is instantiated under
 * m_cutsceneHolder and is played behind an animated ghost mask. SetCutsceneFinished fades the
 * screen out, and Cleanup records the played scenes in the save, destroys the instance and calls
 * the callback. The object also maps actors to colours and picks office artwork from the saved
 * office state.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.SceneManagement;
using System;
using DG.Tweening;
using UnityEngine.EventSystems;
using Rewired;
using Menus;

public class CutsceneManager : MonoBehaviour
{
    /// <summary>
    /// Single live instance that survives scene loads; Awake removes any later copy.
    /// </summary>
    public static CutsceneManager Instance;
    public Animator m_ghostWipeToBlack;
    public Animator m_ghostMask;
    public CanvasGroup m_blackBackgroundCanvasGroup;
    public CanvasGroup m_blackForegroundCanvasGroup;
    public CanvasGroup m_blackBarCanvasGroup;
    public Transform m_cutsceneHolder;
    public CutsceneDialogue m_dialoguePrefab;
    public GameObject m_rewiredPrefab;
    public GameObject m_eventSystemPrefab;
    public CutsceneSkipButton m_cutsceneSkipButton;

    [Space(5), Header("Actor colours"), ArrayElementTitle("actor")]
    public ActorColour[] m_actorColours;

    [Space(5), Header("Office backgrounds ")]
    public UnityEngine.UI.Image[] m_officeBackgrounds;
    public UnityEngine.UI.Image[] m_officeProps;
    public GameObject[] m_officeObjects;

    [Space(10),Header("Debug"),SerializeField]
    private CutsceneManagerState m_state;
    [SerializeField]
    private Cutscenes m_currentCutscene;
    [SerializeField]
    private OfficeBackgroundStates m_debugOfficeBackgroundState;


    private CanvasGroup m_canvasGroup;
    private RectTransform m_ghostMaskTransform;
    private UnityEngine.UI.Mask m_ghostMaskMask;
    private UnityEngine.UI.Image m_blackForegroundImage;
    private CanvasGroup m_ghostWipeToBlackCanvasGroup;
    private CanvasGroup m_ghostMaskCanvasGroup;
    public delegate void OnCutsceneCompleteEvent();
    private ResourceRequest m_resourceRequest;
    private Cutscene m_cutscene;
    /// <summary>
    /// Called once, at the end of Cleanup. It is passed on to Final_Zone_Unlocked_Part_2, so the
    /// caller of Part 1 is notified only after Part 2 ends.
    /// </summary>
    private OnCutsceneCompleteEvent m_callBackFunction;
    /// <summary>
    /// Duration in seconds of the final foreground fade: the cutscene's m_fadeOutSpeed when
    /// positive, otherwise 1.
    /// </summary>
    private float m_finalWipeSpeed = 1f;
    /// <summary>
    /// Countdown used during WipeToBlack. Entering that phase sets it to 3 seconds; if it runs out
    /// before a load starts, Update forces the screen black and loads anyway.
    /// </summary>
    private float m_emergencyFadeTimer = 2f;

    [SerializeField]
    private Cutscenes m_PlayThisCutsceneNow;
    [SerializeField]
    private bool m_resetCutsceneSave;
    [Range(0.01f, 1f), SerializeField]
    private float m_timeScale = 1f;
    [SerializeField]
    private WeekBegin m_weekBeginMenu;

    #region property

    /// <summary>
    /// Set false when a cutscene starts (in WipeToBlack or in Play's no-wipe path) and true during
    /// Cleanup.
    /// </summary>
    public bool CutsceneFinished { get; private set; }

    public bool CutscenePlaying { get { return m_state == CutsceneManagerState.Playing; } }

    /// <summary>
    /// Reads the saved office state when a SaveManager exists; otherwise it uses the inspector
    /// debug value.
    /// </summary>
    public OfficeBackgroundStates OfficeBackgroundState
    {
        get
        {
            if (SaveManager.Instance)
            {
                return SaveManager.Save.Cutscenes.m_officeBackgroundState;
            }
            return m_debugOfficeBackgroundState;
        }
    }

    #endregion
    #region setup
    void Awake()
    {
        if (Instance && Instance != this)
        {
            // The copy is removed at once, so only the first instance ever does any setup.
            DestroyImmediate(gameObject);
            return;
        }
        else
        {
            Instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
    }
	// Use this for initialization
	void Start ()
    {
        // When Rewired is not ready, an input manager and an event system are spawned from prefabs
        // at this object's position.
        if (!Rewired.ReInput.isReady)
        {
            Debug.LogWarning("I think we're running in debug, making a rewired manager");
            Instantiate(m_rewiredPrefab, transform.position, transform.rotation);
            Instantiate(m_eventSystemPrefab, transform.position, transform.rotation);
        }
        m_canvasGroup = GetComponent<CanvasGroup>();
        m_ghostMaskTransform = m_ghostMask.GetComponent<RectTransform>();
        m_ghostMaskCanvasGroup = m_ghostMask.GetComponent<CanvasGroup>();
        m_ghostMaskMask = m_ghostMask.GetComponent<UnityEngine.UI.Mask>();
        m_ghostWipeToBlackCanvasGroup = m_ghostWipeToBlack.GetComponent<CanvasGroup>();
        m_blackForegroundImage = m_blackForegroundCanvasGroup.GetComponent<UnityEngine.UI.Image>();

        // Every overlay starts hidden, and the root canvas does not block clicks until a cutscene
        // starts.
        m_ghostMaskCanvasGroup.alpha = 0;
        m_ghostWipeToBlackCanvasGroup.alpha = 0;
        m_blackBackgroundCanvasGroup.alpha = 0;
        m_blackForegroundCanvasGroup.alpha = 0;
        m_blackBarCanvasGroup.alpha = 0;
        m_canvasGroup.blocksRaycasts = false;
        m_ghostMask.speed = 0.5f;
        // If m_state already holds NotPlaying, SetState returns early and the NotPlaying entry
        // work is skipped.
        SetState(CutsceneManagerState.NotPlaying);
	}
    #endregion
    #region Update
    // Update is called once per frame
    void Update ()
    {
		// The time scale override applies in every phase except NotPlaying.
		if (m_state != CutsceneManagerState.NotPlaying)
        {
            if (Time.timeScale != m_timeScale)
            {
                Time.timeScale = m_timeScale;
            }
        }

        if (m_resetCutsceneSave)
        {
            m_resetCutsceneSave = false;
            if (SaveManager.Instance)
            {
                SaveManager.Save.Cutscenes.m_playedScenes.Clear();
                SaveManager.RequestSave();
            }
        }

        switch (m_state)
        {
            #region playing
            case CutsceneManagerState.NotPlaying:
                {
                    if(m_PlayThisCutsceneNow != Cutscenes.NONE)
                    {
                        Play(m_PlayThisCutsceneNow);
                        m_PlayThisCutsceneNow = Cutscenes.NONE;
                    }
                }
                break;
            case CutsceneManagerState.WipeToBlack:
                // The check on a positive timer makes the fallback fire only once. With the
                // 3-second value set on entry, three seconds of frames in this phase without a
                // load triggers the forced black screen and LoadCutscene.
                if (m_emergencyFadeTimer > 0)
                {
                    m_emergencyFadeTimer -= Time.deltaTime;
                    if (m_emergencyFadeTimer <= 0)
                    {
                        Debug.LogWarning(" Would have been stuck with no ghost fading us out, there ");
                        m_blackBackgroundCanvasGroup.alpha = 1f;
                        m_blackBarCanvasGroup.alpha = 1f;
                        LoadCutscene();
                    }
                }
                break;
            case CutsceneManagerState.LoadingCutscene:
                // Polls the async load. Once it is done, SettingUp instantiates the asset, and on
                // the next frame the cutscene moves to Playing.
                if (m_resourceRequest.isDone)
                {
                    SetState(CutsceneManagerState.SettingUp);
                }
                break;
            case CutsceneManagerState.SettingUp:
                SetState(CutsceneManagerState.Playing);
                break;
            case CutsceneManagerState.Playing:
                break;
            case CutsceneManagerState.WipeToEnd:
                break;
            // Cleanup normally lasts one frame. When Cleanup chains into Part 2, its Play call has
            // already moved the state to LoadingCutscene, so this case is not reached.
            case CutsceneManagerState.Cleanup:
                SetState(CutsceneManagerState.NotPlaying);
                break;
            #endregion
        }
	}

    void LateUpdate()
    {
        if(m_currentCutscene != Cutscenes.NONE)
        {
            // Either axis of the mask scale below 0.01 falls back to scale 1, which avoids
            // dividing by a value at or near zero.
            if (m_ghostMaskTransform.localScale.x < 0.01f || m_ghostMaskTransform.localScale.y < 0.01f)
            {
                m_cutsceneHolder.localScale = Vector3.one;
            }

            else
            {
                // Counter-scales the content by the inverse of the ghost mask's scale so it keeps
                // its size while the mask animates. For example, a mask scale of (0.5, 0.25) gives
                // the holder (2, 4, 1).
                m_cutsceneHolder.localScale = new Vector3(1 / m_ghostMaskTransform.localScale.x, 1 / m_ghostMaskTransform.localScale.y, 1f);
            }
        }
    }

    #endregion
    #region externalControl
    /// <summary>
    /// Returns false when a cutscene is in progress or the save already lists this one. Cleanup
    /// counts as free so the chained Part 2 can start from inside cleanup. Without the wipe, this
    /// method does the two things the WipeToBlack entry would do (block clicks and clear
    /// CutsceneFinished), and it has no emergency timer.
    /// </summary>
    public bool Play(Cutscenes cutscene, OnCutsceneCompleteEvent CutsceneCompleteCallBackFunction = null, bool DoWipeToBlack = true)
    {
        if(m_state != CutsceneManagerState.NotPlaying && m_state != CutsceneManagerState.Cleanup)
        {
            Debug.Log("Currently playing cutscene " + m_currentCutscene + " when you requested " + cutscene);
            return false;
        }

        if (HasCutscenePlayed(cutscene)) {
            return false;
        }

        m_callBackFunction = CutsceneCompleteCallBackFunction;
        m_currentCutscene = cutscene;

        if (DoWipeToBlack)
        {
            SetState(CutsceneManagerState.WipeToBlack);
        }
        else
        {
            m_canvasGroup.blocksRaycasts = true;
            CutsceneFinished = false;
            LoadCutscene();
        }
        return true;
    }

    /// <summary>
    /// Does different work depending on the phase. During WipeToBlack it fades the black background
    /// in over 0.5 s and then loads. During Playing it turns off the mask so the whole cutscene
    /// shows, ends the loading-screen fade, and disables the week-begin movie once; clearing the
    /// reference keeps that from happening again.
    /// </summary>
    public void WipeFinished()
    {
        if (m_state == CutsceneManagerState.WipeToBlack)
        {
            m_blackBackgroundCanvasGroup.DOFade(1, 0.5f).OnComplete(LoadCutscene);
        }
        if (m_state == CutsceneManagerState.Playing)
        {
            m_ghostMaskMask.enabled = false;
            if (SimpleLoadingScreen.Instance) {
                SimpleLoadingScreen.Instance.EndFade();
            }

            if(m_weekBeginMenu != null)
			{
                m_weekBeginMenu.DisableMovieRenderer();
                m_weekBeginMenu = null;
            }
        }
    }

    /// <summary>
    /// Only a playing cutscene reacts, so repeated skip requests during the end fade do not restart
    /// it.
    /// </summary>
    public void SetCutsceneFinished()
    {
        if (m_state == CutsceneManagerState.Playing)
        {
            SetState(CutsceneManagerState.WipeToEnd);
        }
    }
    #endregion
    #region LevelActorColours
    /// <summary>
    /// Linear search in which the first matching entry wins; an actor with no entry gets white and
    /// a warning.
    /// </summary>
    public Color GetColourForActor(CutsceneElements element)
    {
        foreach (ActorColour ac in m_actorColours)
        {
            if (ac.actor == element)
            {
                return ac.colour;
            }
        }
        Debug.LogWarning("No colour found for actor " + element);
        return Color.white;
    }

    #endregion
    #region setJustCutscene
    public CutsceneDialogue CreateDialogue(Transform anchorTransform)
    {
        // The dialogue is created at the anchor's position and rotation but is not parented to it.
        CutsceneDialogue dialogueHolder = Instantiate(m_dialoguePrefab, anchorTransform.position, anchorTransform.rotation);

        return dialogueHolder;
    }
    #endregion
    #region OfficeBackgroundState

    /// <summary>
    /// Moves the saved state only forward in enum order. It does nothing when there is no
    /// SaveManager.
    /// </summary>
    public void AdvanceOfficeBackgroundStateTo(OfficeBackgroundStates newState)
    {
        if (SaveManager.Instance && SaveManager.Save.Cutscenes.m_officeBackgroundState < newState)
        {
            SaveManager.Save.Cutscenes.m_officeBackgroundState = newState;
        }
    }

    /// <summary>
    /// Writes any value, including a lower one, and logs a warning when the state goes backwards.
    /// </summary>
    public void SetOfficeBackgroundState(OfficeBackgroundStates newState)
    {
        if (SaveManager.Instance)
        {
            if (SaveManager.Save.Cutscenes.m_officeBackgroundState > newState)
            {
                Debug.LogWarning("Office background state is regressing from " + SaveManager.Save.Cutscenes.m_officeBackgroundState + " to " + newState);
            }
            SaveManager.Save.Cutscenes.m_officeBackgroundState = newState;
        }
    }

    /// <summary>
    /// Wrecked uses index 1 and every other state uses index 0, so the array needs at least two
    /// entries.
    /// </summary>
    public UnityEngine.UI.Image GetCurrentOfficeBackground()
    {
        switch (OfficeBackgroundState)
        {
            case OfficeBackgroundStates.Wrecked:
                return m_officeBackgrounds[1];
            default:
                return m_officeBackgrounds[0];
        }
    }
    public GameObject GetCurrentOfficeProp()
    {
        switch (OfficeBackgroundState)
        {
            case OfficeBackgroundStates.Acullt2:
                // Props follow enum order: Standard uses index 0, Acullt2 to Acullt5 use 1 to 4, and
                // Wrecked has none.
                return m_officeProps[1].gameObject;
            case OfficeBackgroundStates.Acullt3:
                return m_officeProps[2].gameObject;
            case OfficeBackgroundStates.Acullt4:
                return m_officeProps[3].gameObject;
            case OfficeBackgroundStates.Acullt5:
                return m_officeProps[4].gameObject;
            case OfficeBackgroundStates.Wrecked:
                return null;
            default:
                return m_officeProps[0].gameObject;
        }
    }

    /// <summary>
    /// Only the Wrecked state has an extra object; every other state returns null and so has none.
    /// </summary>
    public GameObject GetCurrentOfficeObject()
    {
        switch (OfficeBackgroundState)
        {
            case OfficeBackgroundStates.Wrecked:
                return m_officeObjects[0];
            default: 
                return null;
        }
    }
    #endregion
    #region private

    /// <summary>
    /// Without a SaveManager or a loaded save this returns false, so Play will start the same
    /// cutscene again.
    /// </summary>
    public bool HasCutscenePlayed(Cutscenes cutscene)
    {
        if (SaveManager.Instance && SaveManager.Save != null && SaveManager.Save.Cutscenes.m_playedScenes.Contains(cutscene))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Held until WipeFinished is called during Playing, which disables the menu's movie renderer
    /// and then drops the reference.
    /// </summary>
    public void SetWeekBeginMenu(WeekBegin menu)
    {
        m_weekBeginMenu = menu;
    }
    #endregion
    #region LegacyCutsceneCode

    void SetState(CutsceneManagerState newState)
    {
        if(newState == m_state)
        {
            return;
        }
        m_state = newState;
        Debug.Log("Cutscene manager: " + m_state);
        switch (newState)
        {
            case CutsceneManagerState.NotPlaying:
                m_currentCutscene = Cutscenes.NONE;              
                m_cutsceneSkipButton.Reset();
                break;
            case CutsceneManagerState.WipeToBlack:
                // Blocks clicks through the root canvas and starts the full-screen ghost wipe from
                // its visible state.
                m_canvasGroup.blocksRaycasts = true;
                m_emergencyFadeTimer = 3f;
                CutsceneFinished = false;
                m_ghostWipeToBlackCanvasGroup.alpha = 1f;
                m_ghostWipeToBlack.enabled = true;
                m_ghostWipeToBlack.Play("ScreenWipeGhost");
                break;
            case CutsceneManagerState.LoadingCutscene:
                // Hides the wipe ghost and resets its animation, shows the black bar, and starts
                // loading the prefab named after the enum. For example, Month_Failed_1 loads
                // "Cutscenes/Month_Failed_1".
                m_ghostWipeToBlackCanvasGroup.alpha = 0;
                m_ghostWipeToBlack.enabled = true;
                m_ghostWipeToBlack.Play("ScreenWipeReset");
                m_blackBarCanvasGroup.alpha = 1;
                m_resourceRequest = Resources.LoadAsync("Cutscenes/" + m_currentCutscene.ToString());

                if (AudioManager.Instance) {
                    // The two month-failed cutscenes stop the music; every other cutscene switches
                    // to the menu playlist.
                    if(m_currentCutscene == Cutscenes.Month_Failed_1 || m_currentCutscene == Cutscenes.Month_Failed_Without_Reaching_End) {
                        AudioManager.Instance.StopMusic();
                    }
                    else {
                        AudioManager.Instance.StartPlaying(AudioManager.Playlists.PL_Menu);
                    }

                }

                break;
            case CutsceneManagerState.SettingUp:
                // The loaded asset is cast to GameObject, instantiated at the world origin,
                // parented under the holder, and its Cutscene component is cached for the later
                // phases.
                GameObject go = Instantiate(m_resourceRequest.asset, Vector3.zero, transform.rotation) as GameObject;
                go.transform.SetParent(m_cutsceneHolder);
                go.SetActive(true);
                m_cutscene = go.GetComponent<Cutscene>();

                break;
            case CutsceneManagerState.Playing:
                // The ghost mask is shown and its animation restarts from the beginning while the
                // cutscene content starts, and from here the skip button accepts input.
                m_ghostMaskCanvasGroup.alpha = 1;
                m_ghostMask.enabled = true;
                m_ghostMask.Play("ScreenWipeGhostNoTranslate", -1, 0);
                m_cutscene.Play();
                m_cutsceneSkipButton.SetInteractive(true);
                m_canvasGroup.interactable = true;
                break;
            case CutsceneManagerState.WipeToEnd:
                // Input is shut off and cutscene audio is stopped before the foreground fades in.
                // A fade colour with zero alpha falls back to opaque black; for example,
                // m_fadeOutSpeed 0 gives a 1-second black fade, after which CleanUpNow enters
                // Cleanup.
                m_cutsceneSkipButton.SetInteractive(false);
                m_canvasGroup.interactable = false;
                m_cutscene.CleanUpAllAudio();
                if(m_cutscene.m_fadeOutColour.a > 0)
                {
                    m_blackForegroundImage.color = m_cutscene.m_fadeOutColour;
                }
                else
                {
                    m_blackForegroundImage.color = Color.black;
                }
                if (m_cutscene.m_fadeOutSpeed > 0)
                {
                    m_finalWipeSpeed = m_cutscene.m_fadeOutSpeed;
                }
                else
                {
                    m_finalWipeSpeed = 1;
                }
                m_blackForegroundCanvasGroup.DOFade(1, m_finalWipeSpeed).OnComplete(CleanUpNow);
                break;
            case CutsceneManagerState.Cleanup:
                // Part 1 is neither saved nor unhidden here: the black layers and click blocking
                // stay up so Part 2 can follow straight away.
                if(m_currentCutscene != Cutscenes.Final_Zone_Unlocked_Part_1)
                {
                    if (SaveManager.Instance)
                    {
                        SaveManager.Save.Cutscenes.m_playedScenes.Add(m_currentCutscene);
                        // Each extra scene listed by the cutscene is added only if it is missing,
                        // so running this more than once leaves no duplicates.
                        if (m_cutscene.m_scenesToMarkDone.Length > 0)
                        {
                            for (int i = 0; i < m_cutscene.m_scenesToMarkDone.Length; i++)
                            {
                                if (!SaveManager.Save.Cutscenes.m_playedScenes.Contains(m_cutscene.m_scenesToMarkDone[i]))
                                {
                                    SaveManager.Save.Cutscenes.m_playedScenes.Add(m_cutscene.m_scenesToMarkDone[i]);
                                }
                            }
                        }
                        SaveManager.RequestSave(true);
                    }
                    m_blackBackgroundCanvasGroup.alpha = 0;
                    m_blackBarCanvasGroup.alpha = 0;                
                    m_canvasGroup.blocksRaycasts = false;
                }

                // The foreground fades away over 0.5 s while both ghost animators return to their
                // reset state and are hidden, ready for the next Play.
                m_blackForegroundCanvasGroup.DOFade(0, 0.5f);
                m_ghostMask.Play("ScreenWipeReset");
                m_ghostMaskCanvasGroup.alpha = 0;
                m_ghostMaskMask.enabled = true;
                m_ghostWipeToBlack.enabled = true;
                m_ghostWipeToBlack.Play("ScreenWipeReset");
                m_ghostWipeToBlackCanvasGroup.alpha = 0;
                if (m_cutscene != null)
                {
                    Destroy(m_cutscene.gameObject);
                }
                // The skip button is reset before the callback, so callers see a finished, idle
                // skip prompt.
                CutsceneFinished = true;
                m_cutsceneSkipButton.Reset();

                if (m_currentCutscene == Cutscenes.Final_Zone_Unlocked_Part_1)
                {
                    // Part 2 plays without a wipe and reuses the stored callback.
                    Play(Cutscenes.Final_Zone_Unlocked_Part_2, m_callBackFunction,false);
                }
                else
                {
                    // NONE is set before the callback runs, so a callback that calls Play sees an
                    // idle manager.
                    m_currentCutscene = Cutscenes.NONE;

                    if (m_callBackFunction != null)
                    {
                        m_callBackFunction();
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Takes no arguments, so it can serve as a tween OnComplete callback.
    /// </summary>
    void LoadCutscene()
    {
        SetState(CutsceneManagerState.LoadingCutscene);
    }

    void CleanUpNow()
    {
        SetState(CutsceneManagerState.Cleanup);
    }
    #endregion
}
