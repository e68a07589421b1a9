/*
 * Pops the job-start banner in with a scale and fade, counts up how long it has been shown and
 * fades it out once SHOW_TIME seconds pass. Update runs that clock and, on entering or leaving any
 * menu, pauses or resumes the tweens on both the transform and the canvas group once per change.
 * SwitchOn and SwitchOff share m_on, so a repeated call in the same state does nothing.
 */
using UnityEngine;
using DG.Tweening;

/// <summary>
/// The banner shown as the player steps out of the elevator at the start of a job; it goes after a
/// spell, and its clock and tweens stand still in menus.
/// </summary>
public class JobStartedHUD : MonoBehaviour
{
    public static JobStartedHUD Instance;

    private const float SHOW_TIME = 6.0f;

    private CanvasGroup m_canvasGroup;
    private bool m_on;
    private float m_onTime;
    private bool m_paused;

    private void Awake()
    {
        // A second copy destroys itself at once, so Instance stays on the first one to wake.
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
    }

    private void Update()
    {
        if (GameGlobals.Instance.InAnyMenu())
        {
            if (m_paused == false)
            {
                transform.DOPause();
                m_canvasGroup.DOPause();
            }
            m_paused = true;
            // Returning here also stops m_onTime, so time spent in menus doesn't count towards
            // SHOW_TIME.
            return;
        }
        else if (m_paused == true)
        {
            transform.DOPlay();
            m_canvasGroup.DOPlay();
            m_paused = false;
        }

        if (m_on == true)
        {
            m_onTime += Time.deltaTime;
            if (m_onTime >= SHOW_TIME)
            {
                SwitchOff(false);
            }
        }
    }

    public void SwitchOn(bool Immediate)
    {
        // Ignored while already shown.
        if (m_on == true)
        {
            return;
        }

        m_on = true;
        m_onTime = 0.0f;

        m_canvasGroup.DOKill();
        transform.DOKill();

        if (Immediate)
        {
            transform.localScale = Vector3.one;
            m_canvasGroup.alpha = 1.0f;
        }
        else
        {
            transform.localScale = Vector3.zero;
            transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutElastic);
            m_canvasGroup.DOFade(1.0f, 0.15f).SetEase(Ease.Linear);
        }
    }

    public void SwitchOff(bool Immediate)
    {
        if (m_on == true)
        {
            m_on = false;

            m_canvasGroup.DOKill();
            // Only alpha fades; the scale stays as it was, and Immediate runs a zero-length fade
            // rather than setting alpha directly.
            m_canvasGroup.DOFade(0.0f, Immediate ? 0.0f : 1.0f);
        }
    }
}
