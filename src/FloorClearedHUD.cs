/*
 * Shows a banner saying the floor's exit is open, with one message for a middle floor and another
 * for the last. SwitchOn scales and fades it in after a one-second delay, and Update fades it out
 * once it has been shown for SHOW_TIME seconds. While any menu is open, its tweens are paused and
 * its clock stops.
 */
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Says the floor's exit is open: one message for a floor with another above it, another for the
/// last floor. It goes after a spell or when the next floor starts.
/// </summary>
public class FloorClearedHUD : MonoBehaviour
{
    public static FloorClearedHUD Instance;

    private const float SHOW_TIME = 6.0f;

    [Header("Handles")]
    public GameObject m_floorClearedMessage;
    public GameObject m_jobClearedMessage;

    private CanvasGroup m_canvasGroup;
    private bool m_on;
    /// <summary>
    /// Seconds shown since the last SwitchOn, not counting time spent in menus.
    /// </summary>
    private float m_onTime;
    private bool m_paused;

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
    }

    private void Update()
    {
        // Returning early here also keeps m_onTime still, so time spent in a menu does not count
        // toward SHOW_TIME.
        if (GameGlobals.Instance.InAnyMenu())
        {
            if (m_paused == false)
            {
                transform.DOPause();
                m_canvasGroup.DOPause();
            }
            m_paused = true;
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

    public void SwitchOn(bool LastFloor)
    {
        m_floorClearedMessage.SetActive(!LastFloor);
        m_jobClearedMessage.SetActive(LastFloor);
        // A repeat SwitchOn while the banner is shown swaps the message and restarts the six
        // seconds without replaying the pop-in.
        m_onTime = 0.0f;

        if (m_on == false)
        {
            m_on = true;

            transform.DOKill();
            m_canvasGroup.DOKill();
            transform.localScale = Vector3.zero;
            transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutElastic).SetDelay(1.0f);
            m_canvasGroup.DOFade(1.0f, 0.15f).SetEase(Ease.Linear).SetDelay(1.0f);
        }
    }

    public void SwitchOff(bool Immediate)
    {
        if (m_on == true)
        {
            m_on = false;

            m_canvasGroup.DOKill();
            // Only the alpha fades out; the scale stays at one until the next SwitchOn resets it
            // to zero.
            m_canvasGroup.DOFade(0.0f, Immediate ? 0.0f : 1.0f);
        }
    }
}
