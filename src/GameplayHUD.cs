using UnityEngine;
using DG.Tweening;

/// <summary>
/// The in-game HUD as a whole: fades its canvas group and slides its status panels in and out.
/// </summary>
public class GameplayHUD : MonoBehaviour
{
    public static GameplayHUD Instance;

    [Header("Handles")]
    public CanvasGroup m_topHalfGroup;

    [Header("Debug")]
    [SerializeField]
    private bool m_debugTurnedOff;

    private CanvasGroup m_canvasGroup;
    private PlayerStatusHUD[] m_statusPanels;

    /// <summary>
    /// A debug switch that keeps the HUD hidden, e.g. for recording footage.
    /// </summary>
    public bool IsDebugTurnedOff { get { return m_debugTurnedOff; } }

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
        m_statusPanels = GetComponentsInChildren<PlayerStatusHUD>();

        if (m_debugTurnedOff)
        {
            m_canvasGroup.alpha = 0.0f;
        }
    }

    public void SwitchOn(float Time, float Delay = 0.0f)
    {
        if (m_debugTurnedOff)
        {
            return;
        }

        // Killing first lets a switch on straight after a switch off reverse it.
        m_canvasGroup.DOKill();
        m_canvasGroup.DOFade(1.0f, Time).SetDelay(Delay);

        foreach (PlayerStatusHUD panel in m_statusPanels)
        {
            panel.SwitchOn(Delay);
        }
    }

    public void SwitchOff(float Time)
    {
        m_canvasGroup.DOKill();
        m_canvasGroup.DOFade(0.0f, Time);

        foreach (PlayerStatusHUD panel in m_statusPanels)
        {
            panel.SwitchOff();
        }
    }
}
