using UnityEngine;

/// <summary>
/// Pops up a challenge card when a challenge moves on, one challenge at a time: while a card is on
/// screen further updates are refused.
/// </summary>
public class ChallengeTicker : MonoBehaviour
{
    public static ChallengeTicker Instance;

    public SimpleChallengeInfo m_challengeInfo;
    public float m_fadeTime = 0.5f;
    public float m_showTime = 3.0f;

    [Header("Debug")]
    [SerializeField]
    private FadeState m_fadeState;

    private float m_timer;
    private CanvasGroup m_canvasGroup;

    public enum FadeState { None, In, Showing, Out };

    private void Awake()
    {
        if (Instance && Instance != this)
        {
            DestroyImmediate(gameObject);
            return;
        }
        Instance = this;
    }

    private void Start()
    {
        m_canvasGroup = GetComponent<CanvasGroup>();
        m_canvasGroup.alpha = 0.0f;
        m_canvasGroup.blocksRaycasts = false;
        m_canvasGroup.interactable = false;
        m_fadeState = FadeState.None;
    }

    private void Update()
    {
        // Unscaled, so the card still leaves while the game is paused.
        m_timer += Time.unscaledDeltaTime;
        switch (m_fadeState)
        {
            case FadeState.In:
                m_canvasGroup.alpha = Mathf.Clamp(m_timer / m_fadeTime, 0.0f, 1.0f);
                if (m_timer >= m_fadeTime)
                {
                    m_timer = 0;
                    m_fadeState = FadeState.Showing;
                }
                break;

            case FadeState.Showing:
                if (m_timer >= m_showTime)
                {
                    m_timer = 0;
                    m_fadeState = FadeState.Out;
                }
                break;

            case FadeState.Out:
                m_canvasGroup.alpha = 1.0f - Mathf.Clamp(m_timer / m_fadeTime, 0.0f, 1.0f);
                if (m_timer >= m_fadeTime)
                {
                    m_canvasGroup.alpha = 0.0f;
                    m_fadeState = FadeState.None;
                }
                break;
        }
    }

    /// <summary>
    /// Shows the challenge and answers true, or answers false while another card is still shown.
    /// </summary>
    public bool ChallengeUpdated(Challenge challenge)
    {
        if (m_fadeState != FadeState.None)
        {
            return false;
        }

        m_challengeInfo.ChallengeUpdated(challenge, false);
        m_timer = 0;
        m_fadeState = FadeState.In;
        return true;
    }
}
