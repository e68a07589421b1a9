/*
 * Shows an animated icon while a save runs, using a small state machine driven by unscaled time.
 * StartSave fades the icon in, and it stays at full alpha for at least one second and until
 * EndSave has been called. It then fades out and hands the loading screen its own icon back. The
 * object persists across scene loads.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

// Show a little progress icon when saving the game
public class SaveIcon : MonoBehaviour
{
    public static SaveIcon Instance;

    public float m_FadeTime;

    [Header("Debug")]
    [SerializeField]
    private FadeState m_fadeState;

    [SerializeField]
    private bool m_saveFinished;

    [SerializeField]
    private float m_shownTimer;

    private float m_currentFade;

    private CanvasGroup m_CanvasGroup;

    /// <summary>
    /// None means hidden, In and Out are fades lasting m_FadeTime, and Showing holds the icon at
    /// full alpha.
    /// </summary>
    public enum FadeState { None, In, Showing, Out };

    private Animator m_Animator;

    private const float MIN_TIME_TO_SHOW_ICON = 1.0f;

    private void Awake()
    {
        // Setup singleton
        if (Instance != null && Instance != this)
        {
            DestroyImmediate(gameObject);
        }
        else
        {
            Instance = this;
        }
    }

    private void Start()
    {
        DontDestroyOnLoad(gameObject);

        m_CanvasGroup = GetComponent<CanvasGroup>();
        m_CanvasGroup.alpha = 0.0f;
        m_CanvasGroup.blocksRaycasts = false;
        m_CanvasGroup.interactable = false;

        m_Animator = GetComponentInChildren<Animator>();
        m_Animator.gameObject.SetActive(false);
        // With the state set to None, Update makes no changes until StartSave sets the fade to
        // zero.
        m_currentFade = -1;
        m_fadeState = FadeState.None;
    }

    private void Update()
    {
        switch (m_fadeState)
        {
            case FadeState.In:
                m_currentFade += Time.unscaledDeltaTime;
                // Clamping keeps alpha within 0 to 1 when a frame overshoots; with m_FadeTime 0.5
                // and m_currentFade 0.6, alpha stays at 1.
                m_CanvasGroup.alpha = Mathf.Lerp(0.0f, 1.0f, Mathf.Clamp(m_currentFade / m_FadeTime, 0.0f, 1.0f));
                if (m_currentFade >= m_FadeTime)
                {
                    m_shownTimer = 0;
                    m_fadeState = FadeState.Showing;
                }
                break;

            case FadeState.Showing:
                m_shownTimer += Time.unscaledDeltaTime;
                // Both conditions are needed. A save finishing in 0.2 seconds still leaves the
                // icon up for a full second, and a slow save keeps it up for as long as it takes.
                if (m_shownTimer >= MIN_TIME_TO_SHOW_ICON &&
                    m_saveFinished)
                {
                    m_currentFade = 0;
                    m_fadeState = FadeState.Out;
                }
                break;

            case FadeState.Out:
                m_currentFade += Time.unscaledDeltaTime;
                m_CanvasGroup.alpha = Mathf.Lerp(1.0f, 0.0f, Mathf.Clamp(m_currentFade / m_FadeTime, 0.0f, 1.0f));
                if (m_currentFade >= m_FadeTime)
                {
                    m_fadeState = FadeState.None;
                    m_CanvasGroup.alpha = 0.0f;
                    m_Animator.gameObject.SetActive(false);

                    // Give back the save icon to the loading screen if there is one
                    if (SimpleLoadingScreen.Instance)
                    {
                        SimpleLoadingScreen.Instance.ShowIcon(true);
                    }
                }
                break;
        }
    }

    public void StartSave()
    {
        m_saveFinished = false;

        // A new save during fade-in or while showing only restarts the minimum display time. One
        // arriving during fade-out falls through, so the alpha jumps back to zero and fades in
        // again.
        if (m_fadeState == FadeState.In ||
            m_fadeState == FadeState.Showing)
        {
            m_shownTimer = 0;
            return;
        }

        m_Animator.gameObject.SetActive(true);
        m_Animator.Play("SaveIcon");

        m_shownTimer = 0;
        m_currentFade = 0;
        m_fadeState = FadeState.In;

        // Make sure we show it, if not use the main game save icon
        if (SimpleLoadingScreen.Instance)
        {
            SimpleLoadingScreen.Instance.ShowIcon(false);
        }
    }

    public void EndSave()
    {
        // Only marks the save as complete; the fade-out starts in Update once the minimum display
        // time has also passed.
        m_saveFinished = true;
    }
}
