/*
 * Achievements wait in two parallel queues, one of terms and one of icons. AchievementTriggered
 * fills them, and Update drains them one pair at a time. Update runs a cycle on a single unscaled
 * timer: it idles until something waits, fades the canvas group in, holds it, fades it out, then
 * idles again. Other code reaches the ticker through the Instance set in Awake.
 */
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Pops up each achievement earned with its name and icon; achievements earned together wait
/// their turn.
/// </summary>
public class AchievementTicker : MonoBehaviour
{
    public static AchievementTicker Instance;

    public Localize m_title;
    public Image m_icon;
    public float m_fadeTime = 0.5f;
    public float m_showTime = 3.0f;

    [Header("Debug")]
    [SerializeField]
    private FadeState m_fadeState;

    private float m_timer;
    private CanvasGroup m_canvasGroup;
    /// <summary>
    /// Kept in step with m_waitingIcons, because both are enqueued and dequeued together, so the
    /// nth term goes with the nth icon.
    /// </summary>
    private Queue<string> m_waitingTerms = new Queue<string>();
    private Queue<Sprite> m_waitingIcons = new Queue<Sprite>();

    public enum FadeState { None, In, Showing, Out };

    private void Awake()
    {
        // A second ticker removes itself at once, so Instance keeps pointing at the first one.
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
        // Starts hidden and lets clicks pass through, since it is only a notice.
        m_canvasGroup.alpha = 0.0f;
        m_canvasGroup.blocksRaycasts = false;
        m_canvasGroup.interactable = false;
        m_fadeState = FadeState.None;
    }

    private void Update()
    {
        // Unscaled, so achievements earned in a paused menu still show.
        m_timer += Time.unscaledDeltaTime;
        switch (m_fadeState)
        {
            case FadeState.None:
                if (m_waitingTerms.Count > 0)
                {
                    m_title.Term = m_waitingTerms.Dequeue();
                    m_icon.sprite = m_waitingIcons.Dequeue();
                    // Resetting the timer makes the fade-in start from alpha 0.
                    m_timer = 0;
                    m_fadeState = FadeState.In;
                }
                break;

            case FadeState.In:
                // With the default 0.5 s fade, 0.25 s in gives alpha 0.5; the clamp stops alpha
                // going past 1 on a long frame.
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
                // Mirrors the fade-in, so with the default 0.5 s fade the alpha is 0.5 after 0.25
                // s.
                m_canvasGroup.alpha = 1.0f - Mathf.Clamp(m_timer / m_fadeTime, 0.0f, 1.0f);
                if (m_timer >= m_fadeTime)
                {
                    m_canvasGroup.alpha = 0.0f;
                    // Back to None, so the next waiting achievement starts on a later frame.
                    m_fadeState = FadeState.None;
                }
                break;
        }
    }

    /// <summary>
    /// term is the localisation term of the message, e.g. "ACHIEVEMENT_" plus the name.
    /// </summary>
    public void AchievementTriggered(string term, Sprite icon)
    {
        m_waitingTerms.Enqueue(term);
        m_waitingIcons.Enqueue(icon);
    }
}
